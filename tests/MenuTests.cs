/*
 * These tests boot the game through TestEnv's Boot and then drive its menus with text commands.
 * Boot can take an action that edits the starting account, and a user id. Run and Program.Run
 * return a description such as "scene: ... | page: ...", which the tests check to learn the page
 * reached. The helpers read what is on screen and the live account from Game.Instance. Every test
 * begins with a Boot call.
 */
using System.IO;
using Stockage;
using UnityEngine;
using Xunit;
using static TestEnv;

// Jobs 1-10 and 19: the player boots the game and runs its menus and shop.
public class MenuTests
{
	/// <summary>
	/// Click adds the "click " prefix and returns Run's description of the scene and page
	/// afterwards, which tests check with EndsWith.
	/// </summary>
	static string Click(string name)
	{
		return Run("click " + name);
	}

	/// <summary>
	/// Shown is true only when Program.Visible finds the named item; a hidden or absent item gives
	/// null.
	/// </summary>
	static bool Shown(string name)
	{
		return Program.Visible(name) != null;
	}

	/// <summary>
	/// Casting null to UIText gives null, so an item that is not shown makes m_text throw
	/// NullReferenceException, and a shown item that is not a UIText throws InvalidCastException.
	/// </summary>
	static string Text(string name)
	{
		return ((UIText)Program.Visible(name)).m_text;
	}

	/// <summary>
	/// Acc reads Game.Instance on every use and is never cached, so after another Boot it gives
	/// that game's account.
	/// </summary>
	static Account Acc
	{
		get { return Game.Instance.m_account; }
	}

	[Fact]
	public void Job1_BootLoadsTheMenusWithTheAccountAndCatalogue()
	{
		// Boot returns the data folder, where the account file for user 1 and the catalogue are
		// expected to be written.
		string dir = Boot();
		Assert.Equal("scene: Menus en | page: Home Menu", Program.Describe());
		Assert.True(File.Exists(Path.Combine(dir, "1.db")));
		Assert.True(File.Exists(Path.Combine(dir, "catalog.db")));
		// The catalogue in memory and the one loaded again from disk must hold the same number of
		// goods.
		Assert.Equal(Game.Instance.m_catalogue.goods.Length, Catalogue.Catalogue.load().goods.Length);
		Assert.Equal(3, Acc.get_counter("revival"));
	}

	[Fact]
	public void Boot_TakesTheUserIdFileAndItsSavedAccount()
	{
		// The action edits the account before the game reads it, and 7 is the user id; the 1234
		// coins are shown with a thousands separator.
		Boot(a => a.m_coins = 1234, 7);
		Assert.Equal(7, Acc.m_user_id);
		Assert.Equal("1,234", Text("argent-dynamique"));
	}

	[Fact]
	public void Job2_HomeMenuMusicPopupsAndPages()
	{
		Boot();
		Assert.Equal("0", Text("argent-dynamique"));
		Assert.True(Game.Instance.m_menuZik.isPlaying);
		Click("musique");
		// Muting sets the flag, marks the account dirty so it will be saved, and swaps the button
		// for musiqueOFF.
		Assert.True(Acc.m_mute && Game.Instance.m_account_dirty && Shown("musiqueOFF") && !Shown("musique"));
		Click("musiqueOFF");
		Assert.False(Acc.m_mute);

		// Opening one popup closes the one opened before it.
		Click("achievements");
		Assert.True(Shown("Achievement Menu"));
		Click("credits");
		Assert.True(Shown("Credits Menu") && !Shown("Achievement Menu"));
		Click("perso");
		Assert.True(Shown("SelectPerso Menu") && !Shown("Credits Menu"));
		Click("Croix perso");
		Assert.False(Shown("SelectPerso Menu"));

		Assert.EndsWith("page: Game Mode Menu", Click("play"));
		Click("back from game mode");
		Assert.EndsWith("page: Shop Choice Menu", Click("shop"));

		// an account muted at the start plays again once unmuted
		Boot(a => a.m_mute = true);
		// A muted account starts at volume 0, and unmuting both unpauses the listener and sets the
		// volume to 1.
		Assert.Equal(0, AudioListener.volume);
		Click("musiqueOFF");
		Assert.True(!AudioListener.pause && AudioListener.volume == 1);
	}

