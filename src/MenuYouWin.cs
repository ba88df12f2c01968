/*
 * Win screen shown after a level. When on_enable runs with f_allow_count set, it checks the
 * current universe and level and records a better time score with its stars. It then sends the
 * summed score to a leaderboard and the replay to the scoring server, credits the earned coins and
 * saves the account. A state machine driven from Update then reveals the earned stars one per
 * second and animates the coin counter up through the ratio bonus and then the star bonus.
 */
using System;
using UnityEngine;

public class MenuYouWin : MonoBehaviour
{
	int			stars = 0;
	int			coins_in_game = 0;
	int			coin_ratio = 0;
	int			coins_with_ratio = 0;
	int			coins_with_stars = 0;

	/// <summary>
	/// One-shot flag: on_enable clears it, so the rewards are granted once each time it is set
	/// before enabling.
	/// </summary>
	internal bool	f_allow_count = false;

	enum State
	{
		init,
		first_display,
		star1,
		star2,
		star3,
		coin_booster,
		star_booster,
		idle
	} ;
	/// <summary>
	/// Holds the state whose entry actions have already run. Starting at init, which is never a
	/// target, makes the first entry fire.
	/// </summary>
	State oldstate = State.init;
	State state;

	float coin_amount = 0.0f;
	float coin_speed = 0.0f;
	float wait_time = 0.0f; 

	void	Start()
	{
		UI.check_loaded("Shop Choice Menu");
		UI.check_loaded("Shop Menu");
		Game.Create();
	}

