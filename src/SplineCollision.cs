/*
 * Records a spline hit: the spline, distances along it and along its segment, and the side.
 */
using UnityEngine;

public struct SplineCollision
{
    public Spline_SplinePointController spline;
    public float distanceOnSpline;
    public float distanceOnSegment;
    public SplineSide splineSide;
}
