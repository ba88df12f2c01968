/*
 * Keeps the level's splines and answers geometric queries on them: the nearest aligned spline, a
 * gravity direction summed over all segments, and segment casts that return the first crossing or
 * every crossing. Init must run before any query, because it rebuilds both lists from the children
 * of the two assigned objects and initialises each crossable element.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class CollisionManager : Singleton<CollisionManager> {
    public GameObject m_splinesGameObject;
    public GameObject m_splineElementsGameObject;

	protected List<Spline_SplinePointController>  	m_splines;
	protected List<CrossableSplineElement> 			m_splineElements;

	/// <summary>
	/// Init replaces the list, so any spline registered before Init is lost.
	/// </summary>
	public void RegisterSpline (Spline_SplinePointController spline) {
		m_splines.Add(spline);
	}

    public void Init()
    {
        m_splines = new List<Spline_SplinePointController>(m_splinesGameObject.GetComponentsInChildren<Spline_SplinePointController>());
        m_splineElements = new List<CrossableSplineElement>(m_splineElementsGameObject.GetComponentsInChildren<CrossableSplineElement>());

        foreach (var element in m_splineElements)
        {
            element.Init();
        }
    }

	/// <summary>
	/// Picks the closest spline that lies within margin plus its radius and whose tangent is
	/// parallel or antiparallel to worldDirection; cursor.x is the spline parameter and cursor.z
	/// the distance. When no spline qualifies, it outputs null and 0.
	/// </summary>
	public bool FindSplineNearby(Vector3 worldpos, Vector3 worldDirection, float margin, out Spline_SplinePointController spline, out float dist_on_spline) {
		Spline_SplinePointController nearestSpline = null;
		float minDist  = float.MaxValue;
		float distance = 0.0f;

		foreach (Spline_SplinePointController spl in m_splines) {
			Vector3 cursor = spl.GetNearestCursor(worldpos);
            Misc.Assert(cursor.x >= 0.0f);
            Misc.Assert(cursor.z >= 0.0f);
			if (cursor.z > margin + spl.m_radius) continue;

			var tangent = spl.GetTangent(cursor.x);

			// For unit vectors, the 0.999 limit allows about 2.6 degrees of misalignment either
			// way.
			if (Mathf.Abs(Vector3.Dot(tangent, worldDirection)) < 0.999f) continue;
			if (cursor.z < minDist) {
				nearestSpline = spl;
				minDist = cursor.z;
				distance = spl.CursorToDistance(cursor.x);
			}
		}

		spline = nearestSpline;
		dist_on_spline = distance;
		return nearestSpline != null;
	}

	/// <summary>
	/// Starts from a downward bias of Globals.m_gravity_vs_spline, adds a pull toward each segment
	/// weighted by its length over (0.1 + squared distance to its midpoint), then normalises the
	/// sum.
	/// </summary>
	public Vector3 ComputeGravity(Vector3 worldpos)
    {
		Vector3 gravfinal = Vector3.down;
		gravfinal *= Globals.m_gravity_vs_spline;

		Vector3 lastPos = Vector3.zero;
		Vector3 currpos = Vector3.zero;

		foreach (Spline_SplinePointController spline in m_splines) {
			bool first = true;
			foreach (Spline_SplinePointController.SplinePoint sp in spline.m_spline_points) {
				currpos = sp.position;
				if (!first) {
					var maxdist = Vector3.Distance (lastPos, currpos);
					var centerpoint = (lastPos + currpos)*0.5f;
					var dist = centerpoint - worldpos;

					var segmentvec = currpos - lastPos;
					// Scaling the normal by its dot product with dist makes it point toward the
					// segment's line, whichever way the cross product faced.
					var nvec = Vector3.Cross (segmentvec, Vector3.right);
					var projectedvec = nvec*Vector3.Dot(nvec, dist);
					// For example, a segment of length 2 whose midpoint is 1 away weighs 2 / 1.1 ≈
					// 1.82; at 3 away it weighs 2 / 9.1 ≈ 0.22.
					gravfinal += (projectedvec.normalized) * (maxdist / (0.1f + dist.sqrMagnitude));

				} else first = false;
				lastPos = currpos;
			}
		}

		return gravfinal.normalized;
	}

    /// <summary>
    /// Returns the crossing nearest the segment start, using each spline's fast test; retcol keeps
    /// distance 1e6 if nothing is hit and is left untouched for a zero-length segment.
    /// </summary>
    public bool SegmentCastFast(Segment segment, ref SplineCollision retcol)
    {
        bool found = false;
        if (segment.length > 0.0f) { 
          retcol.distanceOnSegment = (float)1e+6;
          foreach (Spline_SplinePointController spl in m_splines) {
             float d, cursor;
             Vector2 p;
             if (spl.GetIntersectionCursorFast(segment, out d, out cursor, out p)) {
                 if (found && d >= retcol.distanceOnSegment) continue;

                 SplineCollision col;
                 col.distanceOnSegment = d;
                 col.spline = spl;
                 col.distanceOnSpline = spl.CursorToDistance(cursor);
                 var isectp = Misc.ToVector3(p);
                 var tangent = spl.GetTangent(cursor);
                 var normal = Vector3.Cross (Vector3.right, tangent);
                 var startp = Misc.ToVector3(segment.startPoint);
                 // The side is Above when the start point lies on the normal's side of the
                 // crossing or exactly on the line, and Below otherwise.
                 col.splineSide = (Vector3.Dot(startp - isectp, normal) >= 0 ? SplineSide.Above : SplineSide.Below );
                 found = true;
                 retcol = col;
             }
          }
        }

        return found;
    }

    /// <summary>
    /// Collects every crossing with every spline, sorted nearest-first along the segment; a
    /// zero-length segment gives an empty list.
    /// </summary>
    public List<SplineCollision> SegmentCast(Segment segment) {
        List<SplineCollision> ret = new List<SplineCollision>();

        if (segment.length == 0) return ret;

        foreach (Spline_SplinePointController spl in m_splines) {
            var cursorList = spl.GetCursorsOfIntersectionsWithSegment(segment);
            foreach (float cursor in cursorList) {
                SplineCollision col;
                col.spline = spl;
                col.distanceOnSpline = spl.CursorToDistance(cursor);
                var isectp = spl.GetPointOnSegment (cursor);
                col.distanceOnSegment = segment.GetPointPositionOnSegment (Misc.ToVector2 (isectp));
                var tangent = spl.GetTangent(cursor);
                var normal = Vector3.Cross(Vector3.right, tangent);
                var startp = Misc.ToVector3(segment.startPoint);
                if (Vector3.Dot (startp-isectp, normal) >= 0)  
                    col.splineSide = SplineSide.Above;
                else
                    col.splineSide = SplineSide.Below;
                ret.Add (col);
            }
        }

        ret.Sort (new CollisionComparer ());

        return ret;
    }
}
