using UnityEngine;

/// <summary>
/// Base for spinning pickups; subclasses set rebirth time and spin in Awake and override action.
/// </summary>
public class Pickable : MonoBehaviour
{
    public float m_rebirthTime;
	public float m_rotationSpeed;
	
	protected float m_countDownTimer;

    public Spline_SplinePointController  	m_spline;
    public Vector2 m_splinecoordinates = new Vector2(0,0);

    /// <summary>
    /// Saves the position as distance along the spline so it survives cursor changes;
    /// restore_spline_distance must be the call paired with it.
    /// </summary>
    public void push_spline_distance() {
		if(m_spline) {
			Vector3 cursor = m_spline.GetNearestCursor(transform.position);
			m_splinecoordinates.x = m_spline.CursorToDistance(cursor.x);
			m_splinecoordinates.y = cursor.y;
		}
    }

    public void restore_spline_distance() {
		if(m_spline) {
			// Turns the saved distance back into a cursor before placing the object.
			m_splinecoordinates.x = m_spline.DistanceToCursor(m_splinecoordinates.x);
			transform.position = m_spline.WorldPosFromCursor(m_splinecoordinates);
		}
    }

    public void push_spline_cursor() {
		if(m_spline) {
			Vector3 cursor = m_spline.GetNearestCursor(transform.position);
			m_splinecoordinates = new Vector2(cursor.x, cursor.y);
		}
    }

    public void restore_spline_cursor() {
		if(m_spline) {
			transform.position = m_spline.WorldPosFromCursor(m_splinecoordinates);
		}
    }

    void Start()
    {
       
    }

    void Update()
    {
		// Steps once per fixed game tick so timing matches the simulation, not the frame rate; a
		// pickup taken for good stops there.
		for (int i=0; i<TimeGame.m_iterations && gameObject.active; i++)
		{
			float delta = TimeGame.m_dt;

			//rising (after death)
			if(m_countDownTimer>0)
			{
				// Clamping at zero makes the exact zero test below reliable.
				m_countDownTimer = Mathf.Max(0, m_countDownTimer - delta);
				if(m_countDownTimer==0) renderer.enabled = true;
			}

			//turning
			else
			{
				transform.RotateAroundLocal(new Vector3(0, 1, 0), m_rotationSpeed*delta);

				Car car = Main.Instance.m_player;
				// While hidden and counting down, no collision test runs, so it can't be taken
				// twice.
				if(car.collidesWith(renderer.bounds))
				{
					// if can rise after death : increment countdown
					if(m_rebirthTime > 0)
					{
						renderer.enabled = false;
						m_countDownTimer = m_rebirthTime;
					}
					// otherwith : set inactive (won't be loaded anymore)
					else
					{
						gameObject.SetActiveRecursively(false);
					}

					if(audio)
					{
						audio.Play();
					}

					action();
				}
			}

		}

		
    }

	public virtual void action()
	{

	}



	
}