	void	on_enable() {
		AdMobAndroidAdapter.Visible = true;
		if (!f_allow_count)
			return;
		f_allow_count = false;

		if (Game.InstanceIfExists)
		{
			int		id_univers = Game.Instance.m_id_univers;
			int		id_level = Game.Instance.m_id_level;

			// Universe ids outside 0 to 5 are rejected before any array is indexed.
			if (id_univers >= 6 || id_univers < 0)
			{
				Debug.LogError(String.Format("univers {0} inconnu", id_univers));
				return;
			}
			else if (id_level < 0 || id_level >= Game.Instance.m_world.universes[id_univers].levels.Length)
			{
				Debug.LogError(String.Format("niveau inconnu {0} dans univers {1}", id_level, id_univers));
				return;
			}


			mode_interface	mode_interface = Main.Instance.GetComponent<mode_interface>();
			stars = mode_interface.Stars;

			
			Timer timer = (Timer) FindObjectOfType( typeof(Timer) );
			// The score is the remaining time in hundredths, truncated: 12.345 seconds gives 1234.
			uint	time_score = (uint)(timer.RemainingTime*100);
			uint 	old_score = Game.Instance.m_account.m_univers[id_univers].m_levels[id_level].m_score;
			// The third format section makes zero print as 0 instead of the empty string "#,#"
			// would give.
			UI.Item<UIText>("HighestScoreWin").m_text = String.Format("{0:#,#;0;0}",old_score);
			UI.Item<UIText>("YourScoreWin").m_text = String.Format("{0:#,#;0;0}",time_score);
			// Stars and score change only on a strictly better score, so a worse run never lowers
			// either.
			if (time_score > old_score)
			{
				Game.Instance.m_account.m_univers[id_univers].m_levels[id_level].m_stars = mode_interface.Stars;
				Game.Instance.m_account.m_univers[id_univers].m_levels[id_level].m_score = time_score;

				// compute total score for leader_boards
				int	total_score = 0;
				// The leaderboard total counts only unlocked levels inside unlocked universes.
				foreach (Stockage.Universe univers in Game.Instance.m_account.m_univers)
				{
					if (univers.m_unlocked)
					{
						foreach (Stockage.Level level in univers.m_levels)
						{
							if (level.m_unlocked)
							{
								total_score += (int)level.m_score;
							}
						}
					}
				}
				// Exceptions from the social service are swallowed so they cannot stop the coin
				// reward and save below.
				try {
					PPY.SetScore(total_score,null);
				} catch {} 
				
				mode_course mode_course = Main.Instance.GetComponent<mode_course>();
				
				byte[] buffer = null;
				string name = Game.Instance.get_replay_name();
				
				// Without a mode_course component, a null replay buffer is sent.
				if (mode_course != null)
					buffer = mode_course.m_player_replay.save_to_bytes(name);
				
				ServerSimulation.Instance.scoring(
					id_univers,id_level,(int)time_score,buffer
	                );
			}
			
			coins_in_game = Main.Instance.m_player.m_coins;
			coin_ratio = Main.Instance.m_player.m_coinRatio;
			coins_with_ratio = coins_in_game * coin_ratio;

			// Coins are multiplied by the booster ratio, then by the star ratio, and the star
			// bonus is added, both indexed by star count. For example, 50 coins, ratio 2, star
			// ratio 3 and bonus 10 give 310.
			coins_with_stars = coins_with_ratio * Globals.m_stars_to_coins_ratio[stars] + Globals.m_stars_to_coins_bonus[stars]; 

			Game.Instance.m_account.m_coins += (uint)coins_with_stars;
			// The lifetime statistic is kept at or below 0x3FFFFFFF.
			Game.Instance.m_account.stat_coins_caught_in_game = (uint)Mathf.Min((int)Game.Instance.m_account.stat_coins_caught_in_game + coins_with_stars,0x3FFFFFFF);
			Game.Instance.check_unlocks();
			Game.Instance.check_achievements();
			// A failed save leaves the account marked dirty.
			Game.Instance.m_account_dirty = !Stockage.AccountManager.Save(Game.Instance.m_account);


			// When racing another player's replay, the next and restart buttons are hidden.
			if (Game.Instance.m_other_replay!=null)
			{
				UI.Item("NextWin").enabled = false;
				UI.Item("restartWin").enabled = false;
			}
			else
			{
				UI.Item("NextWin").enabled = true;
				UI.Item("restartWin").enabled = true;
			}

			// The first_display entry hides these stars again, and they are then revealed one by
			// one.
			UI.Item("Etoile1").enabled = stars >= 1;
			UI.Item("Etoile2").enabled = stars >= 2;
			UI.Item("Etoile3").enabled = stars >= 3;
			
			coin_amount = coins_in_game;
			init_state();

			
			if (Game.Instance.m_other_replay!=null && Game.Instance.m_other_is_friend)
			{
				try 
				{
					string	message = String.Format(
						"I beat {0} on level {1} in {2}", 
						Game.Instance.m_other_nickname,
						Game.Instance.m_id_level+1,
						Game.Instance.get_univers_name(Game.Instance.m_id_univers));
					PPY.ShowPostNewsfeedDialog(message,"");
				 }
				catch {}
			}

		}		
	}

	void	init_state()
	{
		oldstate = State.init;
		state = State.first_display;
		
		coin_amount = coins_in_game;
		coin_speed = 0.0f;
		wait_time = 0.0f;
		
	}

