using System.IO;
using System.Linq;
using Stockage;
using UnityEngine;
using Xunit;
using static TestEnv;

// Jobs 11-16: the levels played from the player. The first level (001_001_g) is the loop: two artefacts
// on the car's side, a big one on the other side (4 needed). 002_001_g is an open track ending in the void:
// one artefact on the car's side, the big one on the other side (3 needed). The races put a slow-down
// obstacle on the car's side.
public class LevelTests
{
	// from the home menu to a level tile
	static string Play(int planet, int level)
	{
		Run("click play");
		Run("click click mode 1");
		Run("click click planet " + planet);
		return Run("click level" + level);
	}

	static bool Shown(string name)
	{
		return Program.Visible(name) != null;
	}

	static string Text(string name)
	{
		return UI.Item<UIText>(name).m_text;
	}

	static Account Acc
	{
		get { return Game.Instance.m_account; }
	}

	static Car Player
	{
		get { return Main.Instance.m_player; }
	}

	static string State(Car car)
	{
		return car.GetCurrentState().GetName();
	}

	static float TimeLeft
	{
		get { return Main.Instance.GetComponent<Timer>().RemainingTime; }
	}

	[Fact]
	public void Job11_ChallengeCountsDownRunsAndIsWonWithEnoughArtefacts()
	{
		Boot();
		Assert.Equal("scene: 001_001_g | page: hud", Play(1, 1));
		Run("wait 0.5");
		Assert.Equal("3...", Text("message hud"));
		Assert.Equal(TimeGame.PauseMode.pause_game, TimeGame.m_pause_mode);
		Assert.Equal("/4", Text("tot_artefacts"));

		Run("wait 5.7");
		Assert.Equal(TimeGame.PauseMode.none, TimeGame.m_pause_mode);
		Assert.Equal(3, Player.m_coins);
		Assert.Equal("3", Text("score"));
		// the pill filled the can, the gauge shows it
		Assert.True(Player.m_canContent > 0.5f);
		Assert.True(UI.Item<UIImage>("jauge_front").m_imageRect.width > 120);
		// two artefacts, two seconds each
		Assert.Equal(2, Player.m_artefacts);
		Assert.True(TimeLeft > 30);

		// the big artefact is on the other side
		Run("press Down");
		Assert.Equal(SplineSide.Above, Player.m_currentSplineSide);
		Run("wait 1");
		Assert.Equal(5, Player.m_artefacts);
		Assert.Equal(CarStatesNames.Finished, State(Player));
		Assert.EndsWith("page: YouWin Menu", Run("wait 3"));
		// three stars of three: the next level and the next universe open
		Assert.Equal(3, Acc.m_univers[0].m_levels[0].m_stars);
		Assert.True(Acc.m_univers[0].m_levels[1].m_unlocked && Acc.m_univers[1].m_unlocked);

		// an artefact under the car in a frame of three game ticks is taken once
		GameObject art = EngineHost.SceneObjects().First(go => go.name == "artefact 1");
		art.SetActiveRecursively(true);
		art.transform.position = Player.m_collider_globalcenter;
		TimeGame.m_iterations = 3;
		EngineHost.Frame();
		Assert.Equal(6, Player.m_artefacts);
		Assert.Equal("scene: Menus en | page: Home Menu", Run("click quitWin"));
	}

	[Fact]
	public void Challenge_AJumpLandsAgain_TimeOutAndFallEndInGameOver()
	{
		Boot(a => a.m_univers[1].m_unlocked = true);
		Play(1, 1);
		Run("wait 5");
		Run("press Up");
		Assert.Equal(CarStatesNames.InAir, State(Player));
		Run("wait 1");
		Assert.Equal(CarStatesNames.OnSpline, State(Player));
		// on the loop the car never falls: the time runs out
		QualitySettings.vSyncCount = 1;
		Assert.EndsWith("page: GameOver Menu", Run("wait 40"));
		Run("wait 30");
		Assert.Equal(1, QualitySettings.vSyncCount);   // a steady 60 frames a second is not slow
		Assert.Equal("00:00.00", Text("temps"));
		Assert.True(Player.m_artefacts < 4);

		Run("click quitGameOver");
		Assert.Equal("scene: 002_001_g | page: hud", Play(2, 1));
		// the track ends in the void
		Assert.EndsWith("page: GameOver Menu", Run("wait 12"));
		Assert.True(Player.transform.position.y < 0 && TimeLeft > 0);
	}

