/*
 * Fills m_box once at Start from Misc.get_bounds on this transform.
 */
using UnityEngine;

public class SkyRoot : MonoBehaviour {

    public Bounds m_box;

    void Start() {
        Misc.get_bounds(this.transform, out m_box);
    }
}