	[Fact]
	public void Job3_GameModesCountStarsAndOpenUniversesOrRaces()
	{
		// Two stars in the first level of the first universe.
		Boot(a => a.m_univers[0].m_levels[0].m_stars = 2);
		Click("play");
		// the last (competition) universe is left out of the totals
		Assert.Equal("2/", Text("unlocked count world"));
		Assert.Equal("12", Text("total count world"));
		Assert.EndsWith("page: Universe Menu", Click("click mode 1"));
		Assert.Equal(Game.Mode.univers, Game.Instance.m_id_mode);
		Click("back from universe");
		Assert.EndsWith("page: Race Menu", Click("click mode 2"));
		Assert.Equal(Game.Mode.races, Game.Instance.m_id_mode);
		Assert.EndsWith("page: Game Mode Menu", Click("back from ghost mode"));
	}

	[Fact]
	public void Job4_UniversesShowStarsAndLocks()
	{
		Boot(a => a.m_univers[0].m_levels[0].m_stars = 3);
		Click("play");
		Click("click mode 1");
		Assert.Equal("3/", Text("unlocked count 1"));
		Assert.Equal("6", Text("total count 1"));
		// Universe 2 stays locked: its padlock is shown and its click target hidden, while
		// universe 1 shows no padlock.
		Assert.True(Shown("Cadenas 2") && !Shown("click planet 2") && !Shown("Cadenas 1"));
		Assert.EndsWith("page: Level Menu", Click("click planet 1"));
		// Planet names are one-based and universe ids zero-based, so planet 1 sets id 0.
		Assert.Equal(0, Game.Instance.m_id_univers);
	}

	[Fact]
	public void Job5_LevelTilesFollowTheAccountAndATileLoadsItsScene()
	{
		Boot(a =>
		{
			// Level 2 of universe 1 is unlocked with 2 of its 3 stars.
			a.m_univers[0].m_levels[1].m_unlocked = true;
			a.m_univers[0].m_levels[1].m_stars = 2;
		});
		Click("play");
		Click("click mode 1");
		Click("click planet 1");
		Assert.Equal("UNIVERSE 1", Text("titre levels"));
		Assert.Equal("2/", Text("unlocked level count"));
		MenuLevel menu = (MenuLevel)Object.FindObjectOfType(typeof(MenuLevel));
		GameObject tile = Program.Visible("level2").gameObject;
		// The tile shows a gold second star, a black third star and the wooden plank.
		Assert.Same(menu.m_goldStar, UI.SubItem<UIImage>(tile, "Etoile2").Image);
		Assert.Same(menu.m_blackStar, UI.SubItem<UIImage>(tile, "Etoile3").Image);
		Assert.Same(menu.m_raceWood, UI.SubItem<UIImage>(tile, "PlancheBois").Image);
		// Level 3 is still locked, so it has no visible tile.
		Assert.Null(Program.Visible("level3"));

		Click("level2");
		// m_id_level is zero-based, so level2 gives 1, and the loaded scene is 001_002_r.
		Assert.Equal(1, Game.Instance.m_id_level);
		Assert.Equal("001_002_r", Application.loadedLevelName);
	}

