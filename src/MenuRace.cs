/*
 * Drives the ghost-race page, which fetches a random race proposal (a universe, a level and two
 * opponents: a friend and another player) and lets the player race against one opponent's replay.
 * first_random_download or the random button blanks the page, disables its buttons and runs
 * random_from_web. The ev_random_proposal handler stores the proposal in m_random, and fill_page
 * then shows it. Tapping an opponent area starts GoChallenge, which downloads that opponent's
 * replay into Game.Instance and loads the level. m_random is the state shared by the handler,
 * fill_page, Update and the challenge branches.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

[System.Serializable]
public class RandomRace
{
	// level courant du joueur
	public int univers;
	public int level;
	
	// joueur de niveau immédiatement supérieur
	public int global_user_id;
	public int global_score;
	public string global_user = "no other player";

	// un contact
	public int friend_user_id;
	public int friend_score;
	public string friend_user = "no friend";
}
	

public class MenuRace : MonoBehaviour {

	/// <summary>
	/// Indexed by universe id in fill_page, so it needs one texture per universe id that a proposal
	/// can carry.
	/// </summary>
	public Texture[]	m_planeteTextures;
	
	/// <summary>
	/// Null while a proposal is being fetched, in which case fill_page shows placeholders.
	/// </summary>
	RandomRace			 m_random;
	
	PPYUser[]			 m_friends;
	
	/// <summary>
	/// Turns hundredths of a second into mm:ss.cc. For example, 12345 gives 45 hundredths and 123
	/// seconds, which is 2 minutes 3 seconds, so "02:03.45".
	/// </summary>
	static string totime(int time)
	{
		int centieme = time%100;
		int seconde = time / 100;
		int minutes = seconde / 60;
		seconde = seconde%60;
		return string.Format("{0:00}:{1:00}.{2:00}", minutes, seconde, centieme);
	}
	
	/// <summary>
	/// Shows either placeholders when there is no proposal, or the proposal's names, times,
	/// universe title, 1-based level and planet image. An opponent area is only enabled when that
	/// opponent's score is above zero. The random button is re-enabled in both branches, so
	/// random_download and first_random_download disable it again right after calling this.
	/// </summary>
	void fill_page()
    {
		if(m_random == null)
		{
			UI.Item<UIText>("TexteExplication4 friend").m_text = "-";
			UI.Item<UIText>("FriendRankingNom").m_text = "-";
			UI.Item<UIText>("FriendRankingScore").m_text = "-";
		
			UI.Item<UIText>("TexteExplication2 player").m_text = "-";
			UI.Item<UIText>("GlobalRankingNom").m_text = "-";
			UI.Item<UIText>("GlobalRankingScore").m_text = "-";

			UI.Item<UIText>("TitreUniversRace").m_text = "-";
			UI.Item<UIText>("TitreLevelRace").m_text = "-";
			UI.Item<UIImage>("PlaneteGhost").Image = null;
			
			UI.Item("FriendAreaGhost").enabled=false;
			UI.Item("GlobalAreaGhost").enabled=false;
		}
		else
		{
			UI.Item<UIText>("TexteExplication4 friend").m_text = m_random.friend_user;
			UI.Item<UIText>("FriendRankingNom").m_text = m_random.friend_user.ToUpper();
			UI.Item<UIText>("FriendRankingScore").m_text = totime(m_random.friend_score);
		
			UI.Item<UIText>("TexteExplication2 player").m_text = m_random.global_user;
			UI.Item<UIText>("GlobalRankingNom").m_text = m_random.global_user.ToUpper();
			UI.Item<UIText>("GlobalRankingScore").m_text = totime(m_random.global_score);

			UI.Item<UIText>("TitreUniversRace").m_text = Game.Instance.get_univers_name(m_random.univers).ToUpper();
			UI.Item<UIText>("TitreLevelRace").m_text = string.Format("LEVEL {0}", 1+m_random.level);
			UI.Item<UIImage>("PlaneteGhost").Image = m_planeteTextures[m_random.univers];
			
			UI.Item("FriendAreaGhost").enabled = m_random.friend_score > 0;
			UI.Item("GlobalAreaGhost").enabled = m_random.global_score > 0;
		}
		UI.Item("button random").enabled=true;
		UI.Item("TexteRandom").enabled=true;
    }
	
	IEnumerator random_simulation()
	{
		yield return new WaitForSeconds(2.0f);
		
		m_random = new RandomRace();
		SendMessage("fill_page");
	}
	
	
	
	IEnumerator random_from_web()
	{
		ServerSimulation ssi = ServerSimulation.Instance;
		// Waits for the whole server request before refreshing, so fill_page shows whatever the
		// proposal handler stored in m_random meanwhile. If nothing was stored, m_random is still
		// null and the placeholders stay.
		yield return StartCoroutine(ssi.random(m_friends));
		SendMessage("fill_page");
	}
	
	/// <summary>
	/// Clears the current proposal and disables both ghost areas and the random button until
	/// random_from_web refreshes the page.
	/// </summary>
	void random_download()
	{
		// désactiver les trucs
		m_random = null;
		fill_page();
		
		UI.Item("FriendAreaGhost").enabled=false;
		UI.Item("GlobalAreaGhost").enabled=false;
		UI.Item("button random").enabled=false;
		UI.Item("TexteRandom").enabled=false;
		
		// lancer le dl
		StartCoroutine(random_from_web());
	}
	
	/// <summary>
	/// Same as random_download, but first loads the friend list sent with the request. In the
	/// editor the list is not fetched, and m_friends keeps whatever value it already had.
	/// </summary>
	void first_random_download()
	{
		// désactiver les trucs
		m_random = null;
		fill_page();
		
		UI.Item("FriendAreaGhost").enabled=false;
		UI.Item("GlobalAreaGhost").enabled=false;
		UI.Item("button random").enabled=false;
		UI.Item("TexteRandom").enabled=false;
		
		if(Application.isEditor)
		{
			// pas d'amis !
			StartCoroutine(random_from_web());
			return;
		}
		
		// obtenir la liste d'amis
		m_friends = PPY.GetFriends();
		
		// lancer le dl
		StartCoroutine(random_from_web());
	}
	
	/// <summary>
	/// Converts the received user list into m_friends and starts a new download with it.
	/// </summary>
	void on_recommanded_friends(string message)
	{
		// obtenir la liste d'amis
		m_friends = PPY.ConvertUsers(message);
		
		// lancer le dl
		StartCoroutine(random_from_web());
	}
	
	
	/// <summary>
	/// The handler is added on every enable and removed on disable, so it is registered once.
	/// </summary>
	void on_enable()
	{
		if(Game.InstanceIfExists == null) return;
		
		ServerSimulation.Instance.ev_random_proposal += HandleServerSimulationInstanceev_random_proposal;
		
		first_random_download();
	}
	
	void on_disable()
	{
		ServerSimulation.Instance.ev_random_proposal -= HandleServerSimulationInstanceev_random_proposal;
	}
	
	void OnDestroy()
	{
		ServerSimulation.Instance.ev_random_proposal -= HandleServerSimulationInstanceev_random_proposal;
	}

	/// <summary>
	/// Only stores the proposal, and the page is redrawn by fill_page at the end of
	/// random_from_web. The stranger fills the global fields.
	/// </summary>
	void HandleServerSimulationInstanceev_random_proposal (int universe, int level, string friend_name, int friendid, int friend_score, string stranger_name, int strangerid, int stranger_score)
    {
		m_random = new RandomRace();
		m_random.univers = universe;
		m_random.level = level;
		
		m_random.global_user_id = strangerid;
		m_random.global_score = stranger_score;
		m_random.global_user = stranger_name;
		
		m_random.friend_user_id = friendid;
		m_random.friend_score = friend_score;
		m_random.friend_user = friend_name;
    }
	
	void Update () {
		
		// Handles the items released this frame. Branches that navigate, download or start a
		// challenge return at once, so any later releases in the list are ignored.
		UIRootItem rootItem = gameObject.GetComponent<UIRootItem>();
		foreach(UIBaseItem item in rootItem.m_released)
		{
			switch(item.name)
			{
			case "Croix cadreGhost":
				UI.Item("TutoGhost Cadre").enabled = false;
				break;
			case "back from ghost mode":
				UI.GoBack(this);
                return;
			case "button random":
				random_download();
                return;
			case "FriendAreaGhost":
				Game.Instance.m_other_is_friend = true;
				Game.Instance.m_other_nickname = m_random.friend_user;
				StartCoroutine(GoChallenge(m_random.univers, m_random.level, m_random.friend_user_id));
				return;
			case "GlobalAreaGhost":
				Game.Instance.m_other_is_friend = false;
				StartCoroutine(GoChallenge(m_random.univers, m_random.level, m_random.global_user_id));
				return;
			}
		}
		
	}

	/// <summary>
	/// Sets the chosen universe and level, downloads the opponent's replay and, if the replay
	/// parses, loads the level by its name in the world data. The replay name uses 1-based,
	/// three-digit ids, so universe 0 and level 4 give "001_005". On a missing or unreadable replay
	/// it only logs an error and no level is loaded.
	/// </summary>
	IEnumerator GoChallenge(int univers, int level, int other_id)
	{
		Game.Instance.m_id_univers = univers;
		Game.Instance.m_id_level = level;
			
		LoadedData data = new LoadedData();
		string replayname = string.Format("{0:000}_{1:000}", univers+1, level+1);

		yield return StartCoroutine(ServerSimulation.Instance.load_replay(replayname, other_id, data));

		if(data.bytes != null)
		{
			Game.Instance.m_other_userid = other_id;
			Game.Instance.m_other_replay = Replay.load_from_bytes(Game.Instance.get_user_replay_name(other_id), data.bytes);
			if(Game.Instance.m_other_replay != null)
			{
				string level_name = Game.Instance.m_world.universes[Game.Instance.m_id_univers].levels[Game.Instance.m_id_level].name;
				Game.Instance.load_level(level_name);
			}
			else
			{
				Debug.LogError("replay has been corrupted");
			}
		}
		else
		{
			Debug.LogError("replay has not been downloaded");
		}
	}
	
}
