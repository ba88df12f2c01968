/*
 * Moves this camera with the car in Main.Instance.m_ghost in the editor only, keeping the x
 * distance taken at start and the car's y and z.
 */
using UnityEngine;

public class CameraGhost : MonoBehaviour
{
	protected Car m_car = null;
	protected Vector3 m_offsetFromPlayer = Vector3.zero;

	// -- UNITY METHODS ---------------------------------------------------
	// Use this for initialization
	void Start () {
		m_car = Main.Instance.m_ghost;
		// The component and its object are switched off without a ghost car, so LateUpdate never
		// reads a null car.
		if (m_car == null || !Application.isEditor) {
			enabled = false; gameObject.active = false;
			return;
		}
		m_offsetFromPlayer.x = transform.position.x - m_car.transform.position.x;
	}

	void LateUpdate() {
		transform.position = m_car.transform.position + m_offsetFromPlayer;
	}
}
