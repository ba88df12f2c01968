// Job 21: account rules (markers, counters, characters) and Game.check_unlocks / advance_one_level.
using System;
using System.IO;
using Stockage;
using Storage;
using UnityEngine;
using Xunit;

public class AccountTests
{
	// a Game on a scene object, with the world of Resources/world.xml and a new account
	static Game NewGame()
	{
		TestEnv.Fresh();
		EngineHost.Reset();
		Game game = new GameObject("Game").AddComponent<Game>();
		game.m_world = XmlStorage.Deserialize<WorldDefinition>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "world.xml")));
		game.m_account = AccountManager.Create();
		return game;
	}

	[Fact]
	public void Winning_levels_unlocks_the_next_ones_and_advances()
	{
		Game game = NewGame();
		Account a = game.m_account;
		game.m_id_univers = 0;
		game.m_id_level = 0;
		a.m_univers[0].m_levels[0].m_stars = 2;
		game.check_unlocks();
		Assert.True(a.m_univers[0].m_levels[1].m_unlocked);
		Assert.False(a.m_univers[1].m_unlocked);          // 2 stars of 6: under half
		Assert.True(game.m_account_dirty);

		Assert.True(game.advance_one_level());
		Assert.Equal(1, game.m_id_level);
		a.m_univers[0].m_levels[1].m_stars = 1;
		game.check_unlocks();
		Assert.True(a.m_univers[1].m_unlocked);           // 3 stars of 6: half
		Assert.True(game.advance_one_level());
		Assert.Equal(new[] { 1, 0 }, new[] { game.m_id_univers, game.m_id_level });

		// universe 2 (free access) stays locked by progress; nothing follows universe 1's last level
		game.m_id_level = 1;
		a.m_univers[1].m_levels[1].m_unlocked = true;
		a.m_univers[1].m_levels[0].m_stars = 3;
		a.m_univers[1].m_levels[1].m_stars = 3;
		game.check_unlocks();
		Assert.False(a.m_univers[2].m_unlocked);
		Assert.False(game.advance_one_level());
		game.m_id_univers = -1;
		Assert.False(game.advance_one_level());
	}

	[Fact]
	public void Check_unlocks_opens_the_first_level_of_an_open_next_universe()
	{
		Game game = NewGame();
		Account a = game.m_account;
		a.m_univers[0].m_levels[1].m_unlocked = true;
		a.m_univers[1].m_unlocked = true;
		a.m_univers[1].m_levels[0].m_unlocked = false;
		game.m_id_univers = 0;
		game.m_id_level = 1;
		game.check_unlocks();
		Assert.True(a.m_univers[1].m_levels[0].m_unlocked);
	}

	[Fact]
	public void Markers_counters_and_characters()
	{
		Account a = AccountManager.Create();
		Assert.Equal(3, a.get_counter("revival"));
		Assert.Equal(1, a.get_counter("bonus_time"));
		Assert.Equal(0, a.get_counter("none"));
		a.set_counter("revival", -2);
		Assert.Equal(0, a.get_counter("revival"));
		Assert.Equal(4, a.m_attribs.Length);
		Assert.False(a.test_marker("revival"));   // a counter is no marker

		a.set_marker("idUtilities12");
		a.set_marker("idUtilities12");
		Assert.True(a.test_marker("idUtilities12"));
		Assert.Equal(6, a.m_attribs.Length);
		a.set_marker("broken=x");
		Assert.Throws<FormatException>(() => a.get_counter("broken"));

		a.unlock_perso(3);
		a.unlock_perso(3);
		a.unlock_perso(0);
		Assert.Equal(new[] { 0, 3 }, a.m_perso_unlocking_order);
	}

	[Fact]
	public void Account_file_is_keyed_by_its_path()
	{
		string dir = TestEnv.Fresh();
		Account a = AccountManager.Create();
		a.m_user_id = 42;
		a.m_coins = 250;
		Assert.True(AccountManager.Save(a));
		Assert.Equal(250u, AccountManager.Load(42).m_coins);

		// moved to another id it cannot be read: a new account is made and saved there
		File.Copy(Path.Combine(dir, "42.db"), Path.Combine(dir, "43.db"));
		Account b = AccountManager.Load(43);
		Assert.Equal(43, b.m_user_id);
		Assert.Equal(0u, b.m_coins);
		Assert.Equal(0u, AccountManager.Load(43).m_coins);
		// the unreadable file is kept aside
		Assert.Equal(File.ReadAllBytes(Path.Combine(dir, "42.db")), File.ReadAllBytes(Path.Combine(dir, "43.db.bak")));
	}
}
