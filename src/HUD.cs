using UnityEngine;

/// <summary>
/// class to manage the Head Up Display
/// </summary>
public class HUD : MonoBehaviour
{
	/// <summary>
	/// Indexed by the integer value of AmmoType, so the array order must match the enum order,
	/// including an entry for None.
	/// </summary>
	public Texture[] m_ammoTexture;

	AmmoType m_current_ammo;

	public AmmoType CurrentAmmo {
		get {
			return m_current_ammo;
		}
		// Setting the ammo also swaps the icon shown in the "item to use graph" image, so always
		// assign through this property.
		set {
			m_current_ammo = value;
			( UI.Item( "item to use graph" ) as UIImage ).Image = m_ammoTexture[ (int)m_current_ammo ];
		}
	}

	/// <summary>
	/// Holds the pause mode in force before focus was lost, so it can be restored when focus
	/// returns.
	/// </summary>
	TimeGame.PauseMode mem_focus;
	void Start()
	{
		AdMobAndroidAdapter.Visible = true;
		CurrentAmmo = AmmoType.None;
		UI.Item( "bulle basse" ).enabled = false;
		Game.Instance.zik( /*lance:*/ true );
	}
	/// <summary>
	/// Lower-case name, so Unity does not call this itself as OnEnable; it runs only when invoked
	/// by name.
	/// </summary>
	void on_enable()
	{
		AdMobAndroidAdapter.Visible = true;
	}
	// ------------------------------------------------------------------------
	void OnApplicationFocus( bool f_focus )
	{
		if ( f_focus ) {
			// rétablit mode pause
			TimeGame.m_pause_mode = mem_focus;
		} else {
			// mémorise mode pause + force "pause hud"
			mem_focus = TimeGame.m_pause_mode;
			// Losing focus always forces the HUD pause, whatever mode was active before.
			TimeGame.m_pause_mode = TimeGame.PauseMode.pause_hud;
		}
	}
	/// <summary>
	/// Only touches the UI when the state actually changes, so calling it every time is cheap.
	/// </summary>
	public void update_revival_icon()
	{
		// les bonus revival sont actifs s'il y en a et qu'on peut les utiliser
		Stockage.Account account = Game.Instance.m_account;
		// The "bulle basse" button is shown only while the account holds at least one revival.
		if ( account.get_counter( "revival" ) > 0 ) {
			if ( CurrentAmmo != AmmoType.Revival ) {
				// force le hud bonus a etre abaissé
				UI.Item( "bulle basse" ).enabled = true;
				CurrentAmmo = AmmoType.Revival;
			}
		} else if ( CurrentAmmo != AmmoType.None ) {
			UI.Item( "bulle basse" ).enabled = false;
			CurrentAmmo = AmmoType.None;
		}
	}
	// -- Update --------------------------------------------------------------

