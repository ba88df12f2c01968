/*
 * Collecting it adds one artefact to the player, and adds the time bonus to a countdown timer or
 * subtracts it from a count-up timer.
 */
using UnityEngine;

public class Artefact : Pickable
{
	
    void Awake()
	{
		m_rebirthTime    = Globals.m_artefact_rebirth_time;
		m_rotationSpeed  = Globals.m_artefact_rotation_speed;
	}

    public override void action()
	{
		Main.Instance.m_player.m_artefacts ++;

		Timer timer = Main.Instance.GetComponent<Timer>();
		timer.CurrentTime += timer.IsCountDown ? Globals.m_artefact_time_bonus : -Globals.m_artefact_time_bonus;
	}
	
}
