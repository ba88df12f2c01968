using UnityEngine;

/// <summary>
/// A 2D line segment in the XY plane, stored as start point, unit direction and length, so
/// positions along it are distances rather than fractions.
/// </summary>
public struct Segment
{
	public Vector2	startPoint	;
	public Vector2	direction	; // Normalisé
	public float	length		; // Longueur, en unité planaire XY x et y
	
	/// <summary>
	/// Both endpoints are projected to the XY plane first; coincident endpoints give a zero length,
	/// which the assert reports before the division below.
	/// </summary>
	public Segment (Vector3 _startPoint3f, Vector3 _endPoint3f)
	{
		Vector2 v2_startPoint = Misc.ToVector2(_startPoint3f);
		Vector2 v2_endPoint = Misc.ToVector2(_endPoint3f);
		startPoint = v2_startPoint;
		length = Vector2.Distance(v2_startPoint, v2_endPoint);
		{
			Misc.Assert(length > 0);
		}
		direction = (v2_endPoint - v2_startPoint)/ length;
	}
	
	public Segment (Vector2 _startPoint, Vector2 _endPoint)
	{
		startPoint = _startPoint;
		length = Vector2.Distance(_startPoint, _endPoint);
		{
			Misc.Assert(length > 0);
		}
		direction = (_endPoint - _startPoint) / length;
	}
	
	public Vector2 endPoint
	{
		get { return startPoint + direction * length; }
	}
	
	/// <summary>
	/// Solves the two line equations as a 2x2 system, then checks that the crossing lies within
	/// both segments. Parallel segments give a zero determinant and report no intersection.
	/// </summary>
	public bool DoesIntersect (Segment segment, ref Vector2 collisionPoint)
	{
		// solve the linear system
		// "startPoint + lambda * direction = segment.startPoint + beta * segment.direction"
		Vector2 imageVector = new Vector2();
		imageVector.x = startPoint.x * direction.y - startPoint.y * direction.x;
		imageVector.y = segment.startPoint.x * segment.direction.y - segment.startPoint.y * segment.direction.x;
		
		// coeffs
		Matrix2x2 coefficients = new Matrix2x2();
		coefficients.elements[0,0] = direction.y;
		coefficients.elements[1,0] = -direction.x;
		coefficients.elements[0,1] = segment.direction.y;
		coefficients.elements[1,1] = -segment.direction.x;	
		
		// solution
		Vector2 solution = new Vector2();
		if (!Matrix2x2.CanSolve(coefficients, imageVector, ref solution))
		{
			return false;
		}
		
		// verified that it's on the first segment
		float lambdaMultiplier = GetPointPositionOnSegment (solution);
		// Lambda is measured in world units along this segment, so the valid range is 0 to length,
		// not 0 to 1.
		if((lambdaMultiplier < 0)||(lambdaMultiplier > length))
		{
			return false;
		}
		
		// verified that it's on the second segment
		float betaMultiplier = segment.GetPointPositionOnSegment (solution);
		if((betaMultiplier < 0)||(betaMultiplier > segment.length))
		{
			return false;
		}
		
		collisionPoint = solution;
		return true;
	}
	
	/// <summary>
	/// Signed distance of the point's projection along the direction; negative values lie before
	/// the start point.
	/// </summary>
	public float GetPointPositionOnSegment (Vector2 point)
	{
		return Vector2.Dot(point - startPoint, direction);
	}
	
	/// <summary>
	/// Returns (progress clamped to the segment, signed distance to the right-hand normal, distance
	/// to the nearest point of the segment). Example: start (0,0), direction (1,0), length 2, point
	/// (3,1) gives (2, -1, ~1.41).
	/// </summary>
	public Vector3 GetDistancesUV (Vector2 point)
	{	
		Vector2 v = point - startPoint;
		Vector2 u = new Vector2(direction.y, - direction.x);
		float progressDist = Vector2.Dot(v,direction);
		float clampedProgressDist = Mathf.Clamp(progressDist, 0, length);
		float lateralDist = Vector2.Dot(v,u);
		float cornerDist = (v-clampedProgressDist*direction).magnitude;
		return new Vector3(clampedProgressDist, lateralDist, cornerDist);
	}
	
	public Vector3 GetSegmentVector3()
	{
		return Misc.ToVector3(endPoint - startPoint);
	}
}
