/*
 * Works like the small artefact but is worth three artefacts and uses its own rebirth time, spin
 * speed and time bonus.
 */
using UnityEngine;

public class BigArtefact : Pickable
{
	

    void Awake()
	{
		m_rebirthTime    = Globals.m_bigartefact_rebirth_time;
		m_rotationSpeed  = Globals.m_bigartefact_rotation_speed;
	}


    public override void action()
	{
		Main.Instance.m_player.m_artefacts +=3;

		Timer timer = Main.Instance.GetComponent<Timer>();
		timer.CurrentTime += timer.IsCountDown ? Globals.m_bigartefact_time_bonus : -Globals.m_bigartefact_time_bonus;
	}
	
}