	/// <summary>
	/// Entry actions run once per state change. A star state whose star was not earned sets no
	/// wait, so it passes on the next frame.
	/// </summary>
	void	enter_state()
	{
		if (state == oldstate)
			return;
		oldstate = state;
		switch (state)
		{
		case State.first_display:
			UI.Item("Etoile1").enabled = false;
			UI.Item("Etoile2").enabled = false;
			UI.Item("Etoile3").enabled = false;
			UI.Item("BonusX2Win").enabled = false;
			UI.Item("BonusX3Win").enabled = false;
			UI.Item("BonusStarsWin").enabled = false;
			UI.Item<UIText>("scoreWin").m_text = String.Format("{0:#,#;0;0}", coins_in_game);
			wait_time = 1.0f;
			break;
		case State.star1:
			if (stars >= 1 )
			{
				UI.Item("Etoile1").enabled = true;
				UI.Item("Etoile1").pulse();
				wait_time = 1.0f;
			}
			break;
		case State.star2:
			if (stars >= 2 )
			{
				UI.Item("Etoile2").enabled = true;
				UI.Item("Etoile2").pulse();
				wait_time = 1.0f;
			}
			break;
		case State.star3:
			if (stars >= 3 )
			{
				UI.Item("Etoile3").enabled = true;
				UI.Item("Etoile3").pulse();
				wait_time = 1.0f;
			}
			break;
		case State.coin_booster:
			UI.Item("BonusX2Win").enabled = coin_ratio==2;
			UI.Item("BonusX3Win").enabled = coin_ratio==3;
			// The speed makes the counter reach its target in about four seconds: from 50 to 100
			// it climbs 12.5 coins per second.
			coin_speed = (coins_with_ratio-coin_amount)/4.0f;
			break;
		case State.star_booster:
			UI.Item("BonusX2Win").enabled = false;
			UI.Item("BonusX3Win").enabled = false;
			UI.Item("BonusStarsWin").enabled = true;
			coin_speed = (coins_with_stars-coin_amount)/4.0f;
			break;
		case State.idle:
			UI.Item("BonusX2Win").enabled = false;
			UI.Item("BonusX3Win").enabled = false;
			UI.Item("BonusStarsWin").enabled = false;
			UI.Item<UIText>("scoreWin").m_text = String.Format("{0:#,#;0;0}", coins_with_stars);
			break;
		}
	}

	void	update_state()
	{
		// Order each frame: entry actions, counter step, wait countdown floored at zero, then the
		// choice of next state, whose entry runs on the following frame.
		enter_state();

		switch (state)
		{
		case State.first_display:
		case State.star1:
		case State.star2:
		case State.star3:
		case State.idle:
			break;
		case State.coin_booster:
		case State.star_booster:
			coin_amount += coin_speed * Time.deltaTime;
			UI.Item<UIText>("scoreWin").m_text = String.Format("{0:#,#;0;0}", (int)coin_amount);
			break;
		}

		wait_time = Mathf.Max(0,wait_time - Time.deltaTime);
		transition_state();
	}

	void transition_state()
	{
		switch (state)
		{
		case State.first_display:
			if (wait_time == 0.0f)
				state = State.star1;
			break;
		case State.star1:
			if (wait_time == 0.0f)
				state = State.star2;
			break;
		case State.star2:
			if (wait_time == 0.0f)
				state = State.star3;
			break;
		case State.star3:
			if (wait_time == 0.0f)
			{
				// A booster whose target is already reached is skipped, so with no bonus the
				// machine goes straight to idle.
				if (coin_amount < coins_with_ratio)
					state = State.coin_booster;
				else if (coin_amount < coins_with_stars)
					state = State.star_booster;
				else
					state = State.idle;
			}
			break;
		case State.coin_booster:
			if (coin_amount >= coins_with_ratio)
				state = coin_amount >= coins_with_stars ? State.idle : State.star_booster;
			break;
		case State.star_booster:
			if (coin_amount >= coins_with_stars)
				state = State.idle;
			break;
		case State.idle:
			break;
		}
	}

	void Update()
	{
		update_state();

		UIRootItem uiroot = gameObject.GetComponent<UIRootItem>();
		
		foreach (UIBaseItem item in uiroot.m_released)
		{
			switch (item.name)
			{
			case "shopWin":
				UI.GoPage("Shop Choice Menu",this);
				break;
			case "restartWin":
				Application.LoadLevel(Application.loadedLevelName);
				break;
				
			case "quitWin":
				Game.Instance.load_level("Menus en");
				break;
			case "papayaWin":
				try
				{
					PPY.ShowSocial(PPY.UI_HOME);
				} catch {};
				break;
				
			case "NextWin":
				// The result decides between loading the next level's scene by name and returning
				// to the menus.
				if (Game.Instance.advance_one_level())
				{
					Stockage.LevelDefinition level = Game.Instance.m_world.universes[Game.Instance.m_id_univers].levels[Game.Instance.m_id_level];
					Game.Instance.load_level(level.name);
				}
				else
				{
					Game.Instance.load_level("Menus en");
				}
				break;
			default:
				
				break;
			}
			break;
		}
	}
}
