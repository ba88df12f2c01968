/*
 * Two scene helpers. One destroys its own GameObject once no children remain. The other spawns the
 * m_Sparkles prefabs in turn at random offsets around itself on a randomised timer.
 */
using UnityEngine;
using System.Collections;

public class ContainerAutoKill : MonoBehaviour {
    void Update() {
        if (transform.childCount == 0) {
            Destroy(this.gameObject);
        }
    }
}

[ExecuteInEditMode]
public class FeuArtifice : MonoBehaviour {

    public GameObject[] m_Sparkles;
    public Vector3 m_Scale;
    public Vector3 m_Offset;
    public float m_AveragePeriod;
    public float m_RandomPeriod;
    int id = 0;

    void Start() {
        StartCoroutine(loop());
    }

    IEnumerator loop() {
        while (true) {
            this.generate();
            // Max keeps the wait from going negative; an average of 1 and a random spread of 0.5
            // give waits between 1 and 1.5 seconds.
            float time = Mathf.Max(0f, m_AveragePeriod + m_RandomPeriod * Random.value);
            yield return new WaitForSeconds(time);
        }
    }

    void generate() {
        // Scale stretches a unit-sphere point per axis, so m_Scale acts as the ellipsoid radii
        // around the anchor.
        Vector3 offet = Vector3.Scale(m_Scale, Random.onUnitSphere);
        Vector3 pos = this.transform.position + m_Offset + offet;
        GameObject.Instantiate(m_Sparkles[id], pos, Quaternion.identity);
        id = (id + 1) % m_Sparkles.Length;
    }

}