	[Fact]
	public void Job6_CharactersSelectionAndSkinsAreSavedInTheAccount()
	{
		Boot(a =>
		{
			// With unlocking order {0, 2}, the tiles perso 1 and perso 3 are shown for characters
			// 0 and 2, and perso 2 is not.
			a.m_perso_unlocking_order = new int[] { 0, 2 };
			a.m_perso_settings[2].m_unlocked[0] = true;
			a.m_perso_settings[2].m_unlocked[1] = true;
		});
		Click("perso");
		Assert.True(Shown("perso 1") && Shown("perso 3") && !Shown("perso 2"));
		Assert.False(Shown("click droite perso"));
		Click("perso 3");
		Assert.Equal(2, Acc.m_selected_perso);
		// Skin 1 is the last unlocked skin of character 2, so the right arrow hides and the left
		// one appears.
		Click("click droite perso");
		Assert.Equal(1, Acc.m_perso_settings[2].m_current_skin);
		Assert.True(Shown("click gauche perso") && !Shown("click droite perso"));
		Assert.True(Game.Instance.m_account_dirty);
	}

	[Fact]
	public void Job7_AchievementsListUnlockedLockedAndSecret()
	{
		Boot(a => a.m_achievement[1] = AchievementState.done);
		Click("achievements");
		MenuAchievement menu = (MenuAchievement)Object.FindObjectOfType(typeof(MenuAchievement));
		// GetComponentsInChildren collects components in hierarchy order, so the indices below
		// follow the slider's layout.
		UIText[] titles = menu.m_slider.GetComponentsInChildren<UIText>();
		Assert.Equal(40, titles.Length);
		Assert.Equal("THREE STARS", titles[0].m_text);
		UIImage[] icons = menu.m_slider.GetComponentsInChildren<UIImage>();
		Assert.Same(AchievementData.Instance.icons[0], icons[0].Image);
		Assert.Same(menu.m_locked_icon, icons[1].Image);
		// entry 6 is secret and still locked: no description
		Assert.Equal("MASTER OF THE WORLD", titles[10].m_text);
		Assert.Equal("", titles[11].m_text);
		Assert.Equal("Catch 5000 coins", titles[13].m_text);
	}

	[Fact]
	public void Job8_CreditsFadeParagraphsInAndOutInALoop()
	{
		Boot();
		MenuGreetings credits = (MenuGreetings)Object.FindObjectOfType(typeof(MenuGreetings));
		Click("credits");
		// After half a second the first paragraph is fading in, with its alpha between 0.3 and
		// 0.7.
		Program.Run("wait 0.5");
		Assert.Equal("LANDARIX STUDIO", credits.m_lines[3].m_text);
		Assert.InRange(credits.m_lines[3].m_color.a, 0.3f, 0.7f);
		// At 3.5 seconds in, another paragraph fills the lines.
		Program.Run("wait 3");
		Assert.Equal("EXECUTIVE PRODUCER", credits.m_lines[0].m_text);
		// After 25.5 seconds in all, the loop is back at the first paragraph.
		Program.Run("wait 22");
		Assert.Equal("LANDARIX STUDIO", credits.m_lines[3].m_text);
		// closed and opened again: from the first paragraph
		Click("Croix credits");
		Click("credits");
		Program.Run("wait 0.5");
		Assert.Equal("LANDARIX STUDIO", credits.m_lines[3].m_text);
	}

	[Fact]
	public void Job9_ShopChoiceFiltersTheShop()
	{
		Boot();
		Click("shop");
		// Category 3 shows only skins and sets the title to SKINS.
		Click("item3SC");
		Assert.True(Shown("idSkins_Clown_01") && !Shown("idUtilities01") && !Shown("idCharacters_Miner"));
		Assert.Equal("SKINS", Text("shop titre"));
		Assert.EndsWith("page: Shop Choice Menu", Click("Back shop"));
		Assert.EndsWith("page: Home Menu", Click("BackShopChoice"));
	}

