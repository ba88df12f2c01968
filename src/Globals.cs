/*
 * Game-wide tuning values kept as mutable static fields, so any code can change them at run time
 * and every reader sees the new value.
 */
using UnityEngine;

public static class Globals
{
	// special effect
	public static float m_gravity_vs_spline = 0.04f;

	public static float m_pill_value = 1.0f;
	public static float m_pill_rebirth_time = 5.0f;
	public static float m_pill_rotation_speed = 10.0f;
	public static float m_artefact_time_bonus = 2.0f;
	public static float m_artefact_rebirth_time = 0.0f;
	public static float m_artefact_rotation_speed = 7.0f;
	public static float m_bigartefact_time_bonus = 5.0f;
	public static float m_bigartefact_rebirth_time = 0.0f;
	public static float m_bigartefact_rotation_speed = 10.0f;
	public static float m_coin_rebirth_time = 300.0f;
	public static float m_coin_rotation_speed = 10.0f;
	
	// Bullettime config
	public static float m_bullettime_duration = 1.0f;

	public static float m_invulnerability_duration = 5.0f;
	
	// bonuses
	public static float m_timebonus_value = 5.0f;

	/// <summary>
	/// These are non-readonly arrays, so callers can also overwrite their elements in place.
	/// </summary>
	public static int[] m_stars_to_coins_bonus = {0,1,2,3};
	public static int[] m_stars_to_coins_ratio = {1,5,10,15};
}
