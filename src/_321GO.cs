/*
 * Runs the pre-race "3, 2, 1, GO" countdown on the "message hud" text. LateUpdate drains countdown
 * with HUD time and calls evolve at each expiry; evolve advances state and adds the next delay.
 * The game is paused from "3..." until "GO". The bonus panels shown at "3..." are hidden at the
 * end.
 */
using UnityEngine;

public class _321GO : MonoBehaviour {

	enum State { start, s3, s2, s1, go, end };
	State state;
	float countdown;
	/// <summary>
	/// Cleared at end, so a later Start shows no bonus panels.
	/// </summary>
	bool f_present_specials = true;
	
	void Awake () 
	{
		TimeGame.reset ();
	}
	
	public void Start () 
	{
		state = State.start;
		// The first tick comes after 0.1s, so "3..." appears soon after Start.
		countdown = 0.1f;
		UI.Item<UIText> ("message hud").audio.Play ();
	}
	
	void evolve()
	{
		UIText m = UI.Item<UIText> ("message hud");
		// Pre-increment means the first call lands on s3, so case start is never taken here. The
		// delays then run 1, 1, 1, 0.5; end adds none, so countdown stays at or below zero and
		// ticking stops.
		switch (++state) {
		case State.start:
			break;
		case State.s3:
			TimeGame.m_pause_mode = TimeGame.PauseMode.pause_game;
			m.m_text = "3...";
			// Using += keeps any overshoot: a countdown of -0.02 becomes 0.98, so the schedule
			// does not drift.
			countdown += 1.0f;
			bool daily_peanuts = Game.Instance.m_account.test_marker("idGetCoins00");
			bool in_race = Main.Instance.GetComponent<mode_interface>() is mode_course;
			bool invincible = Game.Instance.m_account.get_counter("invincible")>0;
			bool doubleCoin = Game.Instance.m_account.get_counter("coin_booster")>0;
			// bonus_time shows the gift panel outside races and the race panel in races, both only
			// without the idGetCoins00 marker. The "z" items show when the matching bonus is
			// absent.
			bool bonustime = ( !daily_peanuts && !in_race && Game.Instance.m_account.get_counter("bonus_time")>0);
			bool bonusDaily = (!daily_peanuts && in_race && Game.Instance.m_account.get_counter ("bonus_time") > 0);
			UI.Item ("CadreDebutPartie").enabled = f_present_specials;
			UI.Item ("invincible").enabled = f_present_specials && invincible;
			UI.Item ("boost coins hud").enabled = f_present_specials && doubleCoin;
			UI.Item ("bonus time gift hud").enabled = f_present_specials && bonustime;
			UI.Item ("bonus time race hud").enabled = f_present_specials && bonusDaily;
			UI.Item ("z time bonus").enabled = f_present_specials && !bonustime && !bonusDaily;
			UI.Item ("z invincible").enabled = f_present_specials && !invincible;
			UI.Item ("z boost coins").enabled = f_present_specials && !doubleCoin;
			if (Game.Instance.m_account.test_marker("idGetCoins00"))
			{
				Main.Instance.m_player.m_coinRatio = 2;				
			}
				break;
		case State.s2:
			m.m_text = "2...";
			countdown += 1.0f;
			break;
		case State.s1:
			m.m_text = "1...";
			countdown += 1.0f;
			break;
		case State.go:
			m.m_text = "GO";
			countdown += 0.5f;
			TimeGame.m_pause_mode = TimeGame.PauseMode.none;
			break;
		case State.end:
			m.m_text = string.Empty;
			UI.Item ("invincible").enabled = false;
			UI.Item ("bonus time gift hud").enabled = false;
			UI.Item ("bonus time race hud").enabled = false;
			UI.Item ("boost coins hud").enabled = false;
			UI.Item ("CadreDebutPartie").enabled = false;
			UI.Item ("z time bonus").enabled = false;
			UI.Item ("z invincible").enabled = false;
			UI.Item ("z boost coins").enabled = false;
			f_present_specials = false;
			AdMobAndroidAdapter.Visible = false;
			break;
		}
	}

	void LateUpdate()
	{
		if (countdown > 0) 
		{
			countdown -= TimeGame.m_dt * TimeGame.m_iterations_hud;
			if (countdown <= 0)
				evolve ();
		}
	}
}
