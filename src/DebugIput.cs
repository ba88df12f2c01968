/*
 * A touch debugging aid. On press it puts two sphere markers at the touched point, five units past
 * the camera's near plane. While the touch is held, Update polls the input manager and drags the
 * end marker, and on release both markers are removed.
 */
using UnityEngine;

public class DebugIput : MonoBehaviour 
{
	GameObject start;
	GameObject end;




	void Start () 
    {
		start = null;
		end = null;
	}
	




	void Update () 
    {
		Main_InputManager.Instance.UpdateInputs();

		if(Main_InputManager.Instance.IsTouchingScreen && end!=null)
		{
			Vector2 t = Main_InputManager.Instance.PressedPosition;
			Vector3 pos_end = camera.ScreenToWorldPoint(new Vector3(t.x, t.y, camera.near + 5));

			end.transform.position = pos_end;
		}
	}




	void OnTouchPress()
	{
		Vector2 t = Main_InputManager.Instance.PressedPosition;
		Vector3 pos = camera.ScreenToWorldPoint(new Vector3(t.x, t.y, camera.near + 5));

		if(start!=null)
		{
			GameObject.Destroy(start);
			start = null;
		}
		// Old markers are destroyed first so that repeated presses never leave extra spheres
		// behind.
		start = GameObject.Instantiate(Resources.Load("Sphere")) as GameObject;
		start.transform.position = pos;

		if(end!=null)
		{
			GameObject.Destroy(end);
			end = null;
		}
		end = GameObject.Instantiate(Resources.Load("Sphere")) as GameObject;
		end.transform.position = pos;

	}

	void OnTouchRelease()
	{
		if(start!=null)
		{
			GameObject.Destroy(start);
			start = null;
		}
		if(end!=null)
		{
			GameObject.Destroy(end);
			end = null;
		}
	}
}