	[Fact]
	public void Job10_ShopSellsConsumablesAndCharactersForCoins()
	{
		Boot();
		Acc.m_coins = 5000;
		Click("shop");
		Click("item1SC");
		// idUtilities01 costs 100 coins, taking 5000 to 4900, adding one revival (3 to 4) and
		// completing achievement 8.
		Click("idUtilities01");
		Click("shop buy");
		Assert.Equal(4900u, Acc.m_coins);
		Assert.Equal(4, Acc.get_counter("revival"));
		Assert.Equal(AchievementState.done, Acc.m_achievement[8]);

		Click("Back shop");
		Click("item2SC");
		// the Elephant needs the Miner first
		Click("idCharacters_Elephant");
		Assert.True(Shown("shop buy gris") && !Shown("shop buy"));
		Click("idCharacters_Miner");
		Click("shop buy");
		// The Miner costs 1000 coins: 4900 becomes 3900.
		Assert.Equal(3900u, Acc.m_coins);
		// Buying a character adds its index to the unlocking order, sets its product marker and
		// unlocks its first skin.
		Assert.Contains(1, Acc.m_perso_unlocking_order);
		Assert.True(Acc.test_marker("idCharacters_Miner") && Acc.m_perso_settings[1].m_unlocked[0]);
		// owned now: not for sale again
		Click("idCharacters_Miner");
		Assert.True(Shown("item check") && Shown("shop buy gris") && !Shown("shop buy"));
		Assert.True(Game.Instance.m_account_dirty);
	}

	[Fact]
	public void Shop_RefusesThePoorAndPaysCoinsOnlyWhenTheSdkAnswersPaid()
	{
		Boot();
		// 50 coins are fewer than the Miner's 1000, so its buy button stays grey.
		Acc.m_coins = 50;
		Click("shop");
		Click("item2SC");
		Click("idCharacters_Miner");
		Assert.True(Shown("shop buy gris") && !Shown("shop buy"));

		Click("Back shop");
		Click("item5SC");
		Click("idGetCoins01");
		// The first purchase of the coin pack is not answered paid, so the coins and achievement 8
		// are unchanged.
		Click("shop buy");
		Program.Run("wait 1");
		Assert.Equal(50u, Acc.m_coins);
		Assert.Equal(AchievementState.todo, Acc.m_achievement[8]);
		// the test's own call makes the billing stand-in answer paid
		SocialStandIns.Social.PaymentStatus = 1;
		Click("shop buy");
		Program.Run("wait 1");
		// Once answered paid, the pack adds 2000 coins: 50 becomes 2050.
		Assert.Equal(2050u, Acc.m_coins);

		// the server side checks the price too
		ServerSimulation.Instance.achat(50, "idCharacters_Miner", false);
		// The price of 50 does not match the Miner's, so the purchase is refused: no marker is set
		// and the coins are unchanged.
		Program.Run("wait 0.1");
		Assert.False(Acc.test_marker("idCharacters_Miner"));
		Assert.Equal(2050u, Acc.m_coins);
	}

	[Fact]
	public void Shop_UnlocksSkinsAndMarksProducts()
	{
		Boot();
		// Each achat call passes a price and a product id; after the wait the skin and the utility
		// are both marked.
		ServerSimulation.Instance.achat(1000, "idSkins_Clown_01", false);
		Program.Run("wait 0.1");
		ServerSimulation.Instance.achat((int)Acc.m_coins, "idUtilities12", false);
		Program.Run("wait 0.1");
		Assert.True(Acc.m_perso_settings[0].m_unlocked[1]);
		Assert.True(Acc.test_marker("idSkins_Clown_01") && Acc.test_marker("idUtilities12"));
		Assert.Equal(200u, Acc.m_coins);
	}

	[Fact]
	public void Job19_DoubleEscapeQuitsAndSavesAChangedAccount()
	{
		Boot();
		// Muting marks the account dirty, so quitting has a change to save.
		Click("musique");
		Program.Run("key Escape");
		Program.Run("wait 1");
		// This press comes a second after the first, so it does not quit.
		Program.Run("key Escape");
		Assert.False(EngineHost.QuitRequested);
		// This press follows the previous one at once, so the game asks to quit.
		Program.Run("key Escape");
		Assert.True(EngineHost.QuitRequested);
		// Loading account 1 from disk shows that the mute was saved on quitting.
		Assert.True(AccountManager.Load(1).m_mute);
	}
}
