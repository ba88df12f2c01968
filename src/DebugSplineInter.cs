/*
 * Draws a yellow upward tick at every point where a DebugSegment's segment crosses the assigned
 * spline, using the spline's full intersection list.
 */
using UnityEngine;
using System.Collections.Generic;

public class DebugSplineInter : MonoBehaviour {
	
	
	public GameObject segment;
	public GameObject spline;

	// Use this for initialization
	void Start () {
	
	}

	void OnDrawGizmos() 
    {
		if(segment == null || spline == null) return;

		var s = segment.GetComponent<DebugSegment>().GetSegment();
		var sp = spline.GetComponent<Spline_SplinePointController>();

		List<float> l_isects = sp.GetCursorsOfIntersectionsWithSegment(s);
		

        foreach(var isect in l_isects)
		{
			var pin = sp.GetPointOnSegment(isect);
			Debug.DrawLine(pin, pin + Vector3.up, Color.yellow);
		}
	}
}
