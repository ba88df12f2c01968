using System.Collections.Generic;
using UnityEngine;

public class Main_InputManager : Singleton<Main_InputManager>
{
	protected bool m_isTouchingScreen = false;
	protected Vector2 m_pressedPosition;

	protected Vector2 m_touchSpeed = Vector2.zero;

	public List<GameObject> m_Listeners;

	// Click props
	private bool m_bClick = false; //Click even if the touch is a presse one, only when you right up !!
	private float m_click_start_time;
	private float m_click_maximum_duration = 0.15f;

	public bool IsClick
	{
		get { return m_bClick; }
	}

	public Vector2 PressedPosition
	{
		get { return m_pressedPosition; }
	}

	public bool IsTouchingScreen
	{
		get { return m_isTouchingScreen; }
	}

	public Vector2 TouchSpeed
	{
		get { return m_touchSpeed; }
	}

	public void UpdateInputs()
	{
		// -Vector2.one marks "no press", and the previous state is derived from it.
		bool previousPressed = m_pressedPosition != -Vector2.one;

		m_isTouchingScreen = false;
		Vector2 old_pressedpos = m_pressedPosition;
		m_pressedPosition = -Vector2.one;
		// The last touch not ended wins. On non-mobile platforms a held mouse overrides touches.
		foreach (Touch touch in Input.touches)
		{
			if (touch.phase != TouchPhase.Ended)
			{
				m_isTouchingScreen = true;
				m_pressedPosition = touch.position;
			}
		}
		//Fix tactile surface input
		if(!Misc.IsMobilePlatform())
		if (Input.GetMouseButton(0))
		{
			m_isTouchingScreen = true;
			m_pressedPosition = Input.mousePosition;
		}
		// -------------

		if (previousPressed != m_isTouchingScreen)
		{
			foreach (GameObject go in m_Listeners)
			{
                string funcStr = m_isTouchingScreen ? "OnTouchPress" : "OnTouchRelease";
                go.SendMessage(funcStr);
			}
		}

		// In pixels per second, and only when pressed on both frames. Otherwise it is zero.
		if (previousPressed && m_pressedPosition != -Vector2.one)
		{
			m_touchSpeed = (m_pressedPosition - old_pressedpos) / Time.deltaTime;
		}
		else
		{
			m_touchSpeed = Vector2.zero;
		}


		//Click Fix, click == click release
		//Init
		m_bClick = false;

		//if touch an click is different from previous frame
		if (m_isTouchingScreen != previousPressed)
		{
			//If we just touch save the time where we touch
			if (m_isTouchingScreen)
			{
				m_click_start_time = Time.time;
			}
			else //if we just release
			{
				//and if the time where we touch is not too much, we validate it
				float real_touch = Time.time - m_click_start_time;
				if (real_touch < m_click_maximum_duration)
				{
					m_bClick = true;
				}
			}
		}
		//---------------

	}
}