	// <summary> essaie de s'assurer qu'on a au moins 60fps </summary>
	float fps_time;
	/// <summary>
	/// Frame count at the start of the current one-second window.
	/// </summary>
	int fps_frame = 0;
	/// <summary>
	/// Number of consecutive slow seconds; a good second resets it to zero.
	/// </summary>
	int fps_depassement = 0;
	bool f_lastgood = false;
	void Update()
	{
		// surveillance : elle ne coute que si compteur depasement non nul
		if ( Time.time - fps_time >= 1 ) {
			// Frames drawn during the last window; e.g. 601 to 661 gives 60.
			int td = Time.frameCount - fps_frame;
			fps_time = Time.time;
			fps_frame = Time.frameCount;

			// Scales the frame count by the vSync divider, e.g. 25 frames at vSyncCount 2 gives
			// 50, which is below 60 and counts as slow; no vSync (0) counts as a divider of 1.
			if ( td * Mathf.Max( 1, QualitySettings.vSyncCount ) < 60 ) {
				// cloison : 60 frames en dessous de 60fps
				if ( ++fps_depassement > 60 ) {

					// up vsync
					++ QualitySettings.vSyncCount;
					// Keeps the target rate in step with the divider: vSyncCount 2 gives 30, 3
					// gives 20.
					Application.targetFrameRate = 60 / QualitySettings.vSyncCount ;

					fps_depassement = 0;
				}
			} else {
				fps_depassement = 0;
			}
		}

		// bonus de revival
		if ( ( ! f_lastgood ) && ( Main.Instance.m_player.m_lastGoodSpline != null ) ) {
			// Latched so the revival icon is refreshed only once, the first time the player has a
			// last good spline.
			f_lastgood = true;

			update_revival_icon();

		}

		// Handles pause first; when it is released, the pressed buttons are not processed in the
		// same frame.
		UIRootItem page_eevents = GetComponent<UIRootItem>();
		foreach ( UIBaseItem bi in page_eevents.m_released ) {
			if ( bi.name == "pause" ) {
				bi.audio.Play();
				MenuPause.pause( true );
				return;
			}
		}

		foreach ( UIBaseItem bi in page_eevents.m_just_pressed ) {
			switch ( bi.name ) {

			// accepte bonus revival
			case "bulle basse": {

				// controle via account ( les compteurs ont une réalité serveur )
				Stockage.Account account = Game.Instance.m_account;
				// Checked again at press time, because the counter may have changed since the icon
				// was shown.
				int c = account.get_counter( "revival" );
				if ( c > 0 ) {

					// met a jour le nombre de bonus
					account.set_counter( "revival", c-1 );
					Game.Instance.m_account_dirty = true;

					// met a jour le graphisme
					update_revival_icon();

					// objectif : le player continue la survie ou la course ( le mode "game over" est déja lancé )
					// attention : il est possible que le joueur ne soit même pas mort et que là, on lui donne
					// un revival démasqué !
					Main.Instance.GetComponent<mode_interface>().resume();
					// Gives invulnerability after reviving so the player is not killed again
					// straight away.
					Main.Instance.m_player.m_invulnerability_counter = Globals.m_invulnerability_duration;
					Main.Instance.m_player.m_fx.Invincible.Emit = true;

					// cancel le "game over"
					Main.Instance.CancelInvoke( "GameOver" );

					// audio
					if ( bi.audio ){
						bi.audio.Play();
					}

					// termine
					return;
				}
			}
				// With no revival left, the press is ignored and the other pressed items are still
				// checked.
				break;

			// active invincibilité
			case "invincible":
				// Disabled so each bonus button can be used only once per run.
				bi.enabled = false;
				Main.Instance.m_player.SetInvinvible();

				// controle via account ( les compteurs ont une réalité serveur )
				Game.Instance.m_account.set_counter( "invincible", Game.Instance.m_account.get_counter( "invincible" ) - 1 );
				Game.Instance.m_account_dirty = true;

				// audio
				if ( bi.audio ) {
					bi.audio.Play();
				}
				// Only one bonus is consumed per frame, even if several buttons are pressed
				// together.
				return;

			// active 3x coin ratio
			case "boost coins hud":
				bi.enabled = false;
				// Fixed multiplier of 3, matching the "boost coins hud" button.
				Main.Instance.m_player.m_coinRatio = 3;

				// controle via account ( les compteurs ont une réalité serveur )
				Game.Instance.m_account.set_counter( "coin_booster", Game.Instance.m_account.get_counter( "coin_booster" ) - 1 );
				Game.Instance.m_account_dirty = true;

				// audio
				if ( bi.audio ) {
					bi.audio.Play();
				}
				return;

			// active 10 s
			case "bonus time gift hud":
				bi.enabled = false;
				// The gift mode gives 10 s while the race mode gives 5 s, and both draw on the
				// same "bonus_time" counter.
				Main.Instance.GetComponent<Timer>().AddTime( 10f );
				Game.Instance.m_account.set_counter( "bonus_time", Game.Instance.m_account.get_counter( "bonus_time" ) - 1 );
				Game.Instance.m_account_dirty = true;

				// audio
				if ( bi.audio ) {
					bi.audio.Play();
				}
				return;
			// active 5 s
			case "bonus time race hud":
				bi.enabled = false;
				Main.Instance.GetComponent<Timer>().AddTime( 5f );
				Game.Instance.m_account.set_counter( "bonus_time", Game.Instance.m_account.get_counter( "bonus_time" ) - 1 );
				Game.Instance.m_account_dirty = true;

				// audio
				if ( bi.audio ) {
					bi.audio.Play();
				}
				return;
			}
		}
	}
}
