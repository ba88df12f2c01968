/*
 * Bounces a car off this element. On a spline, a same-side car is turned round: its speed is
 * reversed, its yaw turned 180° and its position reset to its last good spot. Off spline, the
 * car's offset from a local-space collision box picks between a vertical bounce off the top and a
 * bounce off the forward face.
 */
using UnityEngine;

public class ObstacleFlipper_proto : CrossableSplineElement
{	
	public SplineSide m_splineSide;
	/// <summary>
	/// This box is in this transform's local coordinates and is separate from the renderer bounds.
	/// </summary>
	public Bounds m_collision;
	public float m_JumpFactor = 1.1f;
	
	// bounds = zone de collision de l'object (pas forcément le renderer)
	// convert into local coordinate
	// then take 'out point' of the bounds
	// then convert back into world coordinates
	
	public Vector3 local_external_pos (Vector3 point)
	{
		Bounds myLocalBounds = m_collision;
		Vector3 ref_2_car = transform.InverseTransformPoint (point) - myLocalBounds.center;
		if (ref_2_car.x >= 0)
		{
			ref_2_car.x = Mathf.Max(0, ref_2_car.x - myLocalBounds.extents.x);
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
		return ref_2_car;
	}
	
	public override void NotifyCrossedByCar(Car car)
	{
		if(car.m_currentSpline != null)
		{
			if(car.m_currentSplineSide != m_splineSide)
			{
				return;
			}
			car.m_speed = -car.m_speed;
            // Repeat keeps the yaw in [0,360): 270 becomes 90.
            car.m_wantedEulerAnglesInSplineRef.y = Mathf.Repeat (car.m_wantedEulerAnglesInSplineRef.y + 180, 360);
			car.m_eulerAnglesInSplineRef.y = car.m_wantedEulerAnglesInSplineRef.y;
			car.transform.position = car.m_lastGoodPos;
			car.transform.localEulerAngles = car.m_eulerAnglesInSplineRef;
		}
		else
		{
			Vector3 local_pos = local_external_pos(car.m_collider_globalcenter);
			// Taken when the car is above the top face and moving against up. Reflect with a
			// normal of length m_JumpFactor scales the rebound: speed (0,-10,0) with up (0,1,0)
			// gives (0,14.2,0).
			if (local_pos.y>0 && Vector3.Dot(car.m_speed, transform.up)<0)
			{
				car.m_speed = Vector3.Reflect(car.m_speed, transform.up*m_JumpFactor);
			}
			else
			{				
				car.m_speed = Vector3.Reflect(car.m_speed, transform.forward);	
			}	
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
		// Lets the box be drawn in local coordinates, like those of m_collision.
		Gizmos.matrix = transform.localToWorldMatrix;
		// DrawWireCube takes a full size.
		Gizmos.DrawWireCube(m_collision.center, m_collision.size);
	}
}