	[Fact]
	public void Obstacles_TheMineEndsTheRunUnlessInvincible_TheFlipperTurnsTheCarBack()
	{
		Boot(a => a.m_univers[1].m_unlocked = true);
		Play(2, 1);
		// on the far side early: the mine
		Run("wait 4.5");
		Run("press Down");
		Run("wait 2");
		Assert.Equal(CarStatesNames.Finished, State(Player));
		Assert.Null(GameObject.Find("mine"));
		Assert.EndsWith("page: GameOver Menu", Run("wait 2"));

		Run("click restartGameOver");
		Run("wait 0.5");
		Run("click invincible");
		Run("wait 4");
		Run("press Down");
		Run("wait 2");
		Assert.Null(GameObject.Find("mine"));
		Assert.Equal(CarStatesNames.OnSpline, State(Player));

		// on the far side after the big artefact: the flipper sends the car back to it
		Run("click pause");
		Run("click restartPause");
		Run("wait 7.2");
		Run("press Down");
		Run("wait 0.25");
		Assert.True(Player.m_speed.z < 0);
		Run("wait 0.5");
		Assert.Equal(4, Player.m_artefacts);

		// off the rails, falling onto the flipper from above: it bounces the car up
		ObstacleFlipper flipper = (ObstacleFlipper)Object.FindObjectOfType(typeof(ObstacleFlipper));
		Player.m_currentSpline = null;
		Player.m_collider_globalcenter = flipper.GetComponentInChildren<Renderer>().bounds.center + 10 * flipper.transform.up;
		Player.m_speed = -50 * flipper.transform.up;
		flipper.NotifyCrossedByCar(Player);
		Assert.True(Vector3.Dot(Player.m_speed, flipper.transform.up) > 0);
	}

	[Fact]
	public void Job12_RaceSavesAWonRunAndItsGhostReplaysIt()
	{
		Boot(a => a.m_univers[0].m_levels[1].m_unlocked = true);
		Assert.Equal("scene: 001_002_r | page: hud", Play(1, 2));
		Run("wait 0.5");
		Assert.True(Shown("bonus time race hud") && !Shown("bonus time gift hud"));
		Assert.Null(Main.Instance.m_ghost);

		// on the other side, the slow-down obstacle is passed by
		Run("wait 4.9");
		Run("press Down");
		Run("wait 5");
		Assert.Equal("YOU WIN", Text("message hud"));
		Assert.EndsWith("page: YouWin Menu", Run("wait 3"));
		string file = Game.Instance.get_replay_name();
		Assert.True(File.Exists(file));
		Assert.Equal(ReplayAction.end_of_replay, Replay.load(file).events.FindLast(e => true).action);

		// the next try, with another character, races the saved run in its own skin
		Acc.unlock_perso(1);
		Acc.m_selected_perso = 1;
		Assert.Equal("scene: 001_002_r | page: hud", Run("click restartWin"));
		Car ghost = Main.Instance.m_ghost;
		Assert.True(ghost.m_isGhost && ghost.m_replay_tracking.m_replay != null);
		Assert.Equal("Clown skin 0", ghost.GetComponentInChildren<SkinnedMeshRenderer>().material.mainTexture.name);
		// slowed down this time: the HUD shows the player's speed, not the ghost's
		Run("wait 6");
		Assert.Equal(((int)Player.m_speed.magnitude).ToString(), Text("speed"));
		Run("wait 5.5");
		Assert.Equal(SplineSide.Above, ghost.m_currentSplineSide);
		Assert.Equal(CarStatesNames.Finished, State(ghost));
		Assert.Equal(CarStatesNames.Finished, State(Player));
		Assert.Equal("YOU LOOSE", Text("message hud"));
		Assert.EndsWith("page: GameOver Menu", Run("wait 3"));
	}

