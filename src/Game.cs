/*
 * Persistent singleton that carries one session across scenes. It works out the user id, loads the
 * account and catalogue, switches the music, tracks the current universe and level, and unlocks
 * levels and achievements. On the first scene, Start runs PPY init and then chain_get_userid after
 * 5 seconds, which runs load_data 5 seconds later. Progress methods read m_world definitions and
 * the matching m_account arrays by the same universe and level indices, and they set
 * m_account_dirty on each change. OnApplicationQuit waits for load_data to finish and saves the
 * account only when it is dirty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.IO;
using Stockage;
using Catalogue;
using UnityEngine;
using System.Security.Cryptography;

/// <summary>
/// Classe macroscopique du jeu.
/// </summary>
public class Game : Singleton<Game>
{
	public enum Mode
	{
		none,
		univers,
		races,
	}

	/// <summary>
	/// The current universe and level indices hold -1 while nothing is selected. advance_one_level
	/// moves them, check_unlocks reads them, and replay file names add 1 to each.
	/// </summary>
	public Mode m_id_mode = Mode.none;
	public int m_id_univers = -1;
	public int m_id_level = -1;
	/// <summary>
	/// Starts at 1, and small_footprint adds 3 to it.
	/// </summary>
	internal int m_bonuspoints = 1;

	// ------------------------------------------------------
	public static string[] m_persoNames = new string[] { "Clown", "Miner", "Elephant", "Pinata", "Cat", "Puppy", "Snail", "Chick", "Frog", "Monkey", "Octopus", "OldPinata" };

	/// <summary>
	/// This built-in catalogue is saved as the default file on the first scene when no file exists.
	/// load_data then drops it and reloads from disk or from the network.
	/// </summary>
	public Catalogue.Catalogue m_catalogue = new Catalogue.Catalogue();
	// ------------------------
	public AudioSource m_inGameZik;
	public AudioSource m_menuZik;
	// -------------------------

	internal bool m_account_dirty = false;
	/// <summary>
	/// Null until load_data runs. The progress, achievement and replay methods index it directly,
	/// so they need load_data to have run first.
	/// </summary>
	internal Stockage.Account m_account;
	public Stockage.WorldDefinition m_world;
	internal Replay m_other_replay;
	internal int m_other_userid;
	internal bool m_other_is_friend;
	internal string m_other_nickname = string.Empty;

	/// <summary>
	/// These flags record which track is playing, so zik stops or starts a source only when the
	/// state changes.
	/// </summary>
	protected bool f_zikgame = false;
	protected bool f_zikmenu = false;

	/// <summary>
	/// Real time of the last social dialog; recommend waits 10 minutes after it.
	/// </summary>
	internal float papaya_last_dialog_time;
	private bool f_recommand_done;
	/// <summary>
	/// Set last in load_data; OnApplicationQuit polls it before saving.
	/// </summary>
	private volatile bool f_loaded;
	/// <summary>
	/// Defaults to 1. Awake and chain_get_userid overwrite it before load_data logs in with it.
	/// </summary>
	private int m_userid = 1;

	/// -------------------
	/// zik(bool bingame)
	///		Switch between the menu music and the in-game music
	/// -------------------
	public void zik(bool bingame)
	{
		// When either source is unassigned, nothing happens and the flags stay as they were.
		if (m_menuZik == null || m_inGameZik == null)
			return;

		// Calling zik(true) twice plays the in-game source only once, because the second call sees
		// f_zikgame already set and skips Play.
		if (bingame)
		{
			if (f_zikmenu)
				m_menuZik.Stop();
			if (!f_zikgame)
				m_inGameZik.Play();
		}
		else
		{
			if (f_zikgame)
				m_inGameZik.Stop();
			if (!f_zikmenu)
				m_menuZik.Play();
		}

		// Both flags are set on either branch, so exactly one track is marked as playing.
		f_zikgame = bingame;
		f_zikmenu = !bingame;
	}

	public string get_level_name(int id_univers, int id_level)
	{
		string ret = m_world.universes[id_univers].levels[id_level].name;
		// An unnamed level gets a 1-based label: id_level 2 gives "Level 3".
		if (string.IsNullOrEmpty(ret))
			ret = string.Format("Level {0}", id_level + 1);
		return ret;
	}

	public string get_univers_name(int id_univers)
	{
		return m_world.universes[id_univers].name;
	}

	public string get_user_replay_name(int uid)
	{
		// Uses the current universe and level rather than arguments, as 1-based, zero-padded
		// numbers: uid 42 in universe 0, level 4 gives "/42_001_005.replay" under the temporary
		// cache path.
		return Application.temporaryCachePath + string.Format("/{2}_{0:000}_{1:000}.replay", 1 + Game.Instance.m_id_univers, 1 + Game.Instance.m_id_level, uid);
	}

	public string get_replay_name()
	{
		return get_user_replay_name(Game.Instance.m_account.m_user_id);
	}

	// Check if you have unlocked some achievements
	public void check_achievements()
	{
		int starsum = 0;
		// The loop stops before the last universe, so that universe's levels count toward nothing
		// here. Each 3-star level calls achievement(1) again, which returns early once the
		// achievement is synchronized.
		for (int u = 0; u < Game.Instance.m_world.universes.Length - 1; u++)
		{
			UniversDefinition univDef = Game.Instance.m_world.universes[u];
			Universe univ = Game.Instance.m_account.m_univers[u];

			for (int l = 0; l < univDef.levels.Length; l++)
			{
				Level level = univ.m_levels[l];

				// All level 3 stars
				if (level.m_stars == 3)
				{
					achievement(1);
					// starsum counts 3-star levels, so achievement 2 needs ten of them across the
					// counted universes.
					starsum++;
				}
			}
		}

		// 10 levels
		if (starsum >= 10)
		{
			achievement(2);
		}

		// All levels unlocked (each universe)
		bool universes_unlocked = true;
		// All 3 stars
		bool world_finished = true;

		for (int u = 0; u < Game.Instance.m_world.universes.Length - 1; u++)
		{
			UniversDefinition univDef = Game.Instance.m_world.universes[u];
			Universe univ = Game.Instance.m_account.m_univers[u];

			// A universe counts as complete only if it is unlocked and every level in it is
			// unlocked with at least one star and a positive score.
			bool all_unlocked = univ.m_unlocked;

			bool all_3_stars = true;

			for (int l = 0; l < univDef.levels.Length; l++)
			{
				Level level = univ.m_levels[l];

				// Unlocked and finished
				if (level.m_stars == 0 || level.m_score <= 0 || !level.m_unlocked)
				{
					all_unlocked = false;
				}

				if (level.m_stars < 3)
				{
					all_3_stars = false;
				}
			}

			// All level unlocked
			if (all_unlocked)
			{
				achievement(3);
			}
			else
			{
				// One incomplete universe clears universes_unlocked, so achievement 4 needs every
				// counted universe complete. Likewise, achievement 6 needs every counted level at
				// 3 stars.
				universes_unlocked = false;
			}

			//All level 3 stars
			if (all_3_stars)
			{
				achievement(5);
			}
			else
			{
				world_finished = false;
			}
		}

		if (universes_unlocked)
		{
			achievement(4);
		}

		if (world_finished)
		{
			achievement(6);
		}

        // Character unlocked
		if(m_account.m_perso_unlocking_order != null)
        {
            // The thresholds are cumulative: 6 unlocked characters trigger achievements 9, 10 and
            // 11.
            int persos_unlocked = m_account.m_perso_unlocking_order.Length;

            if(persos_unlocked >= 2)
	            achievement(9);
	        if(persos_unlocked >= 3)
	            achievement(10);
	        if(persos_unlocked >= 6)
	            achievement(11);
	        if(persos_unlocked >= 10)
	            achievement(12);	        
        }

		// 1000/5000/10000/100000 coins caught
		if(m_account.stat_coins_caught_in_game >= 1000)
            achievement(14);
        // The coin thresholds map to ids 14, 7, 15 and 16 in rising order, so 12000 coins trigger
        // 14, 7 and 15.
        if(m_account.stat_coins_caught_in_game >= 5000)
            achievement(7);
        if(m_account.stat_coins_caught_in_game >= 10000)
            achievement(15);
        if(m_account.stat_coins_caught_in_game >= 100000)
            achievement(16);

        // 1/10/30/50 ghost defeated
        if(m_account.stat_defeated_ghosts >= 1)
            achievement(17);
        if(m_account.stat_defeated_ghosts >= 10)
            achievement(18);
        if(m_account.stat_defeated_ghosts >= 30)
            achievement(19);
        if(m_account.stat_defeated_ghosts >= 50)
            achievement(20);


		// Starts true and is ANDed with each marker test, so a catalogue holding only consumables
		// also grants achievement 13.
		bool all_marker_obtained = true;

		foreach(Good g in Game.Instance.m_catalogue.goods)
		{
			if (g.consommable) continue;

			// Non-consumable goods are matched by markerName, or by productcode when markerName is
			// empty.
			string marker = string.IsNullOrEmpty(g.markerName) ? g.productcode : g.markerName;
			
			bool has_this_marker = Game.Instance.m_account.test_marker(marker);

			all_marker_obtained = all_marker_obtained && has_this_marker;
		}

		if(all_marker_obtained)
		{
			achievement(13);
		}


	}

	/// <summary>
	/// Marks the achievement done and the account dirty, then asks PPY to unlock it. cb_achievement
	/// later raises the state to done_and_synchronized, after which calls return at once. An
	/// achievement that is done but not yet synchronized is sent again on each call.
	/// </summary>
	public void achievement(int id)
	{
		//If already sync don't do
		if (m_account.m_achievement[id] == AchievementState.done_and_synchronized)
		{
			return;
		}

		//id is in 0 indice
		m_account.m_achievement[id] = AchievementState.done;

		m_account_dirty = true;

		//In PPY ID aren't like this 0 indice
		//In PPY ID are declared with a first offset of 2006
		//That's why we had it in order to unlock good achievement
		PPY.UnlockAchievement(2006 + id, base.name, "cb_achievement");
	}

	/// <summary>
	/// Handles the PPY reply in the form "id;value". For example, id 2009 maps back to local id 3
	/// by removing the same 2006 offset. The newsfeed title comes from achievements[id - 1], so
	/// local ids are 1-based against that array.
	/// </summary>
	private void cb_achievement(string message)
	{
		string[] parsing = message.Split(new Char[] { ';' });
		int ppyId = int.Parse(parsing[0]);
		string unlockValue = parsing[1];
		print( "onUnlock:" + ppyId + ";newUnlock=" + unlockValue );

		int id = ppyId - 2006;

		m_account.m_achievement[id] = AchievementState.done_and_synchronized;
		m_account_dirty = true;

		//Send a message on the FB wall
		PPY.ShowPostNewsfeedDialog("I achieved this : "+AchievementData.Instance.achievements[id-1].title,"");
		// Recording the dialog time keeps recommend quiet for the next 10 minutes.
		papaya_last_dialog_time = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// Gets the next level.
	/// </summary>
	/// <returns><c>true</c> if successfully increment.</returns>
	public bool advance_one_level()
	{
		// Returns false without moving when no valid universe is selected.
		if ((m_id_univers < 0) || (m_id_univers >= m_world.universes.Length))
			return false;

		UniversDefinition currentUDEF = m_world.universes[m_id_univers];
		Universe currentU = m_account.m_univers[m_id_univers];

		// Scans forward from the level after the current one and stops on the first unlocked
		// level, passing over locked ones. From level 2, with level 3 locked and level 4 unlocked,
		// it moves to 4.
		for (int l = m_id_level + 1; l < currentUDEF.levels.Length; l++)
		{
			if (currentU.m_levels[l].m_unlocked)
			{
				m_id_level = l;
				return true;
			}
		}

		// When the universe has no later unlocked level, it moves to level 0 of the next universe,
		// but only if that universe and its first level are both unlocked; otherwise the selection
		// stays the same.
		if (m_id_univers + 1 < m_world.universes.Length)
		{
			currentU = m_account.m_univers[m_id_univers + 1];
			if (currentU.m_levels[0].m_unlocked && currentU.m_unlocked)
			{
				++m_id_univers;
				m_id_level = 0;
				return true;
			}
		}

		return false;
	}
	/// <summary>
	/// Expects m_id_univers and m_id_level to name the level just played, and indexes without range
	/// checks.
	/// </summary>
	public void check_unlocks()
	{		
		UniversDefinition currentUDEF = m_world.universes[m_id_univers];
		Universe currentU = m_account.m_univers[m_id_univers];

		// check if we unlocked the next universe
		if (m_id_univers + 1 < (m_world.universes.Length))
		{
			if ((!m_account.m_univers[m_id_univers + 1].m_unlocked) && (m_world.universes[m_id_univers + 1].access == AccessType.progress))
			{
				int total_stars = 0;
				// The next progress-access universe opens at half the possible stars. With 5
				// levels, max_stars is 15, and total_stars * 2 >= 15 needs 8 stars. Doubling in
				// integers avoids any rounding.
				int max_stars = 3 * currentUDEF.levels.Length;
				for (int l = 0; l < currentUDEF.levels.Length; l++)
				{
					total_stars += currentU.m_levels[l].m_stars;
				}
				if (total_stars * 2 >= max_stars)
				{
					m_account.m_univers[m_id_univers + 1].m_unlocked = true;
					m_account_dirty = true;
					PPY.ShowPostNewsfeedDialog("I have just opened Universe " + get_univers_name(m_id_univers + 1), "");
					papaya_last_dialog_time = Time.realtimeSinceStartup;
				}
			}
		}

		// check if we unlocked the next level
		for (int l = m_id_level + 1; l < currentUDEF.levels.Length; l++)
		{

			// Stops at the first later level that is already unlocked. Otherwise it opens the
			// first progress or free level after the current one and returns, so at most one level
			// opens per call, and levels with other access types are passed over.
			if (currentU.m_levels[l].m_unlocked)
				break;

			if (((currentUDEF.levels[l].access == AccessType.progress) || (currentUDEF.levels[l].access == AccessType.free)))
			{
				currentU.m_levels[l].m_unlocked = true;
				m_account_dirty = true;
				// Opening level index 5 or 10 also tries recommend.
				if ((l == 5) || (l == 10))
					recommend();
				return;
			}
		}

		// Reached only when nothing opened in the current universe. Then the first progress or
		// free level of the next universe opens, but only if that universe is unlocked and none of
		// its levels is unlocked yet.
		if (m_id_univers + 1 < m_world.universes.Length)
		{
			currentUDEF = m_world.universes[m_id_univers + 1];
			currentU = m_account.m_univers[m_id_univers + 1];
			if (!currentU.m_unlocked)
				return;

			for (int l = 0; l < currentUDEF.levels.Length; l++)
			{

				if (currentU.m_levels[l].m_unlocked)
					return;

				if (((currentUDEF.levels[l].access == AccessType.progress) || (currentUDEF.levels[l].access == AccessType.free)))
				{
					currentU.m_levels[l].m_unlocked = true;
					m_account_dirty = true;
					return;
				}
			}
		}

	}

	// ---------------------------------------------------------------
	public void recommend()
	{
		// Runs at most once per session, and not within 600 seconds (10 * 60) of the last dialog.
		// papaya_last_dialog_time starts at 0, so the first 10 minutes after launch are skipped
		// too.
		if (f_recommand_done)
			return;
		if (this.papaya_last_dialog_time + 10 * 60 > Time.realtimeSinceStartup)
			return;

		this.f_recommand_done = true;

		string[] messages = new string[]
		{
			"I like this game, try it !",
			"You will love that game, trust me !",
			"Come and race against my records...",
			"Twisting my head ! Try it.",
			"This game is MAD.  Give it a try.",
			"Ouch ! My Clown killed me ! Come and beat it !",
			"Twisted ! Puzzle race as a challenge. Will you rise to it ?"
		};
		// Random.Range with int bounds excludes the upper bound, so any of the seven messages can
		// be picked.
		string message = messages[UnityEngine.Random.Range(0, messages.Length)];

		// Errors from the PPY call are ignored, and because f_recommand_done is already set, the
		// call is not retried.
		try
		{
			PPY.ShowRecommendMyApp(message);
		}
		catch
		{
		}
	}
	// -------------------------------------------------------------------
	public static void Create()
	{
		// Instantiates the Game prefab from Resources only when no instance exists yet, so
		// repeated calls create a single object.
		if (!Game.InstanceIfExists)
		{
			GameObject go = (GameObject)GameObject.Instantiate(Resources.Load("Game"));
			go.name = "Game";
		}
	}

	protected override void Awake()
	{
		Debug.Log("game start");
		// The user id comes from PlayerPrefs (default 1) and is replaced by the integer in
		// userid.db when that file parses. A read or parse failure keeps the PlayerPrefs value.
		m_userid = PlayerPrefs.GetInt("last_user_id", 1);

		try
		{
			string cachePath = Application.persistentDataPath + "/userid.db";
			int cacheUserId = m_userid;
			if (File.Exists(cachePath))
			{
				string cacheTxt = File.ReadAllText(cachePath);
				if (int.TryParse(cacheTxt, out cacheUserId))
				{
					m_userid = cacheUserId;
				}
			}
		}
		catch
		{
		}

		base.Awake();

		// In the editor, scenes other than the splash load data at once instead of waiting for the
		// timed chain started in Start.
		if (Application.isEditor && !Application.loadedLevelName.Contains("splash"))
		{
			load_data();
		}

		Debug.Log("game loaded");

		DontDestroyOnLoad(this);
	}
	
	private void Start()
	{
		// Only the first scene runs the PPY startup chain.
		if (Application.loadedLevel == 0)
		{
			
			Debug.Log("pre papaya init ...");
			try
			{
				PPY.Init();
			}
			catch
			{
				Debug.LogError("Exception on ppy.init");
			}


			Debug.Log("post papaya init ...");

			// on ne peut pas tout faire de suite...
			// si on appelle papaya getuserid maintenant le jeu crash sur iphone
			// on attend 5 secondes pour être sûr que c'est bon
			Invoke("chain_get_userid", 5f);
		}
	}

	bool f_waiting_for_full_adv;



	/// <summary>
	/// Second step of the startup chain. When connected, it takes the PPY user id and stores it in
	/// PlayerPrefs and userid.db for the next Awake. It then sets up the ad panel and closing
	/// delegate. load_data is scheduled 5 seconds later even if any of this throws.
	/// </summary>
	private void chain_get_userid()
	{
		try
		{
			Debug.Log("papaya connected ?");
			if(PPYSession.isConnected())
			{
				Debug.Log("papaya user id");
				m_userid = PPYSession.getUID();
				PlayerPrefs.SetInt("last_user_id",m_userid);
				PlayerPrefs.Save();
				try
				{
					File.WriteAllText(Application.persistentDataPath + "/userid.db",m_userid.ToString());
				}
				catch {}
			}
			else
			{
				Debug.LogWarning("not connected");
			}
			AppFlood.init(AppFlood.CrossPromotionConfig.PANEL_LANDSCAPE);
			AppFlood.setFullAdClosedDelegate("Game","on_appflood_closed");
		}
		catch(System.Exception e)
		{
			Debug.LogError("papaya thrown an exception:" + e.Message);
		}
		
		Invoke("load_data",5);
	}
	/// <summary>
	/// Called by name when the full-screen ad closes; clears f_waiting_for_full_adv.
	/// </summary>
	void on_appflood_closed()
	{
		f_waiting_for_full_adv = false;
	}

	/// <summary>
	/// Final startup step. It logs in and loads the account for m_userid, and turns ads off when
	/// the account holds marker idUtilities12. On the first scene it writes the built-in catalogue
	/// to disk if no file exists. It then reloads through charge_catalogue and sets f_loaded.
	/// </summary>
	private void load_data()
	{
		ServerSimulation.Instance.login(m_userid);

		m_account = Stockage.AccountManager.Load(m_userid);

		if(m_account.test_marker("idUtilities12"))
			AdMobAndroidAdapter.NoAdvertissement = true;

		if (Application.loadedLevel == 0)
		{
			if (m_catalogue != null && m_catalogue.goods != null && m_catalogue.goods.Length > 0 &&
				!File.Exists(Catalogue.Catalogue.Filename))
			{
				Debug.LogWarning("saving default catalog");
				m_catalogue.save();
			}
		}

		// m_catalogue stays null until charge_catalogue loads it, which on a network happens only
		// after the download coroutine finishes.
		m_catalogue = null;
		charge_catalogue();
		f_loaded = true;
	}


	int m_launch_counter = 0;
	public void load_level(string level_name)
	{	

		// Every fifth call shows a full-screen ad before loading unless ads are off. The counter
		// still advances and resets while ads are off.
		m_launch_counter++;
		if (m_launch_counter >=5)
		{
			m_launch_counter=0;
			if(!AdMobAndroidAdapter.NoAdvertissement)
			AppFlood.showFullScreenAd();
		}

		Application.LoadLevel(level_name);
	}

	// try to be fast
	int framecnt = 10;
	float last_escape = float.NegativeInfinity;
	private void Update()
	{
		framecnt = (framecnt + 1) % 100;

		if (Input.GetKeyDown(KeyCode.Escape)) // quit by double keyboard escape
		{
			float t = Time.realtimeSinceStartup;
			// Two Escape presses less than 0.33 seconds apart quit the application; a slower press
			// only records its time.
			if (t - last_escape < 0.33f)
			{
				Debug.Log("quit");
				Application.Quit();
			}
			else
			{
				Debug.Log("escape...");
				last_escape = t;
			}
		}
	}

	private void small_footprint()
	{
		m_bonuspoints += 3;
	}

	private void charge_catalogue()
	{
		// Offline, the local file loads at once; online, the download coroutine loads the file
		// itself when done.
		if (Application.internetReachability == NetworkReachability.NotReachable) // pas de reseau => fichier local
			m_catalogue = Catalogue.Catalogue.load();
		else // reseau ou wifi => fichier distant
			StartCoroutine(catalogue_du_web());
		StartCoroutine(demo_version());

		// unlock the loader
		SplashLoader loader = (SplashLoader)FindObjectOfType(typeof(SplashLoader));
		// f_locked is cleared on the SplashLoader right away, without waiting for the download.
		if (loader)
		{
			loader.f_locked = false;
		}
	}

	private IEnumerator catalogue_du_web()
	{
		WWW www = new WWW("https://webservices.catalog-host.example/catalogue/getDb/catalog");
		yield return www;

		// ok, we've got the file
		Misc.Assert(www.isDone);
		Misc.Assert(www.progress == 1f);

		// A failed download, or one of 112 bytes or fewer, is logged and the file already on disk
		// is kept. The catalogue is then loaded from disk in every case.
		if(www.error != null)
		{
			Debug.LogWarning(www.error);
		}
		else if (www.size <= 112)
		{
			Debug.LogWarning("downloaded catalogue file is empty");
		}
		else
		{
			Debug.Log(String.Format("catalogue downloaded ({0} bytes)", www.size));
			System.IO.File.WriteAllBytes(Catalogue.Catalogue.Filename, www.bytes);
		}

		// read it
		m_catalogue = Catalogue.Catalogue.load();

		// tell the shop to build itselves from the catalogue
		GameObject shop = GameObject.Find("Shop Menu");
		// An open Shop Menu is told to rebuild from the new catalogue.
		if (shop)
		{
			shop.SendMessage("build_catalogue");
		}
	}

	#region AdFlood

	private IEnumerator demo_version()
	{
		yield return new WaitForSeconds(5.0f);
	}

	#endregion

	/// <summary>
	/// Unity runs this as a coroutine on quit. It yields each frame until load_data sets f_loaded,
	/// then saves the account only if it is dirty.
	/// </summary>
	private IEnumerator OnApplicationQuit()
	{
		print("Exiting TorsaTix");
		// wait for the account to be loaded
		while (!f_loaded)
		{
			yield return null;
		}

		print("saving account");
		if (m_account_dirty && f_loaded)
			AccountManager.Save(m_account);
	}
}
