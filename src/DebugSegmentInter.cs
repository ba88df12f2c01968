/*
 * Draws a yellow upward tick where two DebugSegment objects intersect, mapping the (z, y) result
 * back to world space at x = 0.
 */
using UnityEngine;

public class DebugSegmentInter : MonoBehaviour {
	public GameObject segment1;
	public GameObject segment2;

	// Use this for initialization
	void Start () {
	
	}

	void OnDrawGizmos() 
    {
		if(segment1 == null || segment2 == null) return;

		var s1 = segment1.GetComponent<DebugSegment>().GetSegment();
		var s2 = segment2.GetComponent<DebugSegment>().GetSegment();

		Vector2 inter = new Vector2();

		if(s1.DoesIntersect(s2, ref inter))
		{
			Vector3 ninter = new Vector3(0, inter.y, inter.x);
			Debug.DrawLine(ninter, ninter + Vector3.up, Color.yellow);
		}
	}
}