	[Fact]
	public void Job13_HudBonusesUseTheirAccountCounters()
	{
		Boot(a => a.m_univers[1].m_unlocked = true);
		Play(2, 1);
		Run("wait 0.5");
		Run("click invincible");
		Run("click boost coins hud");
		Run("click bonus time gift hud");
		Assert.True(Player.m_invincibleMode);
		Assert.Equal(3, Player.m_coinRatio);
		Assert.InRange(TimeLeft, 39.8f, 40f);
		Assert.Equal(0, Acc.get_counter("invincible") + Acc.get_counter("coin_booster") + Acc.get_counter("bonus_time"));
		Assert.False(Shown("invincible") || Shown("boost coins hud") || Shown("bonus time gift hud"));
		Assert.True(Game.Instance.m_account_dirty);

		// falling off the end: a revival puts the car back at its last good point
		Assert.True(Shown("bulle basse"));
		Run("wait 9.4");
		Assert.Equal(CarStatesNames.InAir, State(Player));
		float fallZ = Player.transform.position.z;
		float left = TimeLeft;
		Run("click bulle basse");
		Assert.Equal(2, Acc.get_counter("revival"));
		// the countdown goes on from the last good point
		Assert.InRange(TimeLeft, left, left + 2);
		Assert.True(Player.transform.position.z < fallZ - 10);
		Assert.Equal(1.5f * Player.m_speedMax, Player.m_speed.magnitude, 1);
		Assert.InRange(Player.m_invulnerability_counter, 4.5f, Globals.m_invulnerability_duration);
		Run("wait 0.5");
		Assert.Equal("scene: 002_001_g | page: hud", Program.Describe());
		Assert.Equal("3...", Text("message hud"));
	}

	[Fact]
	public void Hud_OffersTheShopsBonusesWhenNoneIsOwned()
	{
		Boot(a =>
		{
			foreach (string c in new string[] { "revival", "invincible", "coin_booster", "bonus_time" })
				a.set_counter(c, 0);
		});
		Play(1, 1);
		Run("wait 0.5");
		Assert.True(Shown("z invincible") && Shown("z boost coins") && Shown("z time bonus"));
		Assert.False(Shown("invincible") || Shown("boost coins hud") || Shown("bonus time gift hud"));
		Run("wait 4");
		Assert.False(Shown("bulle basse") || Shown("CadreDebutPartie"));
		Assert.False(UI.Item("z invincible").enabled || UI.Item("z boost coins").enabled || UI.Item("z time bonus").enabled);
	}

	[Fact]
	public void Job14_PauseResumesRestartsQuitsAndSwitchesTheMusic()
	{
		Boot();
		Play(1, 1);
		Run("wait 4");
		Assert.EndsWith("page: Pause Menu", Run("click pause"));
		Assert.Equal("UNIVERSE 1", Text("NomUniversPause"));
		Assert.Equal("LEVEL 1", Text("NomLevelPause"));
		Assert.Equal(TimeGame.PauseMode.pause_hud, TimeGame.m_pause_mode);
		float d = Player.m_currentDistanceOnSpline;
		Run("wait 1");
		Assert.Equal(d, Player.m_currentDistanceOnSpline);

		Run("click musiquePause");
		Assert.True(Acc.m_mute && AudioListener.volume == 0 && Shown("musiqueOffPause") && !Shown("musiquePause"));
		Run("click musiqueOffPause");
		Assert.True(!Acc.m_mute && AudioListener.volume == 1);

		// play: back to the HUD with a new 3-2-1-GO
		Assert.EndsWith("page: hud", Run("click playPause"));
		Run("wait 0.2");
		Assert.Equal("3...", Text("message hud"));
		Run("wait 4");
		Run("click pause");
		Assert.Equal("scene: 001_001_g | page: hud", Run("click restartPause"));
		Assert.Equal(0, Player.m_coins);
		Run("click pause");
		Assert.Equal("scene: Menus en | page: Home Menu", Run("click quitPause"));
		Assert.Equal(TimeGame.PauseMode.none, TimeGame.m_pause_mode);
	}

