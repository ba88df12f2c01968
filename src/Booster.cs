/*
 * Gives a crossing car an impulse along the spline tangent at the element's position, scaled by
 * m_impulseSpeedNorm; a negative norm pushes backward.
 */
using UnityEngine;

public class Booster : CrossableSplineElement
{
	public float m_impulseSpeedNorm;
	
	public Vector3 GetImpulseSpeed()
	{
		Vector3 spline_tangent = m_spline.GetTangent(m_spline.DistanceToCursor(m_distanceOnSpline));
		return spline_tangent*m_impulseSpeedNorm;
	}
	
	public override void NotifyCrossedByCar(Car car)
	{
		car.NotifyCrossedByBooster(this);
	}	
	
	protected override void OnDrawGizmos()
	{
		base.OnDrawGizmos();
		// The base call has just reset the rotation from the spline, so this 180° turn marks
		// backward boosters without adding up across redraws.
		if(m_impulseSpeedNorm < 0)
		{
			transform.rotation = transform.rotation * Quaternion.Euler (0, 180, 0);
		}
	}
}
