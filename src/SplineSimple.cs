/*
 * Returns the construction points as a new array, so callers can't change the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class SplineSimple : MonoBehaviour {
    public List<Vector3> m_ConstructionPoints;

    public Vector3[] compute_drawlist() {
        return m_ConstructionPoints.ToArray();
    }
}
