/*
 * When the non-ghost car hits this obstacle on the same spline side, the run ends unless the car
 * is protected. The explosion and self-removal happen either way.
 */
using UnityEngine;

public class ObsctacleExplosion : CrossableSplineElement
{	
	public SplineSide m_splineSide;
	
	
	public override void NotifyCrossedByCar(Car car)
	{
		if(car.m_isGhost)
			return;
		if(car.m_currentSplineSide == m_splineSide)
		{
			if(!car.m_invincibleMode && car.m_invulnerability_counter == 0)
			{
				mode_interface mode = Main.Instance.GetComponent<mode_interface> ();
				//add this test because it crashed in course mode (intercationwithlevel not defined)
				if (mode)
					mode.finish (car, false);
				if (audio)
					AudioSource.PlayClipAtPoint (audio.clip, transform.position);
				// GameOver runs on Main two seconds later, leaving time for the effect.
				Main.Instance.Invoke ("GameOver", 2);
			}
			Main.SpawnFX ("FX_explosion", transform.position);
			m_spline.RemoveElement(this);	
			Destroy(gameObject);
		}
	}
	
	protected override void OnDrawGizmos()
	{
		base.OnDrawGizmos();
		if(m_splineSide == SplineSide.Below)
		{
			transform.rotation = transform.rotation * Quaternion.Euler (0, 0, 180);
		}
	}
}
