/*
 * Static game clock with pause. update counts frames since the last call, multiplies them by
 * Time.smoothDeltaTime, and adds the result to game time and hud time unless paused.
 */
using UnityEngine;

/// <summary>
/// Temps du jeu, avec gestion de la pause.
/// </summary>
public static class TimeGame
{
	public enum PauseMode
	{
		none,
		pause_game,
		pause_hud,
	}

	public static int m_iterations;
	public static float m_time;
	public static float m_iterations_hud;
	public static float m_time_hud;
	public static PauseMode m_pause_mode;
	private static int m_last_frame;
	public static float m_dt = 1f / 60f;

	public static void reset()
	{
		m_time = 0f;
		m_time_hud = 0f;
		m_pause_mode = PauseMode.none;
		m_last_frame = Time.frameCount;
	}

	public static void update()
	{
		int frame = Time.frameCount;
		int elapsed = frame - m_last_frame;
		m_dt = Time.smoothDeltaTime;
		m_last_frame = frame;

		// pause_game stops only game time, while pause_hud stops both. For example, one frame of
		// 0.016 s in pause_game adds 0.016 to m_time_hud and nothing to m_time.
		m_iterations = (m_pause_mode == PauseMode.none) ? elapsed : 0;
		m_iterations_hud = (m_pause_mode == PauseMode.pause_hud) ? 0 : elapsed;

		m_time += m_iterations * m_dt;
		m_time_hud += m_iterations_hud * m_dt;
	}
}
