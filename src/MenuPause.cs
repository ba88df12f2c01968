/*
 * Shows and drives the pause page. The static pause method enters pause by saving
 * TimeGame.m_pause_mode in a static field, forcing pause_hud and opening the pause page. It leaves
 * pause by restoring the saved mode, going back to the hud page and calling Start again on any
 * _321GO found. fill_content writes the level's best score and labels on Start and on each enable,
 * and Update handles the page buttons and Escape.
 */
using System;
using UnityEngine;

/// <summary>
/// class to manage the PauseMenu
/// </summary>
public class MenuPause : MonoBehaviour
{
	/// <summary>
	/// Static, so the pause(false) call in Update restores the mode saved by the static pause(true)
	/// call.
	/// </summary>
	static TimeGame.PauseMode mem_pause = TimeGame.PauseMode.none;
	void Awake()
	{
		Game.Create();
	}
	void Start()
	{
		fill_content();
	}
	void on_enable()
	{
		fill_content();
	}
	void fill_content()
	{
		// Any exception, such as an index that points to no stored level, is swallowed and leaves
		// the labels as they were.
		try {
			if ( Game.InstanceIfExists == null ) {
				return;
			}

			// universe & level
			int iu = Game.Instance.m_id_univers;
			int il = Game.Instance.m_id_level;

			// highest score
			uint highest = Game.Instance.m_account.m_univers[iu].m_levels[il].m_score;
			UI.Item<UIText>( "HighScorePause" ).m_text = string.Format( "{0:#,#;NONE;NONE}", highest );

			// labels
			UI.Item<UIText>( "NomLevelPause" ).m_text = string.Format( "LEVEL {0}", ( 1 + il ) );
			UI.Item<UIText>( "NomUniversPause" ).m_text = Game.Instance.get_univers_name( iu ).ToUpper();
		} catch {
		}
	}
	UIRootItem root;

	// - pause -------------------------------------------------------------------
	public static void pause( bool f_pause )
	{
		if ( f_pause ) {
			// s'assure que les pages de la boutique ne seront pas affichés pendant le mode pause
			UI.check_loaded( "Pause Menu" );
			UI.check_loaded( "Shop Menu" );
			UI.check_loaded( "Shop Choice Menu" );

			mem_pause = TimeGame.m_pause_mode;
			TimeGame.m_pause_mode = TimeGame.PauseMode.pause_hud;
			UI.GoPage( "Pause Menu" );
			UI.Item( "musiquePause" ).enabled = ! Game.Instance.m_account.m_mute;
			UI.Item( "musiqueOffPause" ).enabled = Game.Instance.m_account.m_mute;
		} else {
			TimeGame.m_pause_mode = mem_pause;
			UI.GoPage( "hud" );

			// Only the first _321GO found is restarted, and nothing happens if there is none.
			_321GO go = FindObjectOfType( typeof( _321GO ) ) as _321GO;
			if ( go ) {
				go.Start();
			}
		}
	}
	void Update()
	{
		// recherche le component qui gère les evenements utilisateur
		if ( root == null ) {
			root = gameObject.GetComponent<UIRootItem>();
		}

		// arrêt immédiat si page cachée
		if ( ! root.enabled ) {
			return;
		}

		// gère les événements de la page
		foreach ( UIBaseItem bi in root.m_released ) {
			switch ( bi.name ) {

			case "musiqueOffPause":
				bi.enabled = false;
				UI.Item( "musiquePause" ).enabled = true;
				Game.Instance.m_account.m_mute = false;
				Game.Instance.m_account_dirty = true;
				AudioListener.volume = 1;
				break;
			case "musiquePause":
				bi.enabled = false;
				UI.Item( "musiqueOffPause" ).enabled = true;
				Game.Instance.m_account.m_mute = true;
				Game.Instance.m_account_dirty = true;
				AudioListener.volume = 0;
				break;
			case "papayaPause":
				PPY.ShowSocial( PPY.UI_HOME );
				return;
			case "playPause":
				pause( false );
				return;
			case "quitPause":
				pause( false );
				Game.Instance.load_level( "Menus en" );
				return;
			case "restartPause":
				pause( false );
				Application.LoadLevel( Application.loadedLevelName );
				return;
			case "shopPause":
				// The shop is opened without calling pause(false), so pause_hud stays in force
				// while it shows.
				UI.GoPage( "Shop Choice Menu", this );
				return;
			}
		}

		// back button
		if ( Input.GetKeyUp( KeyCode.Escape ) ) {
			pause( false );
		}
	}
}
