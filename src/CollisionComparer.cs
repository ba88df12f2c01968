/*
 * Orders spline collisions by ascending distance along the cast segment, so the nearest hit sorts
 * first; equal distances compare as zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CollisionComparer : IComparer<SplineCollision> {

    #region IComparer implementation

    public int Compare (SplineCollision x, SplineCollision y) {
        if (x.distanceOnSegment >  y.distanceOnSegment) return 1;
        if (y.distanceOnSegment >  x.distanceOnSegment) return -1;
        return 0;
    }

    #endregion
}
