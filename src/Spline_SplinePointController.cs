/*
 * Builds and uses a smoothed path from m_definitionPoints: a Catmull-Rom style curve through those
 * points, bent at either end by linked neighbour splines, is sampled by BuildSplinePoints into the
 * polyline m_spline_points. Almost every later query (distances, nearest cursor, intersections,
 * tangents, mesh) works on that polyline, where a cursor is an index into m_spline_points plus a
 * fraction along the next segment. Neighbour links are set by AutoConnect and read when evaluating
 * the curve ends, so links should exist before BuildSplinePoints runs. CreateMeshTextured turns
 * the polyline into a half-tube mesh, and registered elements can be queried by distance along the
 * path.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Generates a spline based on some control points defined by SplinePoint
/// </summary>
[ExecuteInEditMode]
public class Spline_SplinePointController : MonoBehaviour {
	
	/// <summary>
	/// Active to update points and generates mesh
	/// </summary>
	public bool m_computePointsEnabled;
	/// <summary>
	/// Guards InitController so InitMatrix runs only while this is false; SetConstructionPoints
	/// clears it to force a rerun.
	/// </summary>
	bool m_isInit = false;//not good practice but we need runtime init of serialize fields

	//points that define the spline shape
	public Vector3[] m_definitionPoints;


	// Read-only bits
	[SerializeField]
	float m_splineLength;
	/// <summary>
	/// Total polyline length, the sum of all segment lengths, written only by BuildSplinePoints and
	/// stale after the definition points change until it runs again.
	/// </summary>
	public float Length{get{return m_splineLength;}}


	//generated data from spline's computed visual representation
	[System.Serializable]
	public class SplinePoint{
		/// <summary>
		/// One sample of the built polyline: spline_cursor is its position on the definition curve
		/// (0, 1, 2 for definition points, fractions such as 0.5 or 0.25 for inserted ones), not
		/// its index in m_spline_points; angle is the turning angle in radians set by
		/// BuildSplinePoints.
		/// </summary>
		public Vector3 position = Vector3.zero;
		public float spline_cursor;
		public float angle;
		
		public SplinePoint(Vector3 pos){
			position = pos;
		}
		
		public SplinePoint(Vector3 pos, float cur){
			position = pos;
			spline_cursor = cur;
		}
	}
	//final points from the spline
	public SplinePoint[] m_spline_points;


	/// <summary>
	/// Assigned to the MeshRenderer that CreateMeshTextured adds.
	/// </summary>
	public Material m_Material;//material of the mesh generated


	public bool m_drawCurve = true;
	public bool m_drawWaypoints = true;

	/// <summary>
	/// Type of this spline (nature)
	/// </summary>
	public SplineType m_Type; 

	void Awake(){
		// Sets up the basis matrix so curve evaluation works before any other call.
		InitController();
	}

	//to be call in the constructionpoints before computepoints(after stock generated)
	public void SetConstructionPoints(Vector3[] _points){
		// m_spline_points, Length and any generated mesh still describe the old shape until
		// BuildSplinePoints, and then CreateMeshTextured, run again.
		m_definitionPoints = _points;
		m_isInit = false;
		InitController();
	}

	void InitController(){
		if (m_isInit == false) {
			m_isInit = true;
			InitMatrix();
		}
	}
	
	//spline before and after this one(used for joint spline and smoothing)
	public Spline_SplinePointController m_spline_before=null;
	public Spline_SplinePointController m_spline_after=null;
	public bool m_spline_before_use_start=false;
	public bool m_spline_after_use_start=false;

	/// <summary>
	/// A Matrix4x4 created with new is all zeros, so until InitMatrix runs every interpolated point
	/// comes out as the origin.
	/// </summary>
	protected Matrix4x4 m_currentMatrix = new Matrix4x4();

	/// <summary>
	/// Update Matrix that represents the mode of computation of the spline
	/// </summary>
	void InitMatrix(){
		// Catmull-Rom basis: in GetPointOnSplineFromDefinition the weight of control point j is
		// row0[j]·t³ + row1[j]·t² + row2[j]·t + row3[j]. At t = 0 the weights are row 3,
		// (0,1,0,0), giving kp1; at t = 1 the column sums give (0,0,1,0), giving kp2; at t = 0.5
		// they are (-0.0625, 0.5625, 0.5625, -0.0625).
		m_currentMatrix.SetRow(0,new Vector4(-0.5f, 1.5f, -1.5f, 0.5f));
		m_currentMatrix.SetRow(1,new Vector4(1f, -2.5f, 2f, -0.5f));
		m_currentMatrix.SetRow(2,new Vector4(-0.5f, 0f, 0.5f, 0f));
		m_currentMatrix.SetRow(3,new Vector4(0f, 1f, 0f, 0f)); 
	}
	
	//---------------------------------------------------------------------------------------------
	void OnDrawGizmos(){
		// Spline positions and mesh vertices are used without this transform, so the object is
		// pinned to the origin on each gizmo pass to keep the object-space mesh on top of the
		// computed path.
		transform.position = Vector3.zero;

		if (m_drawCurve == false)
			return;
		if (m_spline_points==null)//no spline points
			return;
		
		// At least two points are needed to form one segment.
		if (m_spline_points.Length < 2)//no intersections coords
			return;

		//draw result's curve of drawn curve
		if (m_drawCurve) {
			for (int i=0; i<m_spline_points.Length-1; i++) {
				// Blue lines trace each polyline segment.
				Segment seg = GetSegment (i);			

				Debug.DrawLine (Misc.ToVector3(seg.startPoint), Misc.ToVector3 (seg.startPoint + seg.direction * seg.length), Color.blue);
			}

			//////////
			for (int curpt=0; curpt<m_spline_points.Length; curpt++) {
				float i = curpt;
				// Green marks run from each polyline point a quarter of the way into its segment;
				// for the last point the index is clamped to the last segment, so its mark extends
				// past the end.
				Debug.DrawLine (GetPointOnSegment (i), GetPointOnSegment (i + 0.25f), Color.green);
			}
		}
	}
	
	/* interpolated point of the definition points at the given cursor */ 
	protected Vector3 GetPointOnSplineFromDefinition(float cursor){
		
		//params
		int i = Mathf.Clamp((int)cursor, 0, m_definitionPoints.Length - 1);
		// cursor becomes the local parameter t; because i is clamped, t can fall outside 0..1,
		// e.g. -0.05 gives i = 0 and t = -0.05, and Length - 1 + 0.05 gives i = Length - 1 and t =
		// 0.05, which CreateMeshTextured uses to sample just past the ends.
		cursor -= i;
		float cursor_sq = cursor * cursor;
		float cursor_cb = cursor_sq * cursor;
		

		//points
		Vector3 kp0 = Vector3.zero;
		Vector3 kp1 = Vector3.zero;
		Vector3 kp2 = Vector3.zero;
		Vector3 kp3 = Vector3.zero;
		
		// First segment: kp0 comes from the linked previous spline, one point in from its shared
		// end (index 1 when its start is shared, Length - 2 when its end is), so the curve carries
		// through the joint; without a link the first point is repeated. This branch is tested
		// first, so a two-point spline never consults the next spline.
		if (i == 0){
			if (m_spline_before && m_spline_before_use_start){
				kp0 = m_spline_before.m_definitionPoints[1];
			}else if (m_spline_before){
				kp0 = m_spline_before.m_definitionPoints[m_spline_before.m_definitionPoints.Length-2];
			}else{
				kp0 = m_definitionPoints[i];
			}
			kp1 = m_definitionPoints[i];
			kp2 = m_definitionPoints[i + 1];
			if (i == m_definitionPoints.Length - 2){
				kp3 = kp2;
			}else{
				kp3 = m_definitionPoints[i + 2];
			}
		}else if (i == m_definitionPoints.Length - 2){
			kp0 = m_definitionPoints[i - 1];
			kp1 = m_definitionPoints[i];
			kp2 = m_definitionPoints[i + 1];
			if (m_spline_after && m_spline_after_use_start){
				kp3 = m_spline_after.m_definitionPoints[1];
			}else if (m_spline_after){
				kp3 = m_spline_after.m_definitionPoints[m_spline_after.m_definitionPoints.Length-2];
			}else{
				kp3 = kp2;
			}
		}else if (i == m_definitionPoints.Length - 1){
			kp0 = m_definitionPoints[i - 1];
			kp1 = m_definitionPoints[i];
			if (m_spline_after && m_spline_after_use_start){
				kp2 = m_spline_after.m_definitionPoints[1];
				kp3 = m_spline_after.m_definitionPoints[2];
			}else if (m_spline_after){
				kp2 = m_spline_after.m_definitionPoints[m_spline_after.m_definitionPoints.Length-2];
				kp3 = m_spline_after.m_definitionPoints[m_spline_after.m_definitionPoints.Length-3];
			}else{
				kp2 = kp1;
				kp3 = kp1;
			}
		}else{
			// Interior segment: two neighbours on each side, all from this spline.
			kp0 = m_definitionPoints[i - 1];
			kp1 = m_definitionPoints[i];
			kp2 = m_definitionPoints[i + 1];
			kp3 = m_definitionPoints[i + 2];
		}

		// The four weights sum to 1 for any t (rows 0 to 2 each sum to 0, row 3 to 1), so
		// coincident control points reproduce that point exactly.
		return (
			(m_currentMatrix.m00 * cursor_cb + m_currentMatrix.m10 * cursor_sq + m_currentMatrix.m20 * cursor + m_currentMatrix.m30) * kp0 +
			(m_currentMatrix.m01 * cursor_cb + m_currentMatrix.m11 * cursor_sq + m_currentMatrix.m21 * cursor + m_currentMatrix.m31) * kp1 +
			(m_currentMatrix.m02 * cursor_cb + m_currentMatrix.m12 * cursor_sq + m_currentMatrix.m22 * cursor + m_currentMatrix.m32) * kp2 +
			(m_currentMatrix.m03 * cursor_cb + m_currentMatrix.m13 * cursor_sq + m_currentMatrix.m23 * cursor + m_currentMatrix.m33) * kp3
		); 
	}

	/* Compute the spline definition points */
	public void BuildSplinePoints(){

		//precision of the spline points
		float smoothness = 0.25f;

		//temporary list to build the definition of the spline
		List<SplinePoint> tmp_lst_points = new List<SplinePoint>();


		///////////init the spline with definition points
		for (int i = 0; i<m_definitionPoints.Length; i++) {
			// Starts the polyline with the definition points at integer cursors; at least one
			// point is needed, since the angle step below indexes the first element.
			tmp_lst_points.Add(new SplinePoint(m_definitionPoints[i], i));
		}

		///////////histerisis
		//until the spline must be refined enough
		int a_id=0;
		// Adaptive subdivision: for the pair (a_id, a_id+1), compare the chord midpoint with the
		// curve at the mid cursor. If they differ by more than smoothness, the curve point is
		// inserted and the same a_id is tested again against it, so the pair keeps halving;
		// otherwise move on. E.g. cursors 0 and 1 may become 0, 0.5, 1, then 0, 0.25, 0.5, 1,
		// until every chord lies within 0.25 units of the curve at its middle.
		while(a_id+1 < tmp_lst_points.Count){
			
			Vector3 halfpoint = Vector3.Lerp(tmp_lst_points[a_id].position,tmp_lst_points[a_id+1].position,0.5f);
			float middle = (tmp_lst_points[a_id].spline_cursor+tmp_lst_points[a_id+1].spline_cursor)/2.0f;
			
			Vector3 middle_on_spline = GetPointOnSplineFromDefinition(middle);
			
			if(Vector3.Distance(halfpoint,middle_on_spline) > smoothness){
				
				tmp_lst_points.Insert(a_id+1,new SplinePoint(middle_on_spline,middle));
			}else{
				a_id++;
			}
		}
		

		//update angles
		for (int i = 1; i < tmp_lst_points.Count-1; i++) {
			// Turning angle at each inner point: 0 when straight, π/2 for a right-angle bend; the
			// dot is clamped because rounding can push it just outside [-1, 1], where Acos returns
			// NaN.
			Vector3 prev_vec = (tmp_lst_points[i].position - tmp_lst_points[i-1].position).normalized;
			Vector3 next_vec = (tmp_lst_points[i+1].position - tmp_lst_points[i].position).normalized;
			float angle_dot = Vector3.Dot (prev_vec, next_vec);
			float angle_angle = Mathf.Acos(Mathf.Clamp(angle_dot, -1.0f, 1.0f));
			tmp_lst_points[i].angle = angle_angle;
		}
		// End points have no incoming or outgoing segment, so their angle is zero, which leaves
		// the end rings in CreateMeshTextured unstretched.
		tmp_lst_points[0].angle = 0;
		tmp_lst_points[tmp_lst_points.Count-1].angle = 0;

		//store all
		m_spline_points = tmp_lst_points.ToArray();

		//store its distance
		m_splineLength = CursorToDistance (m_spline_points.Length-1.0f);

	}

	//1D coordinates of the nearest point
	public Vector3 GetNearestCursor (Vector3 pos) {
		// Checks every segment and keeps the one with the smallest third distance, the earlier one
		// on ties; the result packs (cursor, v, that distance). With fewer than two points, or
		// nothing within 1000000 units, (0, 0, 1000000) comes back.
		Vector2 plane_pos = Misc.ToVector2 (pos);//pos on spline plane
		float nearest_v=0;
		float nearestDist = 1000000.0f;
		float current_cursor=0;
		int i = 0;
		int splineSize = m_spline_points.Length - 1;
		while (i < splineSize) {
			Segment s = GetSegment (i);
			
			//compute insideness to this segment			
			Vector3 uvDist = s.GetDistancesUV (plane_pos);//u=dist on segment,v=dist from the line supporting the segment,follow=dist from seg itself
			float l_u=uvDist.x;
			float l_v=uvDist.y;
			float l_follow=uvDist.z;
			
			if (l_follow < nearestDist) {
				nearestDist=l_follow;
				current_cursor = i+l_u/s.length;
				nearest_v = l_v;
			}
			i++;
		}
		
		return new Vector3(current_cursor,nearest_v,nearestDist);
	}
	
	/// <summary>
	/// u and v the position from the spline in local coordinates
	/// </summary>
	/// <returns>
	/// The position in the world
	/// </returns>
	/// <param name='local_coordinates'>
	/// Local_coordinates.
	/// </param>
	public Vector3 WorldPosFromCursor (Vector2 local_coordinates) {

		float u = local_coordinates.x;
		float v = local_coordinates.y;

		Vector3 tgt = GetTangent(u);
		// Side direction is right × tangent; for a tangent (0, ty, tz) this is (0, -tz, ty), so
		// with the tangent along +Z a positive v moves down along -Y. It is unit length only when
		// the tangent has no X component.
		Vector3 nrm = Vector3.Cross (Vector3.right, tgt);
		
		// The position is taken on the polyline, not the smooth curve, so u is an index-based
		// cursor.
		Vector3 pos_on_spline= GetPointOnSegment(u);
		
		return pos_on_spline + v * nrm;
	}

	public float CursorToDistance(float cursor){
		// Adds the full lengths of the segments before the cursor plus the fraction of the current
		// one: with segment lengths 1, 2 and 4, cursor 2.5 gives 1 + 2 + 0.5 × 4 = 5. A negative
		// cursor extrapolates back along the first segment, but a cursor past Length - 1 leaves a
		// fraction above 1 and fails the assert. Segment lengths are recomputed on every call.
		int iSegment = Mathf.Clamp ((int)cursor, 0, m_spline_points.Length - 2);

		float euclid = cursor - iSegment;
		Misc.Assert (euclid <= 1);
		float distance = 0.0f;
		
		//// compute step distances
		for(int i=0; i < iSegment; ++i) {
			distance += GetSegment(i).length;
		}
		float total_dist = distance + euclid * GetSegment(iSegment).length;
		return total_dist;
	}

	//only for 2D spline
	public float DistanceToCursor(float distance) {//DistanceToT
		// Inverse of CursorToDistance: walk the segments, subtracting each length while the
		// remainder reaches it. With lengths 1, 2, 4, distance 2 leaves 1 after the first segment,
		// so the cursor is 1 + 1/2 = 1.5. The walk stops at the last segment, so a distance beyond
		// Length yields a cursor past the end.
		if (distance < 0) {
			return 0.0f;
		}
		
		int i = 0;
		float segLength = GetSegment(i).length;
		while (i < m_spline_points.Length - 2 && distance >= segLength) {
			distance -= segLength;
			i++;
			segLength = GetSegment(i).length;
		}
		
		float newCursor = i + distance / segLength; // distance is now < segLength
		return newCursor;
	}


	/// <summary>
	/// Tests seg against each polyline segment in order and reports the first crossing, which is
	/// the lowest spline cursor, not necessarily the one closest to seg's start. On false all
	/// outputs stay zero.
	/// </summary>
	public bool GetIntersectionCursorFast(Segment seg, out float cursorOnSegment, out float cursorOnSpline, out Vector2 collisionPoint){
		cursorOnSegment = 0.0f;
		cursorOnSpline = 0.0f;
		collisionPoint = Vector2.zero;
		if (m_spline_points.Length > 1) {
			Vector2 startSegment = seg.startPoint;
			Vector2 endSegment = seg.endPoint;			

			for (int i=0; i<m_spline_points.Length-1; i++) {
				Segment reference_segment = GetSegment(i);

				Vector2 startSegment1 = reference_segment.startPoint;
				Vector2 endSegment1 = reference_segment.endPoint;

				// 2D cross product of the two directions; zero means parallel or degenerate
				// segments, which are skipped, overlapping collinear ones included.
				float denominator = ((endSegment.x - startSegment.x) * (endSegment1.y - startSegment1.y)) - ((endSegment.y - startSegment.y) * (endSegment1.x - startSegment1.x));
			
				if (Mathf.Abs(denominator) <= float.Epsilon) {
					continue;
				}
				
				// Solving start + r·(end - start) = start1 + s·(end1 - start1): after division
				// numerator is r, the fraction along seg, and numerator1 is s, the fraction along
				// the spline segment. Both must lie in [0, 1] for the segments themselves to
				// cross, not just their lines; touching endpoints count.
				float numerator = ((startSegment.y - startSegment1.y) * (endSegment1.x - startSegment1.x)) - ((startSegment.x - startSegment1.x) * (endSegment1.y - startSegment1.y));
				float numerator1 = ((startSegment.y - startSegment1.y) * (endSegment.x - startSegment.x)) - ((startSegment.x - startSegment1.x) * (endSegment.y - startSegment.y));
				
				numerator /= denominator;
				numerator1 /= denominator;
				
				if ((numerator < 0) || (numerator > 1) || (numerator1 < 0) || (numerator1 > 1)) {
					continue;
				}
				
				collisionPoint = Vector2.Lerp (startSegment, endSegment, numerator);

				float collisionPointDistFromStartPoint = reference_segment.GetPointPositionOnSegment (collisionPoint);//distance between start and intersection
				float normalized_segment_dist = collisionPointDistFromStartPoint / reference_segment.length;
				// Dividing by length turns the distance into a fraction, so i + fraction matches
				// the index-based cursors used elsewhere.
				float cursor_on_spline = i + normalized_segment_dist;
				
				cursorOnSpline = cursor_on_spline;
				cursorOnSegment = numerator;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Collects every crossing rather than the first, in increasing cursor order since segments are
	/// visited from the start.
	/// </summary>
	public List<float> GetCursorsOfIntersectionsWithSegment(Segment segment){
		List<float> results = new List<float> ();

		if (m_spline_points.Length < 2) {//no spline
			return results;
		}

		//search cursor one by one
		for (int i=0; i<m_spline_points.Length-1; i++) {

			Segment reference_segment = GetSegment(i);
			Vector2 intersection = Vector2.zero;
			if (reference_segment.DoesIntersect (segment, ref intersection)) {
				//compute cursor of intersection				
				float collisionPointDistFromStartPoint = reference_segment.GetPointPositionOnSegment (intersection);//distance between start and intersection
				float normalized_segment_dist = collisionPointDistFromStartPoint / reference_segment.length;
				float cursor_on_spline = i + normalized_segment_dist;		

				results.Add(cursor_on_spline);
			}
		}
		return results;
	}

	//---------------------------------------------------------------------------------------------

	Segment GetSegment(int iSegment){
		// iSegment must be between 0 and m_spline_points.Length - 2; segment i runs from point i
		// to point i + 1.
		return new Segment (m_spline_points [iSegment].position, m_spline_points [iSegment + 1].position);
	}
	
	/* return a point on the spline */
	public Vector3 GetPointOnSegment(float cursor){
		// Linear interpolation along the polyline: cursor 1.25 is a quarter of the way along
		// segment 1. Only the index is clamped, so cursors below 0 or beyond Length - 1
		// extrapolate along the first or last segment; GetTangent relies on this near the ends.
		int iSegment = Mathf.Clamp((int)cursor, 0, m_spline_points.Length - 2);
		float euclid = cursor - iSegment; // between 0 and 1
		Segment currentSegment = GetSegment (iSegment);
		
		return Misc.ToVector3 (currentSegment.startPoint + currentSegment.direction * currentSegment.length * euclid);
	}

	public Vector3 GetPointOnSegmentFast(float cursor, bool f_up){
		// No clamp: the cast truncates toward zero, so the cursor must satisfy -1 < cursor <
		// m_spline_points.Length - 1, or GetSegment reads outside the array.
		int iSegment = (int)cursor;
		float euclid = cursor - iSegment; // between 0 and 1
		Segment currentSegment = GetSegment (iSegment);
		
		return Misc.ToVector3 (currentSegment.startPoint + currentSegment.direction * currentSegment.length * euclid);
	}

	public Vector3 GetTangent(float cursor){
		
		//get tangent
		float step_dist = 0.1f;
		// Central difference over 0.1 of a cursor on the polyline; at a vertex such as cursor 2
		// the points at 1.95 and 2.05 lie on different segments, so the direction blends both. The
		// result is zero if those two points coincide.
		float step_left = cursor - step_dist / 2.0f;
		float step_right = cursor + step_dist / 2.0f;
		Vector3 look_dir = (GetPointOnSegment(step_right) - GetPointOnSegment(step_left)).normalized;				
		return look_dir;
	}

	public Quaternion GetOrientation(float cursor){
		
		//get tangent
		Vector3 look_dir = GetTangent (cursor);

		//get orientation from tangent
		Vector3 up = Vector3.Cross (Vector3.right, look_dir);

		Quaternion qua = Misc.AxesToQuaternion(look_dir,up);		
		return qua;
	}

	//follow pillar coordinates system, where u are the spline points and v the side points 
	public void CreateMeshTextured(){

		// The body radius is m_radius, or 0.2 when that is not positive; each end ring takes the
		// larger of this and the linked neighbour's m_radius, so adjoining tubes meet at the wider
		// size.
		float radius_min = m_radius > 0.0f ? m_radius : 0.2f;
		float radius_start = m_spline_before != null ? Mathf.Max (m_spline_before.m_radius, radius_min) : radius_min;
		float radius_end = m_spline_after != null ? Mathf.Max (m_spline_after.m_radius, radius_min) : radius_min;
		
		float mTextureAngle = m_textureAngle;
		float mTextureUcoordScale = m_textureUcoordScale;
		float mTextureVcoordScale = m_textureVcoordScale;
		float mTextureAxisScale = m_textureAxisScale;
		float mTextureCircularScale = m_textureCircularScale;

		//process scales matrix
		Matrix2x2 mat_scaleUV = new Matrix2x2();
		// Cosine and sine of m_textureAngle in degrees, laid out as a 2D rotation applied to each
		// (u, v) pair below.
		float cosinus = Mathf.Cos(mTextureAngle* Mathf.PI /180.0f);
		float sinus = Mathf.Sin(mTextureAngle* Mathf.PI /180.0f);
		mat_scaleUV.elements[0,0] = cosinus;//[ a  c ]
		mat_scaleUV.elements[1,0] = sinus;//[ b  d ]
		
		mat_scaleUV.elements[0,1] = -sinus;
		mat_scaleUV.elements[1,1] = cosinus;	
		
		//get the previous components, they are gonna be removed before creating new ones
		MeshRenderer mr = this.gameObject.GetComponent<MeshRenderer> ();
		if (mr) {
			// The old renderer and filter are destroyed so fresh ones can be added; the filter's
			// shared mesh is destroyed too, with asset destruction allowed, so whatever mesh sits
			// in that filter is treated as owned by this component.
			DestroyImmediate(mr, true);
		}	
		
		//get the previous components, they are gonna be removed before creating new ones
		MeshFilter mf = this.gameObject.GetComponent<MeshFilter> ();
		if (mf) {
			if(mf.sharedMesh){
				DestroyImmediate(mf.sharedMesh, true);
			}
			mf.sharedMesh = null;
			DestroyImmediate(mf, true);
		}

		//reset
		mr = null;
		mf = null;

		Mesh mesh = new Mesh ();			
		
		//full cylinders
		int mSide = this.m_HalfCylinderSegmentCount+1;
		int allStep = m_spline_points.Length;		

		int mVerticesCount = allStep * mSide;

		Vector3[] vertices = new Vector3[mVerticesCount];
		Vector3[] normals = new Vector3[mVerticesCount];
		Vector2[] uv = new Vector2[mVerticesCount];
		Vector2 tmp_uv = Vector2.zero;
		
		Vector2 tmp_uvScaled = Vector2.zero;
		
		//create mesh
		for(int curStep=0; curStep<allStep; curStep++) {
			
			float thisRadius = radius_min;
			if(curStep==0){
				thisRadius=radius_start;
			}
			if (curStep==allStep-1){
				thisRadius = radius_end;
			}

			float coord_on_spline = curStep;

			Vector3 spline_point = m_spline_points [curStep].position;

			Vector3 look_dir = GetTangent(coord_on_spline);
			// End rings use the tangent of the smooth definition curve over ±0.05 around cursor 0
			// or the last definition index, which includes the linked neighbour's points, so the
			// ring follows the curve through the joint rather than the first or last chord.
			if (curStep == 0 || curStep == allStep - 1) {
				look_dir = (GetPointOnSplineFromDefinition(0.05f)-GetPointOnSplineFromDefinition(-0.05f)).normalized;
				if (curStep == allStep - 1){
					float len = this.m_definitionPoints.Length - 1.0f;
					look_dir = (GetPointOnSplineFromDefinition(len + 0.05f)-GetPointOnSplineFromDefinition(len -0.05f)).normalized;
				}
			}
			
			// The ring is built in the local XY plane; this turns +Z onto the tangent.
			Quaternion qt = Quaternion.FromToRotation(Vector3.forward,look_dir);
			
			//forward, up, right
			float curDist = CursorToDistance (coord_on_spline);
			
			// u comes from distance along the polyline rather than from the cursor.
			tmp_uv.x = curDist * mTextureUcoordScale;
			
			// At a bend of angle θ the ring is stretched by 1 / cos(θ/2) along its local Y, e.g.
			// about 1.414 for a 90° turn, widening the cross-section at corners; the factor grows
			// without bound as θ nears π.
			float angle_length_corrector = 1.0f / Mathf.Cos(m_spline_points[curStep].angle/2.0f);
			for(int iSideStep=0; iSideStep<mSide; iSideStep++) {
				
				float normalizedCurStep = (float)(iSideStep)/(float)(mSide-1);

				// Sweeps a half circle from -90° to +90°: with 5 vertices the angles are -90, -45,
				// 0, 45, 90, giving local points from (0, -r) through (r, 0) to (0, r) before the
				// Y stretch.
				float curStepAngle = (normalizedCurStep - 0.5f) * 1.0f * Mathf.PI;
				Vector3 localCoords = new Vector3(thisRadius * Mathf.Cos(curStepAngle),
				                                  angle_length_corrector * thisRadius * Mathf.Sin(curStepAngle),0);//XZ has YZ
				
				//WorldPoint = Point + Quaternion * Offset
				Vector3 worldCoords = spline_point + qt * localCoords;
				
				int index = curStep*mSide+iSideStep;
				vertices[index] = worldCoords;
				
				// Normals point outward from the ring's centre on the spline.
				normals[index] = (worldCoords - spline_point).normalized;
				
				tmp_uv.y = normalizedCurStep * mTextureVcoordScale;
				// v runs from 0 to the V scale across the half circle; the pair is rotated first,
				// then scaled along each axis.
				tmp_uvScaled = mat_scaleUV * tmp_uv;
				
				tmp_uvScaled.x *= mTextureAxisScale;
				tmp_uvScaled.y *= mTextureCircularScale;
				
				uv[index] = tmp_uvScaled;
			}
			
		}

		//inside at each edge of each cylinder
		int triangleCount = m_HalfCylinderSegmentCount * 2 * 3;
		int[] triangles = new int[(allStep-1) * triangleCount];
		
		for (int i=0; i<(allStep-1); i++) {
			
			//head
			int starter = i * mSide;
			int ender = (i + 1) * mSide;
			
			for(int j=0; j<m_HalfCylinderSegmentCount; j++) {
				
				int step_1 = starter + j;
				int step_2 = ender + j;
				
				// (1 + j) % mSide never wraps because j stops at mSide - 2, so the half tube stays
				// open along its edges. With 5 vertices per ring, the first quad between rings 0
				// and 1 gives triangles (5, 0, 6) and (1, 6, 0).
				int step_1_b = ender + (1+j) % (mSide);
				int step_2_b = starter + (1+j) % (mSide);

				//tunnel
				int index = i * triangleCount + j * 2 * 3;
				
				triangles[index] = step_2;
				triangles[index + 1] = step_1;
				triangles[index + 2] = step_1_b;
				
				triangles[index + 3] = step_2_b;
				triangles[index + 4] = step_1_b;
				triangles[index + 5] = step_1;
			}
		}
		
		//assign data
		mesh.vertices = vertices;				
		// Unity checks triangle indices against the current vertices, so vertices go first and
		// triangles last.
		mesh.normals = normals;	
		mesh.uv = uv;	
		mesh.triangles = triangles;
		
		//assign mesh to renderer
		MeshFilter mf2 = this.gameObject.AddComponent<MeshFilter> ();
		
		mf2.sharedMesh = mesh;
		MeshRenderer mr2 = this.gameObject.AddComponent<MeshRenderer>();
		mr2.material = m_Material;
	}
	
	//-------- last "script" part

	protected List<CrossableSplineElement> m_splineElements = new List<CrossableSplineElement>();
	public float m_radius = 1.0f;
	/// <summary>
	/// Fixed number of quads across the half tube; being private, it does not appear in the
	/// inspector.
	/// </summary>
	private int m_HalfCylinderSegmentCount = 4;

	public float m_textureAngle = 60.0f;
	public float m_textureUcoordScale = 1.0f;
	public float m_textureVcoordScale = 1.0f;

	//the bigger is these param, the bigger are the fractals -> sloppy setting
	public float m_textureAxisScale = 1.0f; 
	public float m_textureCircularScale = 1.0f;	

	/// <summary>
	/// Returns elements whose m_distanceOnSpline lies in the half-open range (lower, upper], sorted
	/// in the direction of travel. Moving forward from 4 to 10 includes an element at 10 but not at
	/// 4; moving back from 10 to 4 uses the same range, so the origin 10 is included and the
	/// destination 4 is not. Equal start and end give an empty list.
	/// </summary>
	public List<CrossableSplineElement> GetCrossedElements(float startMoveDistanceOnSpline, float endMoveDistanceOnSpline) {
		
		List<CrossableSplineElement> results = new List<CrossableSplineElement>();
		
		float start;
		float end;
		bool increasing = true;
		if (endMoveDistanceOnSpline > startMoveDistanceOnSpline) {
			increasing = true;
			start = startMoveDistanceOnSpline;
			end = endMoveDistanceOnSpline;
		} else {
			increasing = false;
			start = endMoveDistanceOnSpline;
			end = startMoveDistanceOnSpline;
		}
		
		foreach (CrossableSplineElement elem in m_splineElements) {
			
			if (elem.m_distanceOnSpline > start && elem.m_distanceOnSpline <= end) {
				results.Add(elem);
			}
		}
		
		if (increasing) {
			results.Sort(CompareElementIncreasing);
		} else {
			results.Sort(CompareElementDecreasing);
		}
		
		return results;
	}

	/// <summary>
	/// Ascending order for List.Sort; equal distances return 0, and List.Sort does not keep their
	/// original order.
	/// </summary>
	public static int CompareElementIncreasing(CrossableSplineElement element1, CrossableSplineElement element2) {
		
		if (element1.m_distanceOnSpline > element2.m_distanceOnSpline)
			return 1;
		else if (element1.m_distanceOnSpline < element2.m_distanceOnSpline)
			return -1;
		else
			return 0;
	}
	
	/// <summary>
	/// Descending counterpart, used when travelling backwards.
	/// </summary>
	public static int CompareElementDecreasing(CrossableSplineElement element1, CrossableSplineElement element2) {
		
		if (element1.m_distanceOnSpline < element2.m_distanceOnSpline)
			return 1;
		else if (element1.m_distanceOnSpline > element2.m_distanceOnSpline)
			return -1;
		else
			return 0;
	}

	/// <summary>
	/// No duplicate check: an element registered twice appears twice in GetCrossedElements, and
	/// RemoveElement drops only the first occurrence.
	/// </summary>
	public void RegisterElement(CrossableSplineElement element) {
		m_splineElements.Add(element);
	}
	
	public void RemoveElement(CrossableSplineElement element) {
		m_splineElements.Remove(element);
	}

	//link all children with it
	public List<Pickable> get_pickables() {
		// Only direct children are searched; each Pickable found gets its m_spline set to this
		// controller as a side effect, and results follow child order.
		List<Pickable> result = new List<Pickable>();
		foreach(Transform t in transform){
			Pickable p = t.gameObject.GetComponent<Pickable>();
			if( p != null){
				p.m_spline = this;
				result.Add(p);//in child position
			}
		}
		return result;
	}

	//link all objects together, kill class problem
	void link_clear(bool f_start){
		// Detaches one end: the neighbour's reciprocal link is cleared on the side recorded by the
		// use_start flag (its m_spline_before when its start was shared, else its m_spline_after),
		// then this side's link is nulled. The flag itself keeps its old value.
		if (f_start){
			if (m_spline_before){
				if (m_spline_before_use_start){
					m_spline_before.m_spline_before = null;
				}else{
					m_spline_before.m_spline_after = null;
				}
			}
			m_spline_before = null;
		}else{
			if (m_spline_after){
				if (m_spline_after_use_start){
					m_spline_after.m_spline_before = null;
				}else{
					m_spline_after.m_spline_after = null;
				}
				m_spline_after = null;
			}
		}
	}

	static void link_together(Spline_SplinePointController A, bool f_startA, Spline_SplinePointController B, bool f_startB){

		// Both ends are cleared first so neither spline keeps a stale neighbour on the side being
		// relinked. Each side then stores the other spline and which of its ends touches, e.g. A's
		// end to B's start sets A.m_spline_after = B with m_spline_after_use_start true, and
		// B.m_spline_before = A with m_spline_before_use_start false.
		A.link_clear (f_startA);
		B.link_clear (f_startB);

		if (f_startA){
			A.m_spline_before = B;
			A.m_spline_before_use_start = f_startB;
			Debug.Log ("connection du debut de " + A.name + (f_startB ? " au debut de ":" a la fin de ") + B.name);
		}else{
			A.m_spline_after = B;
			A.m_spline_after_use_start = f_startB;
			Debug.Log ("connection de la fin de " + A.name + (f_startB ? " au debut de ":" a la fin de ") + B.name);
		}
		if (f_startB){
			B.m_spline_before = A;
			B.m_spline_before_use_start = f_startA;
			Debug.Log ("connection du debut de " + B.name + (f_startA ? " au debut de ":" a la fin de ") + A.name);
		}else{
			B.m_spline_after = A;
			B.m_spline_after_use_start = f_startA;
			Debug.Log ("connection de la fin de " + B.name + (f_startA ? " au debut de ":" a la fin de ") + A.name);
		}
	}

	void search_connection(bool f_start){
		// Compares this end with the first, then the last, definition point of each controller in
		// the scene within 0.1 units; the first match links and stops, so an end gets at most one
		// neighbour, and a start match wins over an end match. Every controller, this one
		// included, must have definition points.
		Vector3 source = f_start ? m_definitionPoints[0]
		                         : m_definitionPoints[m_definitionPoints.Length-1];
		//search through all objects
		foreach (Spline_SplinePointController other in FindSceneObjectsOfType(typeof(Spline_SplinePointController))){
			//firsts pos of each
			Vector3 first = other.m_definitionPoints[0];
			Vector3 last = other.m_definitionPoints[other.m_definitionPoints.Length-1];

			float first_dst = Vector3.Distance(first, source);
			float last_dst = Vector3.Distance(last, source);

			//filter current object and too away object
			if (other == this) //avoid self
				continue;
			else if (first_dst < 0.1f){
				link_together(this, f_start, other, true);
				return;
			}else if (last_dst < 0.1f){
				link_together(this, f_start, other, false);
				return;
			}
		}
	}

	void search_self(){
		Vector3 start = m_definitionPoints[0];
		Vector3 end = m_definitionPoints[m_definitionPoints.Length-1];		

		//a spline  can be auto-connected IF the start and end match
		if (Vector3.Distance(start, end) == 0.0f) {
			link_clear(false);
			link_clear(true);

			// A closed loop links to itself: its end continues into its own start and its start
			// into its own end, so curve evaluation wraps around through points 1 and Length - 2.
			// This replaces any links search_connection found.
			m_spline_before = this;
			m_spline_after = this;
			
			m_spline_after_use_start = true; // a peu pres up vector
			m_spline_before_use_start = false; // end point
			
			Debug.Log ("self connected");
		}
	}

	public void AutoConnect(){
		// Order matters: drop both links, try each end against other splines, then let the
		// self-loop check take over when the spline is closed. The links shape the curve ends, so
		// BuildSplinePoints should follow.
		link_clear (false);
		link_clear (true);

		search_connection(true);
		search_connection(false);

		search_self();
	}

	/// <summary>
	/// Self-links of a closed loop are reported as no neighbour.
	/// </summary>
	public Spline_SplinePointController PreviousSpline{get{
			return this.m_spline_before != this ? this.m_spline_before : null;			
		}}
		public Spline_SplinePointController NextSpline{get{
			return this.m_spline_after != this ? this.m_spline_after: null;				
		}}
}
