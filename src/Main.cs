/*
 * Per-scene gameplay driver. On Awake it resets game time and sets up collisions. It then lets an
 * enabled mode_interface component prepare the scene or else spawns the player, activates the
 * camera and opens the hud. Cars are spawned from Resources prefabs and snapped onto the spline
 * below the spawn point. Each frame updates the player and then the ghost, and LateUpdate advances
 * TimeGame after both; game over and win are passed to the mode_interface component.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Security.Cryptography;



/// <summary>
/// Classe microscopique du jeu. S'occupe de la boucle de gameplay.
/// </summary>
/// 
public class Main : Singleton<Main>
{
	public enum PauseMode
	{
		none,
		pause_game,
		pause_hud,
	}

	public GameObject m_playerSpawnPoint;

	/// <summary>
	/// This model name is appended to m_playerPrefabPath; SpawnPlayer sets it from the account's
	/// selected character.
	/// </summary>
	public string m_playerModel = string.Empty;

	internal Car m_player = null;

	internal Car m_ghost = null;

	public float m_RevivalSpeed = 0.0f;

	internal CameraPlayer m_cameraplayer;

	public static string m_playerPrefabPath = "Players/Player";

	protected override void Awake()
	{
		base.Awake();
		TimeGame.reset();

		CollisionManager.Instance.Init();

		mode_interface mode = gameObject.GetComponent<mode_interface>();
		if (mode && mode.enabled)
		{
			mode.init();
		}
		else
		{
			SpawnPlayer();
		}

		m_cameraplayer = GameObject.Find("Main Camera").GetComponent<CameraPlayer>();
		m_cameraplayer.m_active = true;

		// Spline names must be unique. A duplicate makes Dictionary.Add throw, and that spline is
		// logged by name and skipped.
		Dictionary<string, Spline_SplinePointController> splinenames = new Dictionary<string, Spline_SplinePointController>();
		foreach (Spline_SplinePointController s in GameObject.FindSceneObjectsOfType(typeof(Spline_SplinePointController)))
		{
			try
			{
				splinenames.Add(s.name, s);
			}
			catch
			{
				Debug.LogError("Les splines doivent avoir des noms diffÃ©rents : " + s.name);
			}
		}

		UI.check_loaded("GameOver Menu");
		UI.check_loaded("YouWin Menu");
		UI.check_loaded("Shop Menu");
		UI.check_loaded("Shop Choice Menu");
		UI.check_loaded("Pause Menu");

		UI.GoPage("hud");

	}

	public static GameObject SpawnFX(string name, Vector3 pos)
	{
		// Loads the prefab under Resources/fx/ by name and instantiates it unrotated at pos.
		return (GameObject)(Instantiate(Resources.Load("fx/"+name), pos, Quaternion.identity));
	}

	void set_spawn_pos(Car car)
	{
		SplineCollision col_spawn = new SplineCollision();
		// Casts a 1000-unit segment straight down from the spawn point. On a hit the car takes
		// that spline contact; otherwise SetSplineInfo is not called.
		Segment seg_spawn = new Segment(m_playerSpawnPoint.transform.position, m_playerSpawnPoint.transform.position + 1000 * Vector3.down);
		if (CollisionManager.Instance.SegmentCastFast(seg_spawn, ref col_spawn))
		{
			car.SetSplineInfo(col_spawn);
		}
	}

	public void SpawnPlayer()
	{
		// Ensures Game exists before its account is read.
		Game.Create();

		int skin = 0;
		try
		{
			// Selected character 2 gives model "Elephant" and prefab "Players/PlayerElephant". If
			// the account is missing or an index is out of range, the model keeps its previous
			// value and skin stays 0.
			m_playerModel = Game.m_persoNames[Game.Instance.m_account.m_selected_perso];
			skin = Game.Instance.m_account.m_perso_settings[Game.Instance.m_account.m_selected_perso].m_current_skin;
		}
		catch { }

		string path = m_playerPrefabPath + m_playerModel;
		UnityEngine.Object resource = Resources.Load(path);

		GameObject myPlayer_obj = (GameObject)(Instantiate(resource, m_playerSpawnPoint.transform.position, m_playerSpawnPoint.transform.rotation));
		myPlayer_obj.name = "Player";
		m_player = myPlayer_obj.GetComponent<Car>();
		SkinnedMeshRenderer glove = myPlayer_obj.GetComponentInChildren<SkinnedMeshRenderer>();

		set_spawn_pos(m_player);

		// The skin index selects from the car's m_textures and is applied to the first child
		// SkinnedMeshRenderer.
		glove.material.mainTexture = m_player.m_textures[skin];
	}

	public void SpawnGhost(string ghostmodel,int skin)
	{		
		string path = m_playerPrefabPath + ghostmodel;
		UnityEngine.Object resource = Resources.Load(path);
		
		GameObject myGhost_obj = (GameObject)(Instantiate(resource, m_playerSpawnPoint.transform.position, m_playerSpawnPoint.transform.rotation));
		myGhost_obj.name = "Ghost";
		m_ghost = myGhost_obj.GetComponent<Car>();

		SkinnedMeshRenderer glove = myGhost_obj.GetComponentInChildren<SkinnedMeshRenderer>();
		
		set_spawn_pos(m_ghost);
		glove.material.mainTexture = m_ghost.m_textures[skin];
	}

	public void GameOver()
	{
		gameObject.GetComponent<mode_interface>().gameover();
	}

	public void Win()
	{
		gameObject.GetComponent<mode_interface>().win();
	}

	private void Update()
	{
		// The player updates before the ghost each frame.
		if (m_player)
			m_player.UpdatePlayer();
		if (m_ghost)
			m_ghost.UpdatePlayer();
	}

	private void LateUpdate()
	{
		TimeGame.update();
	}
}
