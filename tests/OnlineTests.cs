using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Stockage;
using UnityEngine;
using Xunit;
using static TestEnv;

// Jobs 1 (log-in, catalogue download), 16 (score and replay upload) and 18 (races online), played from
// the player against the web services stand-in, started here on a free port.
public class OnlineTests
{
	static int FreePort()
	{
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	static WebServices.Server Serve(string catalogXml = null)
	{
		WebServices.Server server = new WebServices.Server(FreePort(), null, catalogXml);
		server.Start();
		return server;
	}

	// a fresh data folder for that user (its id in userid.db, an account set up by the game's own
	// account manager), the game pointed at the server (none: no network), then the boot
	static string Boot(WebServices.Server server, int user, Action<Account> setup = null)
	{
		return Log(() => TestEnv.Boot(setup, user, server == null ? null : "http://127.0.0.1:" + server.Port));
	}

	static string Text(string name)
	{
		return UI.Item<UIText>(name).m_text;
	}

	static bool Shown(string name)
	{
		return Program.Visible(name) != null;
	}

	// as user 1, the race 001_002_r won; fast: changing side passes the slow-down obstacle by
	static string WinRace(WebServices.Server server, bool fast)
	{
		Boot(server, 1, a => a.m_univers[0].m_levels[1].m_unlocked = true);
		Run("click play");
		Run("click click mode 1");
		Run("click click planet 1");
		Assert.Equal("scene: 001_002_r | page: hud", Run("click level2"));
		return Log(delegate { RaceTo(fast); });
	}

	static void RaceTo(bool fast)
	{
		if (fast)
		{
			Run("wait 5.4");
			Run("press Down");
		}
		Run("wait 12");
		Assert.Equal("YOU WIN", Text("message hud"));
		Assert.EndsWith("page: YouWin Menu", Run("wait 4"));
	}

	// the replay the server keeps for that level and user, fetched by the game's own call
	static byte[] Download(string level, int user)
	{
		LoadedData data = new LoadedData();
		ServerSimulation sim = ServerSimulation.Instance;
		sim.StartCoroutine(sim.load_replay(level, user, data));
		Program.Run("wait 0.5");
		return data.bytes;
	}

	[Fact]
	public void Job1_BootLogsInAndTakesTheServersCatalogue()
	{
		// the server's catalogue differs from the shipped one by the first price
		string xml = Path.Combine(TestEnv.Fresh(), "catalog.xml");
		string shipped = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "catalog.xml"));
		File.WriteAllText(xml, new System.Text.RegularExpressions.Regex("<price>500</price>").Replace(shipped, "<price>777</price>", 1));
		WebServices.Server server = Serve(xml);
		try
		{
			string log = Boot(server, 1);
			Assert.Contains(">>> loggued in !1", log);
			Assert.Contains("catalogue downloaded", log);
			Assert.Equal("scene: Menus en | page: Home Menu", Program.Describe());
			Assert.Equal(777, Game.Instance.m_catalogue.goods[0].price);
			Assert.Equal(777, Catalogue.Catalogue.load().goods[0].price);
		}
		finally { server.Stop(); }
	}

	[Fact]
	public void Online_AnInvalidUserIsRefusedAndSoIsItsScore()
	{
		WebServices.Server server = Serve();
		try
		{
			Assert.Contains("Login : server refuses connection :invalid user", Boot(server, -4));
			// with no session the score is refused, and nothing is kept
			Assert.Contains("server refuses connection :unknown session", Log(delegate
			{
				ServerSimulation.Instance.scoring(0, 1, 900, new byte[] { 1, 2, 3 });
				Program.Run("wait 0.5");
			}));
			Assert.Contains("replay download failed : 404", Log(() => Assert.Null(Download("001_002", -4))));
			// its challenges are refused too: no one is proposed
			Run("click play");
			Run("click click mode 2");
			Run("wait 1");
			Assert.Equal("NO ONE", Text("GlobalRankingNom"));
		}
		finally { server.Stop(); }
	}

	[Fact]
	public void Job16_YouWinSendsTheScoreWithItsReplay()
	{
		WebServices.Server server = Serve();
		try
		{
			string log = WinRace(server, true);
			uint score = Game.Instance.m_account.m_univers[0].m_levels[1].m_score;
			Assert.Contains("level=001_002 score=" + score, log);
			Assert.Contains("Saved, rank is 1", log);
			// the server keeps the run: the same bytes as the saved ghost
			Assert.Equal(File.ReadAllBytes(Game.Instance.get_replay_name()), Download("001_002", 1));
		}
		finally { server.Stop(); }
	}

	[Fact]
	public void Job18_ARaceOnlineTakesAnotherUsersRunAsItsGhost()
	{
		WebServices.Server server = Serve();
		try
		{
			WinRace(server, false);
			uint slow = Game.Instance.m_account.m_univers[0].m_levels[1].m_score;

			// user 2 opens the races: user 1's run is the stranger's, user 2 has none of its own
			Boot(server, 2);
			Run("click play");
			Assert.EndsWith("page: Race Menu", Run("click click mode 2"));
			Run("wait 1");
			Assert.Equal("LEVEL 2", Text("TitreLevelRace"));
			Assert.Equal("STRANGER", Text("GlobalRankingNom"));
			Assert.Equal(string.Format("00:{0:00}.{1:00}", slow / 100, slow % 100), Text("GlobalRankingScore"));
			Assert.Equal("00:00.00", Text("FriendRankingScore"));
			Assert.False(Shown("FriendAreaGhost"));

			// its ghost is downloaded and the level started against it
			Assert.Equal("scene: 001_002_r | page: hud", Run("click GlobalAreaGhost"));
			Assert.Equal(1, Game.Instance.m_other_userid);
			Car ghost = Main.Instance.m_ghost;
			Assert.True(ghost.m_isGhost);
			Assert.Same(Game.Instance.m_other_replay, ghost.m_replay_tracking.m_replay);

			// the faster run wins and is kept above user 1's
			string log = Log(() => RaceTo(true));
			Assert.Contains("Saved, rank is 1", log);
			Assert.False(Shown("NextWin") || Shown("restartWin"));
			Assert.NotNull(Download("001_002", 2));
		}
		finally { server.Stop(); }
	}

	[Fact]
	public void Races_OfferOnlyRaceLevels_AMissingReplayKeepsThePage_NoServerProposesNoOne()
	{
		WebServices.Server server = Serve();
		try
		{
			// user 1's scores without replays: an artefact level and a race
			Boot(server, 1);
			Log(delegate
			{
				ServerSimulation.Instance.scoring(0, 0, 2500, null);
				ServerSimulation.Instance.scoring(0, 1, 500, null);
				Program.Run("wait 0.5");
			});

			Boot(server, 2);
			Assert.Contains("Saved, rank is 2", Log(delegate
			{
				ServerSimulation.Instance.scoring(0, 1, 400, null);
				Program.Run("wait 0.5");
			}));
			Run("click play");
			Run("click click mode 2");
			Run("wait 1");
			Assert.Equal("LEVEL 2", Text("TitreLevelRace"));
			Assert.Equal("00:05.00", Text("GlobalRankingScore"));
			string log = Log(() => Run("click GlobalAreaGhost"));
			Assert.Contains("replay has not been downloaded", log);
			Assert.EndsWith("page: Race Menu", Program.Describe());
		}
		finally { server.Stop(); }

		// no server: no one is proposed, and the random button works again
		Boot(null, 1);
		Run("click play");
		Run("click click mode 2");
		Assert.Equal("NO FRIEND", Text("FriendRankingNom"));
		Assert.Equal("NO ONE", Text("GlobalRankingNom"));
		Assert.False(Shown("FriendAreaGhost") || Shown("GlobalAreaGhost"));
		Run("click button random");
		Assert.True(Shown("button random"));
		Assert.Equal("NO ONE", Text("GlobalRankingNom"));
	}
}
