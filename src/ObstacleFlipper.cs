using UnityEngine;

public class ObstacleFlipper : CrossableSplineElement
{	
	public SplineSide m_splineSide;
	
	public float m_JumpFactor = 1.1f;
	
	public override void NotifyCrossedByCar(Car car)
	{
		// Off-spline, the car bounces against the renderer box. Along each axis the offset is
		// taken from the box surface, zero inside the box on that axis.
		if(car.m_currentSpline == null)
		{
			Bounds myLocalBounds = m_renderer.bounds;
			Vector3 relpos = car.m_collider_globalcenter - myLocalBounds.center;
			Vector3 ref_2_car = m_renderer.transform.InverseTransformDirection(relpos);
			// 1/ compute the vector that goes from ref to car
			// 2/ we want to find k>0 that maximizes ||relpos+t*k||<extend.
			// first make sure that k>0 and t>0
			if (ref_2_car.x >= 0)
			{
				ref_2_car.x = Mathf.Max(0, ref_2_car.x-myLocalBounds.extents.x);
			}
			else
			{
				ref_2_car.x = Mathf.Min(0, ref_2_car.x + myLocalBounds.extents.x);
			}
			if (ref_2_car.y >= 0)
			{
				ref_2_car.y = Mathf.Max(0, ref_2_car.y - myLocalBounds.extents.y);
			}
			else
			{
				ref_2_car.y = Mathf.Min(0, ref_2_car.y + myLocalBounds.extents.y);
			}
			if (ref_2_car.z >= 0)
			{
				ref_2_car.z = Mathf.Max(0, ref_2_car.z - myLocalBounds.extents.z);
			}
			else
			{
				ref_2_car.z = Mathf.Min(0, ref_2_car.z + myLocalBounds.extents.z);
			}

			float horizontal_distance = Mathf.Sqrt(ref_2_car.x*ref_2_car.x + ref_2_car.z*ref_2_car.z);
			float vertical_distance = ref_2_car.y;
			// A mostly vertical approach while moving down bounces upwards, with the normal scaled
			// by m_JumpFactor; any other approach bounces off the forward axis.
			if (horizontal_distance < vertical_distance && Vector3.Dot(car.m_speed, transform.up)<0)
			{
				// The orientation of this flipper is the opposite of the  car's orientation
				// the car must be orented backward
				car.m_speed = Vector3.Reflect(car.m_speed, transform.up*m_JumpFactor);
			}
			else
			{
				car.m_speed = Vector3.Reflect(car.m_speed, transform.forward);
				
			}
		}
		else if(car.m_currentSplineSide == m_splineSide)
		{
			Vector3 i_spline_tangent = car.m_currentSpline.GetTangent (car.m_currentSpline.DistanceToCursor(car.m_currentDistanceOnSpline));
			
			// On a spline the car reverses, immediately steps back along the tangent by one frame,
			// turns 180 degrees and returns to its last good position, so it does not cross the
			// flipper again.
			car.m_speed = -car.m_speed;
			car.m_currentDistanceOnSpline += Vector3.Dot (car.m_speed, i_spline_tangent)*(TimeGame.m_dt*TimeGame.m_iterations);
			
			// Repeat keeps the yaw in the range [0,360).
			car.m_wantedEulerAnglesInSplineRef.y = Mathf.Repeat(car.m_wantedEulerAnglesInSplineRef.y + 180, 360);
			car.m_eulerAnglesInSplineRef.y = car.m_wantedEulerAnglesInSplineRef.y;
			car.transform.position = car.m_lastGoodPos;
			car.transform.localEulerAngles = car.m_eulerAnglesInSplineRef;
		}
		if(audio)
		{
			audio.Play();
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
