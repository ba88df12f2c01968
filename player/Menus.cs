// The start: the splash and menus scenes, and the prefabs the menus load by name.
using System;
using System.IO;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Hands the menu part of the Scenes registration to MenuScenes, which keeps the templates
	/// shared by its pages in its own static fields.
	/// </summary>
	static void RegisterMenus()
	{
		MenuScenes.Register();
	}

	// Only the objects, items and fields the menu scripts look up or read; every item a tap may reach has its own rect.
	static class MenuScenes
	{
		/// <summary>
		/// Set once by Templates and read later by ShopPage, HomePage and LevelPage, which store
		/// these prefab objects in their menu scripts; any of them read before Templates runs would
		/// be null.
		/// </summary>
		static GameObject s_levelTile, s_persoTile, s_achievementRow, s_enteteFirst, s_enteteNext, s_entry43, s_entry169;

		public static void Register()
		{
			// The two scenes are registered as delegates and built only when loaded, whereas the
			// prefabs below are built at once; Templates must come before ShopPage, which copies
			// four of its fields.
			EngineHost.RegisterScene("splash", Splash);
			EngineHost.RegisterScene("Menus en", Menus);
			GamePrefab();
			ServerSimPrefab();
			ErrorPrefab();
			Templates();
			ShopChoicePage(EngineHost.CreatePrefab("Shop Choice Menu"));
			ShopPage(EngineHost.CreatePrefab("Shop Menu"));
		}

		// the data that ships with the game (src/Resources, copied beside the program)
		static string Data(string file)
		{
			// Reads the whole file as text; a missing file makes File.ReadAllText throw, so
			// registration stops there.
			return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", file));
		}

		/// <summary>
		/// Names are numbered from 1: prefix "planet " with n 3 gives "planet 1", "planet 2",
		/// "planet 3", each 64x64; n 0 gives an empty array.
		/// </summary>
		static Texture[] Blanks(string prefix, int n)
		{
			Texture[] t = new Texture[n];
			for (int i = 0; i < n; i++)
				t[i] = Build.Blank(prefix + (i + 1), 64, 64);
			return t;
		}

		// a page, shown or hidden at first (a hidden page's script gets on_enable when the page is shown)
		static Transform Page(GameObject go, bool shown)
		{
			// Returns the transform so that callers can add items straight under the page root.
			Build.Page(go).enabled = shown;
			return go.transform;
		}

		static UIImage Popup(Transform parent, string name)
		{
			// Every popup takes the same rect, 660x520 at (280, 100), which ends at (940, 620)
			// inside the 960x640 page; it starts disabled, so it is hidden at first.
			UIImage popup = Build.Image(parent, name, 280, 100, 660, 520);
			popup.enabled = false;
			return popup;
		}

		// a clipped area with its sliding panel directly under it
		static UISlidingPanel Slider(Transform parent, string area, string panel, float x, float y, float w, float h)
		{
			UIClippedArea clip = Build.Item<UIClippedArea>(parent, area, x, y, w, h);
			// The panel sits at the clipped area's origin with the area's width and a height of 0.
			return Build.Item<UISlidingPanel>(clip.transform, panel, 0, 0, w, 0);
		}

		// ---------------------------------------------------------------- prefabs

		static void GamePrefab()
		{
			GameObject go = EngineHost.CreatePrefab("Game");
			Game game = go.AddComponent<Game>();
			// Both music sources sit on child objects of the prefab, each with a new clip named
			// after its child.
			game.m_inGameZik = Music(go, "zik game");
			game.m_menuZik = Music(go, "zik menu");
			// Both XML files are parsed here, when the prefab is registered, so a malformed file
			// fails at startup rather than when the prefab is loaded.
			game.m_world = Storage.XmlStorage.Deserialize<Stockage.WorldDefinition>(Data("world.xml"));
			game.m_catalogue = Storage.XmlStorage.Deserialize<Catalogue.Catalogue>(Data("catalog.xml"));
		}

		static AudioSource Music(GameObject game, string name)
		{
			AudioSource music = Build.Obj(name, game.transform).AddComponent<AudioSource>();
			music.clip = new AudioClip();
			music.clip.name = name;
			return music;
		}

		static void ServerSimPrefab()
		{
			ServerSimulation sim = EngineHost.CreatePrefab("ServerSim").AddComponent<ServerSimulation>();
			// Five goods, each with one field set: four product codes give 1 of one thing each,
			// and the last gives 2000 coins.
			sim.server_goods = new server_good_info[]
			{
				new server_good_info { productcode = "idUtilities01", revival = 1 },
				new server_good_info { productcode = "idUtilities02", invincible = 1 },
				new server_good_info { productcode = "idUtilities03", coin_booster = 1 },
				new server_good_info { productcode = "idUtilities04", bonus_time = 1 },
				new server_good_info { productcode = "idGetCoins01", coins = 2000 },
			};
		}

		static void ErrorPrefab()
		{
			GameObject go = EngineHost.CreatePrefab("z_Error");
			// Built shown, unlike the two shop pages, so a copy of this prefab is visible as soon
			// as it exists.
			Transform p = Page(go, true);
			go.AddComponent<DialogBox>();
			Build.Text(p, "ligne 1", 200, 200, 24);
			Build.Text(p, "ligne 2", 200, 240, 24);
			Build.Text(p, "ligne 3", 200, 280, 24);
			Build.Image(p, "wait", 600, 280, 256, 24);
			Build.Image(p, "yes", 300, 400, 120, 60);
			Build.Image(p, "no", 540, 400, 120, 60);
		}

		// the templates the menus instantiate
		static void Templates()
		{
			s_levelTile = EngineHost.CreatePrefab("menus/level tile");
			// Template roots are sized by hand because they are not made through Build.Item; the
			// level tile is 160x90, and its stars at y 66 with height 20 end at 86, inside it.
			UIArea tile = s_levelTile.AddComponent<UIArea>();
			tile.m_w = 160;
			tile.m_h = 90;
			s_levelTile.AddComponent<AudioSource>();
			Transform t = s_levelTile.transform;
			Build.Image(t, "PlancheBois", 0, 0, 160, 20);
			Build.Text(t, "Level Id number", 4, 24, 16);
			Build.Image(t, "Etoile1", 10, 66, 20, 20);
			Build.Image(t, "Etoile2", 40, 66, 20, 20);
			Build.Image(t, "Etoile3", 70, 66, 20, 20);

			s_persoTile = EngineHost.CreatePrefab("menus/perso tile");
			tile = s_persoTile.AddComponent<UIArea>();
			tile.m_w = 120;
			tile.m_h = 150;
			t = s_persoTile.transform;
			Build.Image(t, "Icone perso", 20, 20, 80, 80);
			// The two tap areas, x 0 to 40 and 80 to 120, flank the select image at 45 to 75 in
			// the 120-wide tile.
			Build.Area(t, "click gauche perso", 0, 105, 40, 40);
			Build.Image(t, "select perso", 45, 110, 30, 30);
			Build.Area(t, "click droite perso", 80, 105, 40, 40);

			s_achievementRow = EngineHost.CreatePrefab("menus/achievement row");
			tile = s_achievementRow.AddComponent<UIArea>();
			tile.m_w = 640;
			tile.m_h = 60;
			t = s_achievementRow.transform;
			Build.Image(t, "icon", 0, 5, 50, 50);
			Build.Text(t, "titre", 60, 5, 16);
			Build.Text(t, "description", 60, 30, 16);

			// The first header is 60 high and shows money, later ones are 40 high; their titles
			// are centred by integer division, (60 - 24) / 2 = 18 and (40 - 24) / 2 = 8.
			s_enteteFirst = Entete("menus/shop entete first", 60, true);
			s_enteteNext = Entete("menus/shop entete next", 40, false);
			s_entry43 = Entry("menus/shop entry 4-3", 700);
			s_entry169 = Entry("menus/shop entry 16-9", 700);
		}

		static GameObject Entete(string path, int h, bool money)
		{
			GameObject go = EngineHost.CreatePrefab(path);
			UIImage head = go.AddComponent<UIImage>();
			head.Image = Build.Blank(go.name, 700, h);
			head.m_imageRect = new Rect(0, 0, 700, h);
			Build.Text(go.transform, "shop titre", 20, (h - 24) / 2, 24);
			if (money)
				Build.Text(go.transform, "NumberOfMoney", 500, (h - 24) / 2, 24).m_text = "";
			return go;
		}

		// an open entry (180 high): closing it takes its description field's height off
		static GameObject Entry(string path, int w)
		{
			GameObject go = EngineHost.CreatePrefab(path);
			UIArea entry = go.AddComponent<UIArea>();
			entry.m_w = w;
			// 180 is the 80-high top row (the clicker is 80 high) plus the 100-high description
			// field at y 80; taking 100 off leaves 80.
			entry.m_h = 180;
			Transform t = go.transform;
			Build.Image(t, "item icon", 0, 5, 70, 70);
			Build.Text(t, "entry name", 80, 10, 16);
			Build.Text(t, "item price", 80, 45, 16);
			Build.Image(t, "PieceIconShop", 150, 45, 20, 20);
			Build.Image(t, "PapayaIconShop", 150, 45, 20, 20);
			Build.Image(t, "item check", 180, 45, 20, 20);
			Build.Area(t, "clicker", 250, 0, 200, 80);
			Build.Image(t, "shop price", 470, 15, 120, 50);
			Build.Image(t, "pointilles reduced", 600, 35, 90, 10);
			Build.Image(t, "pointilles deployed", 600, 35, 90, 10);
			// The three lines and the two buy buttons below are placed relative to this field, not
			// to the entry.
			Transform d = Build.Area(t, "description field", 0, 80, w, 100).transform;
			Build.Text(d, "entry description 0", 80, 5, 16);
			Build.Text(d, "entry description 1", 80, 30, 16);
			Build.Text(d, "entry description 2", 80, 55, 16);
			// The buy button and its grey form share one place.
			Build.Image(d, "shop buy", 560, 25, 120, 50);
			Build.Image(d, "shop buy gris", 560, 25, 120, 50);
			return go;
		}

		static void ShopChoicePage(GameObject go)
		{
			Transform p = Page(go, false);
			go.AddComponent<MenuShopChoice>();
			for (int i = 0; i < 5; i++)
				Build.Image(p, "item" + (i + 1) + "SC", 60 + i * 175, 200, 150, 150);
			Build.Image(p, "BackShopChoice", 40, 540, 120, 80);
		}

		static void ShopPage(GameObject go)
		{
			Transform p = Page(go, false);
			MenuShop shop = go.AddComponent<MenuShop>();
			shop.m_PrefabEnteteFirst = s_enteteFirst;
			shop.m_PrefabEnteteNext = s_enteteNext;
			shop.m_PrefabEntry43 = s_entry43;
			shop.m_PrefabEntry169 = s_entry169;
			// Eleven names, each a 70x70 texture like the entry's item icon; m_ShopIcons keeps
			// this order.
			string[] icons = { "noads", "revival", "invincible", "coin_booster", "bonus_time", "Miner", "Elephant", "skin", "trophy", "peanuts", "coins" };
			shop.m_ShopIcons = new Texture[icons.Length];
			for (int i = 0; i < icons.Length; i++)
				shop.m_ShopIcons[i] = Build.Blank(icons[i], 70, 70);
			// The 700-wide slider matches the 700 width of the headers and entries it will hold.
			Slider(p, "shop area", "slider", 130, 20, 700, 520);
			Build.Image(p, "Back shop", 20, 560, 100, 70);
		}

		// ---------------------------------------------------------------- scenes

		// scene 0: the splash, the game (from its prefab) and the achievements list
		static void Splash()
		{
			GameObject splash = Build.Obj("splash", null);
			splash.AddComponent<SplashLoader>();
			// Loads the prefab registered by GamePrefab and sets the instance's name to exactly
			// Game.
			GameObject game = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Game"));
			game.name = "Game";
			AchievementData data = Build.Obj("AchievementData", null).AddComponent<AchievementData>();
			data.achievements = Storage.XmlStorage.Deserialize<MyPPYAchievement[]>(Data("achievements.xml"));
			// One icon per deserialised achievement, "achievement 1" onwards, so the two arrays
			// have the same length.
			data.icons = Blanks("achievement ", data.achievements.Length);
		}

		// scene 1: the menu pages
		static void Menus()
		{
			// The home page is built shown and the four other pages hidden.
			HomePage(Build.Obj("Home Menu", null));
			GameModePage(Build.Obj("Game Mode Menu", null));
			UniversePage(Build.Obj("Universe Menu", null));
			LevelPage(Build.Obj("Level Menu", null));
			RacePage(Build.Obj("Race Menu", null));
			foreach (string page in new string[] { "Shop Choice Menu", "Shop Menu" })
				UnityEngine.Object.Instantiate(Resources.Load(page)).name = page;
		}

		static void HomePage(GameObject go)
		{
			Transform p = Page(go, true);
			go.AddComponent<MenuMain>();
			Build.Text(p, "argent-dynamique", 300, 30, 32);
			Build.Image(p, "play", 40, 40, 200, 80);
			Build.Image(p, "shop", 40, 140, 200, 80);
			Build.Image(p, "achievements", 40, 240, 200, 60);
			Build.Image(p, "credits", 40, 320, 200, 60);
			Build.Image(p, "perso", 40, 400, 200, 60);
			Build.Image(p, "papaya", 40, 480, 90, 60);
			Build.Image(p, "more games", 150, 480, 90, 60);
			// one of the two music buttons is shown at a time
			Build.Image(p, "musique", 40, 560, 80, 60);
			Build.Image(p, "musiqueOFF", 40, 560, 80, 60);

			// the three popups share their place: one at a time
			UIImage popup = Popup(p, "Achievement Menu");
			Build.Image(popup.transform, "Croix achievement", 600, 10, 50, 50);
			MenuAchievement achievements = popup.gameObject.AddComponent<MenuAchievement>();
			achievements.m_locked_icon = Build.Blank("locked", 50, 50);
			achievements.m_slider = Slider(popup.transform, "achievement area", "achievement slider", 10, 70, 640, 440);
			achievements.m_template = s_achievementRow;
			// Set after the achievement template, which needs Templates to have run during
			// registration.
			achievements.m_data = AchievementData.Instance;

			popup = Popup(p, "Credits Menu");
			Build.Image(popup.transform, "Croix credits", 600, 10, 50, 50);
			MenuGreetings credits = popup.gameObject.AddComponent<MenuGreetings>();
			// Seven lines at y = 70 + i * 60, from 70 to 430; the last one ends at 454, inside the
			// 520-high popup.
			credits.m_lines = new UIText[7];
			for (int i = 0; i < credits.m_lines.Length; i++)
				credits.m_lines[i] = Build.Text(popup.transform, "credit line " + (i + 1), 20, 70 + i * 60, 24);

			popup = Popup(p, "SelectPerso Menu");
			Build.Image(popup.transform, "Croix perso", 600, 10, 50, 50);
			MenuPerso persos = popup.gameObject.AddComponent<MenuPerso>();
			persos.m_SlidingPanel = Slider(popup.transform, "perso area", "perso slider", 10, 70, 640, 440).gameObject;
			persos.m_PersoTemplate = s_persoTile;
			// One OnePersoUI for each name in Game.m_persoNames, each with three skins named from
			// 1.
			persos.m_perso_infos = new OnePersoUI[Game.m_persoNames.Length];
			for (int i = 0; i < persos.m_perso_infos.Length; i++)
			{
				persos.m_perso_infos[i] = new OnePersoUI();
				persos.m_perso_infos[i].skins = Blanks(Game.m_persoNames[i] + " skin ", 3);
			}
		}

		static void GameModePage(GameObject go)
		{
			Transform p = Page(go, false);
			go.AddComponent<MenuGameMode>();
			Build.Image(p, "click mode 1", 180, 200, 260, 200);
			Build.Image(p, "click mode 2", 520, 200, 260, 200);
			Build.Text(p, "unlocked count world", 380, 450, 32);
			Build.Text(p, "total count world", 480, 450, 32);
			Build.Image(p, "back from game mode", 40, 540, 120, 80);
		}

		// a planet per universe but the last (the competition one, reached by the races)
		static void UniversePage(GameObject go)
		{
			Transform p = Page(go, false);
			go.AddComponent<MenuUnivers>();
			for (int i = 1; i <= 2; i++)
			{
				// Two planets, at x 150 and 550; their counts sit at x + 30 and x + 110 below
				// them.
				float x = 150 + (i - 1) * 400;
				// the lock takes the planet's place while the universe is locked
				Build.Image(p, "click planet " + i, x, 150, 200, 200);
				Build.Image(p, "Cadenas " + i, x, 150, 200, 200);
				Build.Text(p, "unlocked count " + i, x + 30, 380, 32);
				Build.Text(p, "total count " + i, x + 110, 380, 32);
			}
			Build.Image(p, "back from universe", 40, 540, 120, 80);
		}

		static void LevelPage(GameObject go)
		{
			Transform p = Page(go, false);
			MenuLevel menu = go.AddComponent<MenuLevel>();
			menu.m_blackStar = Build.Blank("black star", 20, 20);
			menu.m_goldStar = Build.Blank("gold star", 20, 20);
			menu.m_raceWood = Build.Blank("race wood", 160, 20);
			menu.m_levelPrefab = s_levelTile;
			Build.Text(p, "titre levels", 300, 20, 32);
			Build.Text(p, "unlocked level count", 700, 20, 32);
			Build.Text(p, "total level count", 800, 20, 32);
			Slider(p, "levels area", "slider levels", 0, 80, 960, 460);
			// The ghost popup starts disabled, so it is hidden at first.
			Build.Image(p, "PopUpGhost", 300, 200, 360, 240).enabled = false;
			Build.Image(p, "Back level", 40, 560, 120, 70);
		}

		static void RacePage(GameObject go)
		{
			Transform p = Page(go, false);
			MenuRace menu = go.AddComponent<MenuRace>();
			// Three planet textures, "planet 1" to "planet 3".
			menu.m_planeteTextures = Blanks("planet ", 3);
			Build.Text(p, "TitreUniversRace", 300, 20, 24);
			Build.Text(p, "TitreLevelRace", 300, 50, 24);
			Build.Text(p, "TexteExplication4 friend", 40, 100, 24);
			Build.Text(p, "FriendRankingNom", 40, 150, 24);
			Build.Text(p, "FriendRankingScore", 40, 200, 24);
			Build.Area(p, "FriendAreaGhost", 40, 300, 420, 80);
			Build.Text(p, "TexteExplication2 player", 500, 100, 24);
			Build.Text(p, "GlobalRankingNom", 500, 150, 24);
			Build.Text(p, "GlobalRankingScore", 500, 200, 24);
			Build.Area(p, "GlobalAreaGhost", 500, 300, 420, 80);
			UIImage tuto = Build.Image(p, "TutoGhost Cadre", 180, 390, 460, 130);
			// Placed inside the tutorial frame, so its x of 410 plus its width of 40 ends at 450,
			// within the frame's 460.
			Build.Image(tuto.transform, "Croix cadreGhost", 410, 10, 40, 40);
			Build.Image(p, "PlaneteGhost", 700, 390, 100, 100);
			Build.Image(p, "button random", 380, 540, 200, 80);
			Build.Text(p, "TexteRandom", 600, 570, 24);
			Build.Image(p, "back from ghost mode", 40, 560, 120, 70);
		}
	}
}
