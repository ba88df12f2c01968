/*
 * An editor helper whose Start and End children define a segment. Gizmo drawing pins them to x = 0
 * and draws the line, and GetSegment maps each point to (z, y). GetSegment relies on OnDrawGizmos
 * having found the children.
 */
using UnityEngine;

public class DebugSegment : MonoBehaviour {

	protected GameObject start;
	protected GameObject end;

	void OnDrawGizmos() 
    {

		if(start == null) start = transform.FindChild("Start").gameObject;
		if(end == null  ) end   = transform.FindChild("End"  ).gameObject;

		start.transform.position = new Vector3(0.0f, start.transform.position.y, start.transform.position.z);
    	end.transform.position   = new Vector3(0.0f, end.transform.position.y, end.transform.position.z);
        transform.position		 = new Vector3(0.0f, transform.position.y, transform.position.z);

    	Debug.DrawLine  (start.transform.position, end.transform.position);
    }




	public Segment GetSegment()
	{
		return new Segment(
			new Vector2(start.transform.position.z, start.transform.position.y),
			new Vector2(end.transform.position.z, end.transform.position.y));
	}
}
