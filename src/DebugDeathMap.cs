/*
 * Destroys itself on Awake, leaving its three empty position hooks with no effect.
 */
using UnityEngine;

public class DebugDeathMap : MonoBehaviour {

    void Awake()
    {
        Destroy(this);
    }

    public void start_pos(Vector3 start)
    {
    }

    public void fly_pos(Vector3 fly)
    {
    }

    public void end_pos(Vector3 end)
    {
    }

    
}
