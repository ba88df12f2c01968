using UnityEngine;

//object of a spline that could interact on the spline itself (replications...)
public class Spline_SplinePoint : MonoBehaviour {

	public bool m_Draw = true;

	public static string m_splinePointIconName = "spline_point";

	void OnDrawGizmos(){
		// Each gizmo redraw snaps the point onto the x = 0 plane, keeping y and z.
		transform.position = new UnityEngine.Vector3(0, transform.position.y, transform.position.z);
		if (m_Draw==true)
			Gizmos.DrawIcon(transform.position, m_splinePointIconName);
	}
}
