using UnityEngine;

/// <summary>
/// Destroys the object once all its child effects have gone.
/// </summary>
public class Explosion : MonoBehaviour {
	
	// Update is called once per frame
	void Update () {
		if(transform.childCount==0)
			Destroy(this.gameObject);
	
	}
}
