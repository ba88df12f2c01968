/*
 * Sets up and drives the main menu. Start creates the shared Game and applies the saved mute flag
 * to the global volume and to the two music icons. It then hides the three overlay panels, shows
 * the coin balance and opens the home page; on_enable repeats the audio and coin refresh when the
 * menu is shown again. Update handles released buttons: two of them leave for other pages, others
 * switch overlays, and the music toggles write m_mute and set m_account_dirty.
 */
using System;
using UnityEngine;

/// <summary>
/// class to manage the Menu Main
/// </summary>
public class MenuMain : MonoBehaviour
{
	void Start()
	{
		// Must come first, since every later line reads Game.Instance.
		Game.Create();

		/// music
		AudioListener.volume = Game.Instance.m_account.m_mute ? 0 : 1;
		UI.Item( "musique" ).enabled = ! Game.Instance.m_account.m_mute;
		UI.Item( "musiqueOFF" ).enabled = Game.Instance.m_account.m_mute;

		/// achievement and credit menu deactivation
		UI.Item( "Achievement Menu" ).enabled = false;
		UI.Item( "Credits Menu" ).enabled = false;
		UI.Item( "SelectPerso Menu" ).enabled = false;

		/// init money
		UI.Item<UIText>( "argent-dynamique" ).m_text = string.Format( "{0:#,#;0;0}", Game.Instance.m_account.m_coins );

		// FIRST PAGE
		UI.GoPage( "Home Menu" );

		// maybe display some promo :o)
		if ( UnityEngine.Random.Range( 0, 10 ) == 0 ) {
			// Random.Range with ints excludes the upper bound, so this draws 0 to 9 and fires
			// about one time in ten.
			Game.Instance.recommend();
		}
	}
	// called when a disabled instance is enabled.
	// - disable -> enable -> Awake(déjà connu), OnEnable, Start
	void on_enable()
	{
		AdMobAndroidAdapter.Visible = false;
		// Without a Game instance the account-based refresh below can't run.
		if ( Game.InstanceIfExists == null ) {
			return;
		}

		/// music
		AudioListener.volume = Game.Instance.m_account.m_mute ? 0 : 1;
		UI.Item( "musique" ).enabled = ( ! Game.Instance.m_account.m_mute );
		UI.Item( "musiqueOFF" ).enabled = Game.Instance.m_account.m_mute;
		Game.Instance.zik( /*lance:*/ false );

		// update account coins
		UI.Item<UIText>( "argent-dynamique" ).m_text = string.Format( "{0:#,#;0;0}", Game.Instance.m_account.m_coins );

		// FIRST PAGE
		UI.GoPage( "Home Menu" );
	}
	void Update()
	{
		UIRootItem root = gameObject.GetComponent<UIRootItem>();
		// Play and shop return at once, but the other cases break only out of the switch, so later
		// released items in the same frame are still handled.
		foreach ( UIBaseItem bi in root.m_released ) {
			Debug.Log( "clik on -" + bi.name + "-" );
			switch ( bi.name ) {
			case "play":
				bi.audio.Play();
				UI.GoPage( "Game Mode Menu", this );
				return;
			case "shop":
				bi.audio.Play();
				UI.GoPage( "Shop Choice Menu", this );
				return;
			case "achievements":
				bi.audio.Play();
				// The three overlay-open buttons each enable one panel and disable the other two,
				// so at most one of them shows after any of these clicks.
				UI.Item( "Credits Menu" ).enabled = false;
				UI.Item( "Achievement Menu" ).enabled = true;
				UI.Item( "SelectPerso Menu" ).enabled = false;
				break;
			case "credits":
				bi.audio.Play();
				UI.Item( "Credits Menu" ).enabled = true;
				UI.Item( "Achievement Menu" ).enabled = false;
				UI.Item( "SelectPerso Menu" ).enabled = false;
				break;
			case "perso":
				bi.audio.Play();
				UI.Item( "Credits Menu" ).enabled = false;
				UI.Item( "Achievement Menu" ).enabled = false;
				UI.Item( "SelectPerso Menu" ).enabled = true;
				break;
			case "Croix achievement":
				bi.audio.Play();
				UI.Item( "Achievement Menu" ).enabled = false;
				break;
			case "Croix credits":
				bi.audio.Play();
				UI.Item( "Credits Menu" ).enabled = false;
				break;
			case "Croix perso":
				bi.audio.Play();
				UI.Item( "SelectPerso Menu" ).enabled = false;
				break;
			case "musique":
				// Muting plays no click sound; the unmute case plays its sound only after the
				// volume is back at 1.
				UI.Item( "musique" ).enabled = false;
				UI.Item( "musiqueOFF" ).enabled = true;
				AudioListener.volume = 0;
				Game.Instance.m_account.m_mute = true;
				Game.Instance.m_account_dirty = true;
				break;
			case "musiqueOFF":
				UI.Item( "musique" ).enabled = true;
				UI.Item( "musiqueOFF" ).enabled = false;
				AudioListener.volume = 1;
				bi.audio.Play();
				Game.Instance.m_account.m_mute = false;
				Game.Instance.m_account_dirty = true;
				break;
			case "papaya":
				bi.audio.Play();
				PPY.ShowSocial( PPY.UI_HOME );
				break;
			case "more games":
				AppFlood.showPanel( AppFlood.CrossPromotionConfig.PANEL_BOTTOM );
				break;
			default:
				break;

			}
		}
	}
}
