/*
 * Makes the orthographic camera trail the player car, leading it by a damped copy of the car's
 * speed and widening the view as that speed grows. Each pass eases the position per axis and the
 * orthographic size toward targets, then the Sky object's SkyOrtho gets the final position and
 * size.
 */
using UnityEngine;

public class CameraPlayer : MonoBehaviour {
	// -- PUBLIC ---------------------------------------------------
	public bool m_active = false;
	public Vector3 m_offsetFromPlayer = new Vector3();
	public float m_speedLatency = 1.0f;
	public float m_speedOffsetHorizontale = 0.75f;
	public float m_speedOffsetVerticale = 0.75f;
	public float m_latenceHorizontale = 0.5f;
	public float m_latenceVerticale = 0.5f;
	public float m_latenceProfondeur = 0.5f;
	public float m_orthoSpeedSlow;
	public float m_orthoSizeSlow = 1.0f;
	public float m_orthoSizeFast = 2.0f;
	public float m_orthoSizeSlowInAir = 1.0f;
	public float m_orthoSizeFastInAir = 2.0f;
	public float m_orthoSpeedFast = 1.0f;
	public float m_orthoLatenty = 0.1f;

	// -- PRIVATE ---------------------------------------------------
	private Vector3 m_dampedSpeed = Vector3.zero;

	// -- UNITY ---------------------------------------------------

	void LateUpdate() {		

		if(!m_active)
			return;			

		Misc.Assert(camera.isOrthoGraphic);
		ajuste_orthographique();

		// -- sky
		SkyOrtho sky = GameObject.Find ("Sky").GetComponent<SkyOrtho>();		
		sky.set_camera_settings(transform.position,camera.orthographicSize);		
	}		

	// -- METODES ---------------------------------------------------
	public float MaxOrthoSize { get { return Mathf.Max(m_orthoSizeSlow, m_orthoSizeSlowInAir, m_orthoSizeFast, m_orthoSizeFastInAir); } }

	void ajuste_orthographique() {
		float dt = TimeGame.m_dt;
		Car car = Main.Instance.m_player;

		// The step runs TimeGame.m_iterations_hud times with the same dt, each pass closing a
		// fraction of the remaining gap.
		for (int i = 0; i < TimeGame.m_iterations_hud; ++i)
		{
			// With dt 0.02 and latency 1 each pass closes 2% of the gap; a factor above 1 is
			// clamped, snapping to the car speed.
			m_dampedSpeed = Vector3.Lerp(m_dampedSpeed, car.m_speed, dt / m_speedLatency);

			Vector3 lastPos = transform.position;
			Vector3 newPos = car.transform.position + m_offsetFromPlayer;

			// The speed lead is halved while TimeGame.m_iterations is zero.
			if(TimeGame.m_iterations == 0) {
				newPos.z += m_speedOffsetHorizontale * m_dampedSpeed.z / 2.0f;
				newPos.y += m_speedOffsetVerticale * m_dampedSpeed.y / 2.0f;
			}
			else {
				newPos.z += m_speedOffsetHorizontale * m_dampedSpeed.z;
				newPos.y += m_speedOffsetVerticale * m_dampedSpeed.y;
			}
			newPos.x = Mathf.Lerp(lastPos.x, newPos.x, dt / m_latenceProfondeur);
			newPos.y = Mathf.Lerp(lastPos.y, newPos.y, dt / m_latenceVerticale);
			newPos.z = Mathf.Lerp(lastPos.z, newPos.z, dt / m_latenceHorizontale);

			// -- affinage orthographic size
			float speedNorm = m_dampedSpeed.magnitude;
			// For example, slow 0, fast 10 and speed 5 give 0.5, halfway between the two sizes;
			// outside the range the value clamps to 0 or 1.
			float lerpVal = Mathf.InverseLerp(m_orthoSpeedSlow, m_orthoSpeedFast, speedNorm);
			// Grounded sizes apply while the car has a current spline, the in-air pair otherwise.
			float orthoSizeTarget = car.m_currentSpline != null ? m_orthoSizeSlow : m_orthoSizeSlowInAir;
			float orthoSizeTarget2 = car.m_currentSpline != null ? m_orthoSizeFast : m_orthoSizeFastInAir;
			float orthoSize = Mathf.Lerp(orthoSizeTarget, orthoSizeTarget2, lerpVal);
			// Dividing by aspect makes the chosen size the half-width of the view, not its
			// half-height.
			float orthoSizeWidth = orthoSize / camera.aspect;
			camera.orthographicSize = Mathf.Lerp(camera.orthographicSize, orthoSizeWidth, dt / m_orthoLatenty);

			// Keeps the camera's bottom edge at or above y = 0.
			newPos.y = Mathf.Max(newPos.y, camera.orthographicSize);

			transform.position = newPos;
		}
	}
}