	[Fact]
	public void Job15_GameOverShowsTheBestScoreRestartsAndQuits()
	{
		Boot(a =>
		{
			a.m_univers[1].m_unlocked = true;
			a.m_univers[1].m_levels[0].m_score = 1234;
		});
		Play(2, 1);
		Assert.EndsWith("page: GameOver Menu", Run("wait 12"));
		Assert.Equal("1,234", Text("HighestScoreGameOver"));
		Assert.True(UI.Page("GameOver Menu").audio.isPlaying);
		Assert.Equal("scene: 002_001_g | page: hud", Run("click restartGameOver"));
		Assert.EndsWith("page: GameOver Menu", Run("wait 12"));
		Assert.Equal("scene: Menus en | page: Home Menu", Run("click quitGameOver"));
	}

	[Fact]
	public void Job16_YouWinCountsStarsScoreAndCoinsSavesAndGoesNext()
	{
		Boot(a =>
		{
			a.m_univers[1].m_unlocked = true;
			a.m_univers[1].m_levels[0].m_score = 1000;
			a.m_univers[1].m_levels[0].m_stars = 1;
		});
		Play(2, 1);
		Run("wait 0.5");
		Run("click boost coins hud");
		Run("wait 5.9");
		Run("press Down");
		Assert.EndsWith("page: YouWin Menu", Run("wait 4"));
		// 33 s left: 3 stars; score = time left x 100, better than 1000, saved with its stars
		Assert.Equal("1,000", Text("HighestScoreWin"));
		Level level = Acc.m_univers[1].m_levels[0];
		Assert.Equal(3, level.m_stars);
		Assert.Equal(string.Format("{0:#,#}", level.m_score), Text("YourScoreWin"));
		Assert.InRange(level.m_score, 3000u, 3400u);
		// 3 coins x 3 (booster) x 15 (three stars) + 3
		Assert.Equal(138u, Acc.m_coins);
		Assert.True(Acc.m_univers[1].m_levels[1].m_unlocked);
		Assert.Equal(138u, AccountManager.Load(1).m_coins);
		Assert.False(Game.Instance.m_account_dirty);

		Run("wait 4.5");
		Assert.True(Shown("Etoile3") && Shown("BonusX3Win"));
		Run("wait 9");
		Assert.True(Shown("BonusStarsWin") || Text("scoreWin") == "138");
		Run("wait 5");
		Assert.Equal("138", Text("scoreWin"));
		Assert.Equal("scene: 002_002_r | page: hud", Run("click NextWin"));
		Assert.Equal(1, Game.Instance.m_id_level);
	}

	[Fact]
	public void YouWin_AScoreNotBetterKeepsTheRecordButPaysTheCoins()
	{
		Boot(a =>
		{
			a.m_univers[1].m_unlocked = true;
			a.m_univers[1].m_levels[0].m_score = 9000;
			a.m_univers[1].m_levels[0].m_stars = 1;
		});
		Play(2, 1);
		Run("wait 6.4");
		Run("press Down");
		Assert.EndsWith("page: YouWin Menu", Run("wait 4"));
		Assert.Equal(9000u, Acc.m_univers[1].m_levels[0].m_score);
		Assert.Equal(1, Acc.m_univers[1].m_levels[0].m_stars);
		Assert.Equal(3u * 15 + 3, Acc.m_coins);
	}
}
