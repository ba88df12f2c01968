/*
 * A same-side, non-ghost car that hits it loses 90% of its speed unless invincible or still
 * invulnerable; for example (20,0,0) becomes (2,0,0). The obstacle then explodes and leaves the
 * spline regardless.
 */
using UnityEngine;

public class Obstacle : CrossableSplineElement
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
				car.m_speed = 0.1f*car.m_speed;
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
