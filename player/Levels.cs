// The start: the level scenes, the characters, the HUD and the in-game pages.
using System;
using System.IO;
using Stockage;
using Storage;
using UnityEngine;

public static partial class Scenes
{
	static void RegisterLevels()
	{
		Levels.Register();
	}
}

// One scene per level of world.xml, all made by the same builder: an artifact level (mode_challenge) or a
// race (mode_course). The rails lie in the y-z plane and run towards +z; the car lands from above, on the
// side the game calls Below (a rail's normal, cross(right, tangent), points down there), so the other side
// (Above) is reached by changing side. The first artifact level runs on a closed circuit (a loop).
public static class Levels
{
	const SplineSide Near = SplineSide.Below;   // the side the car lands on
	const SplineSide Far = SplineSide.Above;    // the other side of the rail

	public static void Register()
	{
		foreach (string name in Game.m_persoNames)
			Character(name);
		GameOverPage();
		YouWinPage();
		PausePage();
		Effects();

		string xml = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "world.xml"));
		WorldDefinition world = XmlStorage.Deserialize<WorldDefinition>(xml);
		bool loopDone = false;
		foreach (UniversDefinition u in world.universes)
		{
			foreach (LevelDefinition l in u.levels)
			{
				LevelType type = l.type;
				bool loop = type == LevelType.artifact && !loopDone;
				loopDone |= loop;
				EngineHost.RegisterScene(l.name, delegate { BuildLevel(type, loop); });
			}
		}
	}

	// ---------------------------------------------------------------- characters

	// a runner: Car with its settings, nine animation clips in ECarAnim's order, a skinned mesh (its box
	// gives the collider), three skins, and the five effects of CarFx
	static void Character(string name)
	{
		GameObject root = EngineHost.CreatePrefab("Players/Player" + name);
		root.AddComponent<AudioSource>().clip = new AudioClip();    // the falling sound
		GameObject model = Build.Obj("model", root.transform);
		Animation anim = model.AddComponent<Animation>();
		foreach (string clip in Enum.GetNames(typeof(Car.ECarAnim)))
		{
			AnimationClip c = new AnimationClip();
			c.name = clip;
			anim.AddClip(c, clip);
		}
		SkinnedMeshRenderer skin = model.AddComponent<SkinnedMeshRenderer>();
		skin.sharedMesh = BoxMesh(new Vector3(1, 2, 2), new Vector3(0, 1, 0));
		skin.material = new Material();

		GameObject fx = Build.Obj("fx", root.transform);
		CarFx carfx = fx.AddComponent<CarFx>();
		carfx.Jump = Fx(fx.transform, "fx jump", 0.5f);
		carfx.BigJump = Fx(fx.transform, "fx big jump", 0.5f);
		carfx.Invincible = Fx(fx.transform, "fx invincible", Globals.m_invulnerability_duration);
		carfx.SpeedMedium = Fx(fx.transform, "fx speed medium", 0.2f);
		carfx.SpeedHigh = Fx(fx.transform, "fx speed high", 0.2f);

		Car car = root.AddComponent<Car>();
		car.m_GraphicMesh = model.transform;
		car.m_textures = new Texture[3];
		for (int i = 0; i < 3; i++)
			car.m_textures[i] = Build.Blank(name + " skin " + i, 64, 64);
	}

	static FXhandler Fx(Transform parent, string name, float duration)
	{
		FXhandler h = new FXhandler();
		h.objfx = Build.Obj(name, parent);
		h.duration = duration;
		Build.Obj("particles", h.objfx.transform).AddComponent<ParticleEmitter>();
		return h;
	}

	static Mesh BoxMesh(Vector3 size, Vector3 center)
	{
		Mesh mesh = new Mesh();
		mesh.name = "box";
		Vector3 h = size * 0.5f;
		mesh.vertices = new Vector3[] { center - h, center + h };
		return mesh;
	}

	// ---------------------------------------------------------------- in-game pages and effects

	// a page prefab, hidden until UI.GoPage shows it
	static GameObject PagePrefab(string name)
	{
		GameObject go = EngineHost.CreatePrefab(name);
		Build.Page(go).enabled = false;
		go.GetComponent<AudioSource>().clip = new AudioClip();
		return go;
	}

	static void GameOverPage()
	{
		GameObject go = PagePrefab("GameOver Menu");
		Transform t = go.transform;
		Build.Text(t, "HighestScoreGameOver", 380, 200, 40);
		Build.Image(t, "restartGameOver", 250, 400, 120, 120);
		Build.Image(t, "quitGameOver", 420, 400, 120, 120);
		Build.Image(t, "shopGameOver", 590, 400, 120, 120);
		Build.Image(t, "papayaGameOver", 820, 40, 100, 100);
		go.AddComponent<MenuGameOver>();
	}

	static void YouWinPage()
	{
		GameObject go = PagePrefab("YouWin Menu");
		Transform t = go.transform;
		Build.Image(t, "Etoile1", 300, 80, 100, 100);
		Build.Image(t, "Etoile2", 430, 80, 100, 100);
		Build.Image(t, "Etoile3", 560, 80, 100, 100);
		Build.Text(t, "YourScoreWin", 300, 220, 32);
		Build.Text(t, "HighestScoreWin", 300, 270, 32);
		Build.Text(t, "scoreWin", 300, 320, 32);
		// shown one at a time while the coins are counted up
		Build.Image(t, "BonusX2Win", 650, 310, 120, 60);
		Build.Image(t, "BonusX3Win", 650, 310, 120, 60);
		Build.Image(t, "BonusStarsWin", 650, 310, 120, 60);
		Build.Image(t, "restartWin", 250, 460, 120, 120);
		Build.Image(t, "quitWin", 420, 460, 120, 120);
		Build.Image(t, "NextWin", 590, 460, 120, 120);
		Build.Image(t, "shopWin", 760, 460, 120, 120);
		Build.Image(t, "papayaWin", 40, 40, 100, 100);
		go.AddComponent<MenuYouWin>();
	}

	static void PausePage()
	{
		GameObject go = PagePrefab("Pause Menu");
		Transform t = go.transform;
		Build.Text(t, "NomUniversPause", 300, 60, 32);
		Build.Text(t, "NomLevelPause", 300, 110, 32);
		Build.Text(t, "HighScorePause", 300, 160, 32);
		Build.Image(t, "playPause", 400, 230, 160, 160);
		// one of the two is shown
		Build.Image(t, "musiquePause", 40, 480, 100, 100);
		Build.Image(t, "musiqueOffPause", 40, 480, 100, 100);
		Build.Image(t, "restartPause", 250, 460, 120, 120);
		Build.Image(t, "quitPause", 420, 460, 120, 120);
		Build.Image(t, "shopPause", 590, 460, 120, 120);
		Build.Image(t, "papayaPause", 820, 40, 100, 100);
		go.AddComponent<MenuPause>();
	}

	static void Effects()
	{
		// a spark goes at once (it has no particles of its own to wait for)
		GameObject spark = EngineHost.CreatePrefab("fx/Etincelle");
		spark.AddComponent<Explosion>();

		GameObject fireworks = EngineHost.CreatePrefab("fx/Feu Artifice");
		FeuArtifice f = fireworks.AddComponent<FeuArtifice>();
		f.m_Sparkles = new GameObject[] { spark };
		f.m_Scale = new Vector3(0, 5, 5);
		f.m_Offset = new Vector3(0, 3, 0);
		f.m_AveragePeriod = 0.25f;
		f.m_RandomPeriod = 0.1f;

		EngineHost.CreatePrefab("fx/FX_explosion").AddComponent<Explosion>();

		Build.Box(EngineHost.CreatePrefab("Sphere"), Vector3.one);
	}

	// ---------------------------------------------------------------- the level scene

	static void BuildLevel(LevelType type, bool loop)
	{
		bool race = type == LevelType.race;

		// rails, built as the editor's spline tool does: points, connections, then the rail points
		GameObject splines = Build.Obj("Splines", null);
		Spline_SplinePointController[] rails;
		if (loop)
		{
			rails = new Spline_SplinePointController[] {
				Rail(splines.transform, "Spline Loop", SplineType.Normal, P(20, 0), P(20, 100), P(20, 200), P(40, 230),
					P(60, 200), P(60, 100), P(60, 0), P(40, -30), P(20, 0)) };
		}
		else
		{
			rails = new Spline_SplinePointController[] {
				Rail(splines.transform, "Spline A", SplineType.Normal, P(20, 0), P(20, 60), P(20, 120), P(20, 180), P(20, 240), P(20, 300)),
				Rail(splines.transform, "Spline SpeedUp", SplineType.SpeedUp, P(20, 300), P(20, 330), P(20, 360)),
				Rail(splines.transform, "Spline SlowDown", SplineType.SlowDown, P(20, 360), P(20, 390), P(20, 420)),
				race ? Rail(splines.transform, "Spline B", SplineType.Normal, P(20, 420), P(20, 470), P(20, 520)) : null };
		}
		foreach (Spline_SplinePointController s in rails)
			if (s != null)
				s.AutoConnect();
		foreach (Spline_SplinePointController s in rails)
			if (s != null)
				s.BuildSplinePoints();

		// pick-ups and the elements crossed on the rails
		Spline_SplinePointController a = rails[0];
		GameObject elements = Build.Obj("Spline Elements", null);
		Pick<Coin>(a, "coin 1", 20, Near);
		Pick<Coin>(a, "coin 2", 24, Near);
		Pick<Coin>(a, "coin 3", 28, Near);
		Pick<Pill>(a, "pill", 40, Near);
		Obstacle slow = Element<Obstacle>(elements.transform, a, "obstacle", 100);
		slow.m_splineSide = Near;
		Element<Booster>(elements.transform, a, "booster", race ? 200 : 130).m_impulseSpeedNorm = 100;
		if (!race)
		{
			Pick<Artefact>(a, "artefact 1", 60, Near);
			if (loop)
				Pick<Artefact>(a, "artefact 2", 80, Near);
			Pick<BigArtefact>(a, "big artefact", 160, Far);
			// on the far side, a mine before the big artefact and a flipper after it
			ObsctacleExplosion mine = Element<ObsctacleExplosion>(elements.transform, a, "mine", 90);
			mine.m_splineSide = Far;
			mine.audio.clip = new AudioClip();
			ObstacleFlipper flipper = Element<ObstacleFlipper>(elements.transform, a, "flipper", loop ? 250 : 220);
			flipper.m_splineSide = Far;
		}

		GameObject collisions = Build.Obj("Collision Manager", null);
		CollisionManager cm = collisions.AddComponent<CollisionManager>();
		cm.m_splinesGameObject = splines;
		cm.m_splineElementsGameObject = elements;

		// the camera and the sky behind
		GameObject cam = Build.Obj("Main Camera", null);
		cam.transform.position = new Vector3(-50, 30, 10);
		cam.transform.rotation = Quaternion.Euler(0, 90, 0);
		Camera camera = cam.AddComponent<Camera>();
		camera.orthographic = true;
		camera.orthographicSize = 20;
		cam.AddComponent<AudioListener>();
		CameraPlayer follow = cam.AddComponent<CameraPlayer>();
		follow.m_offsetFromPlayer = new Vector3(-50, 0, 0);
		follow.m_orthoSpeedSlow = 30;
		follow.m_orthoSpeedFast = 150;
		follow.m_orthoSizeSlow = 30;
		follow.m_orthoSizeFast = 45;
		follow.m_orthoSizeSlowInAir = 35;
		follow.m_orthoSizeFastInAir = 50;

		GameObject skyObj = Build.Obj("Sky", null);
		SkyOrtho sky = skyObj.AddComponent<SkyOrtho>();
		sky.m_SkyBackgroundMaterial = new Material();
		sky.m_SkyBackgroundMaterial.mainTexture = Build.Blank("sky", 512, 512);
		sky.m_SkyBackgroundTextureRect = new Rect(0, 0, 512, 512);
		sky.m_back_object = Build.Obj("background", skyObj.transform);
		sky.m_LayerObjects = new GameObject[] { Build.Obj(CloudLayerId.Zero.ToString(), skyObj.transform), Build.Obj(CloudLayerId.One.ToString(), skyObj.transform) };

		Build.Obj("321GO", null).AddComponent<_321GO>();
		Hud();

		// the gameplay: Main and its mode, last, so that the scene is there when it starts
		GameObject main = Build.Obj("Main", null);
		GameObject spawn = Build.Obj("Spawn Point", main.transform);
		spawn.transform.position = new Vector3(0, 30, 10);
		main.AddComponent<Main>().m_playerSpawnPoint = spawn;
		mode_interface mode;
		if (race)
		{
			GameObject arrival = Build.Obj("Arrival", null);
			arrival.transform.position = P(20, 480);
			arrival.transform.rotation = Quaternion.Euler(-90, 0, 0);   // its y axis points back to the start
			mode_course course = main.AddComponent<mode_course>();
			course.m_arrivalPlane = arrival;
			mode = course;
		}
		else
		{
			mode_challenge challenge = main.AddComponent<mode_challenge>();
			challenge.m_NumberOfArtifactsToFinish = loop ? 4 : 3;
			mode = challenge;
		}
		mode.m_PlayTime = 30;
		mode.m_RemainingTimeForTwoStars = 10;
		mode.m_RemainingTimeForAllStars = 20;
	}

	static Vector3 P(float y, float z)
	{
		return new Vector3(0, y, z);
	}

	static Spline_SplinePointController Rail(Transform parent, string name, SplineType type, params Vector3[] points)
	{
		Spline_SplinePointController s = Build.Obj(name, parent).AddComponent<Spline_SplinePointController>();
		s.m_Type = type;
		s.SetConstructionPoints(points);
		return s;
	}

	// the point at the height of a car's centre (2 from the rail) on that side, d along the rail
	static Vector3 At(Spline_SplinePointController s, float d, SplineSide side)
	{
		float c = s.DistanceToCursor(d);
		Vector3 normal = Vector3.Cross(Vector3.right, s.GetTangent(c));
		return s.GetPointOnSegment(c) + (side == SplineSide.Above ? 2 : -2) * normal;
	}

	static T Pick<T>(Spline_SplinePointController s, string name, float d, SplineSide side) where T : Pickable
	{
		GameObject go = Build.Obj(name, s.transform);
		go.transform.position = At(s, d, side);
		Build.Box(go, Vector3.one);
		go.AddComponent<AudioSource>();
		T p = go.AddComponent<T>();
		p.m_spline = s;
		return p;
	}

	// placed on the rail as SplineElement does; its box reaches a car on either side
	static T Element<T>(Transform parent, Spline_SplinePointController s, string name, float d) where T : CrossableSplineElement
	{
		GameObject go = Build.Obj(name, parent);
		float c = s.DistanceToCursor(d);
		go.transform.position = s.GetPointOnSegment(c);
		go.transform.rotation = s.GetOrientation(c);
		Build.Box(go, new Vector3(3, 3, 3));
		go.AddComponent<AudioSource>();
		T e = go.AddComponent<T>();
		e.m_spline = s;
		e.m_distanceOnSpline = d;
		return e;
	}

	// ---------------------------------------------------------------- the HUD page

	static void Hud()
	{
		GameObject go = Build.Obj("hud", null);
		Build.Page(go);
		Transform t = go.transform;
		Build.Text(t, "score", 20, 10, 32);
		Build.Text(t, "temps", 380, 10, 32);
		Build.Image(t, "artefact", 620, 10, 32, 32);
		Build.Text(t, "num_artefacts", 660, 10, 32);
		Build.Text(t, "tot_artefacts", 700, 10, 32);
		Build.Text(t, "speed", 860, 10, 32);
		Build.Image(t, "jauge", 20, 50, 240, 20);
		Build.Image(t, "jauge_front", 20, 50, 240, 20);
		Build.Text(t, "message hud", 420, 140, 48).audio.clip = new AudioClip();
		Build.Image(t, "pause", 880, 60, 60, 60);

		// the bonuses offered during 3-2-1-GO: owned ones, or the "z" ones to buy, in the same places
		Transform frame = Build.Image(t, "CadreDebutPartie", 230, 220, 500, 200).transform;
		Build.Image(frame, "invincible", 40, 60, 100, 100);
		Build.Image(frame, "z invincible", 40, 60, 100, 100);
		Build.Image(frame, "boost coins hud", 200, 60, 100, 100);
		Build.Image(frame, "z boost coins", 200, 60, 100, 100);
		Build.Image(frame, "bonus time gift hud", 360, 60, 100, 100);
		Build.Image(frame, "bonus time race hud", 360, 60, 100, 100);
		Build.Image(frame, "z time bonus", 360, 60, 100, 100);

		// the controls
		Build.Image(t, "reverse", 20, 480, 140, 140);
		Build.Image(t, "saut", 800, 480, 140, 140);
		Build.Image(t, "bulle basse", 400, 520, 100, 100);
		Build.Image(t, "item to use graph", 520, 540, 60, 60);

		HUD hud = go.AddComponent<HUD>();
		hud.m_ammoTexture = new Texture[Enum.GetValues(typeof(AmmoType)).Length];
		for (int i = 0; i < hud.m_ammoTexture.Length; i++)
			hud.m_ammoTexture[i] = Build.Blank("ammo " + (AmmoType)i, 60, 60);
	}
}
