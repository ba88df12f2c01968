/*
 * Base for objects placed along a spline by distance. In the editor too, each gizmo pass
 * re-derives position and rotation from m_spline and m_distanceOnSpline.
 */
using UnityEngine;


[ExecuteInEditMode]
public abstract class SplineElement : MonoBehaviour
{
	public Spline_SplinePointController m_spline;
	public float m_distanceOnSpline;
	public bool m_drawGizmo;
	public static string m_iconName = "Mono";
	
	internal void update_worldpos_from_splinepos()
	{
		// The distance is turned into the spline's cursor before sampling the point and
		// orientation.
		float cursor = m_spline.DistanceToCursor(m_distanceOnSpline);
		Vector3 point = m_spline.GetPointOnSegment(cursor);
		transform.position = point;
		transform.rotation = m_spline.GetOrientation(cursor);
	}

	internal void stick_to_spline(Vector3 pos)
	{		
	}
	
	protected virtual void OnDrawGizmos()
	{
		if(m_spline != null)
		{
			// Resets the rotation each pass, so subclasses' flips after base.OnDrawGizmos don't
			// pile up.
			update_worldpos_from_splinepos();
			if(m_drawGizmo) 
			{
				Gizmos.DrawIcon (transform.position, m_iconName);
			}
		}
	}
}
