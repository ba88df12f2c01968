/*
 * Collecting it raises the player car's can content by the pill value and records a get_pill
 * replay action.
 */
using UnityEngine;

public class Pill : Pickable
{
    // Use this for initialization
    void Awake()
	{
		m_rebirthTime    = Globals.m_pill_rebirth_time;
		m_rotationSpeed  = Globals.m_pill_rotation_speed;
	}
	
    public override void action()
    {
		Car car = Main.Instance.m_player;
		car.m_canContent += Globals.m_pill_value;
		car.RecordAction (ReplayAction.get_pill);
    }

}
