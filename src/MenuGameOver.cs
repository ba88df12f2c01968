/*
 * Runs the game-over screen. On each enable it shows the stored best score for the level just
 * played and shows the ad banner. It also starts a repeating pulse on the shop button, which
 * on_disable stops. Update sends released buttons to the shop, a scene reload, the menu level or
 * the social panel.
 */
using UnityEngine;


/// <summary>
/// class to manage Menu GameOver
/// </summary>
public class MenuGameOver : MonoBehaviour
{

	void Start()
	{
		UI.check_loaded( "Shop Choice Menu" );
		UI.check_loaded( "Shop Menu" );
		Game.Create();
	}
	void on_enable()
	{
		uint highest = 0;
		// Both ids are checked against the world definition before the account is indexed;
		// otherwise highest stays 0.
		if ( Game.InstanceIfExists ) {
			int iu = Game.Instance.m_id_univers;
			int il = Game.Instance.m_id_level;
			// si la partie est legal, on ajoute les informations de l'univers/level de la partie
			if ( ( iu >= 0 ) && ( iu < Game.Instance.m_world.universes.Length ) &&
				( il >= 0 ) && ( il < Game.Instance.m_world.universes[iu].levels.Length ) ) {
				highest = Game.Instance.m_account.m_univers[iu].m_levels[il].m_score;
			}
		}
		// The zero section of the format prints "NONE" when there is no score; 12345 prints with a
		// group separator, as "12,345".
		UI.Item<UIText>( "HighestScoreGameOver" ).m_text = string.Format( "{0:#,#;NONE;NONE}", highest );

		AdMobAndroidAdapter.Visible = true;
		// The first pulse fires at once, then every 1.5 seconds until on_disable cancels it.
		InvokeRepeating( "pop_button", 0.0f, 1.5f );
	}
	void on_disable()
	{
		CancelInvoke( "pop_button" );
	}
	void pop_button()
	{
		UI.Item( "shopGameOver" ).pulse_up( 0.15f );
	}
	void Update()
	{
		UIRootItem root = gameObject.GetComponent<UIRootItem>();
		foreach ( UIBaseItem bi in root.m_released ) {
			switch ( bi.name ) {
			case "shopGameOver":
				UI.GoPage( "Shop Choice Menu", this );
				break;
			case "restartGameOver":
				Application.LoadLevel( Application.loadedLevelName );
				break;
			case "quitGameOver":
				Game.Instance.load_level( "Menus en" );
				break;
			case "papayaGameOver":
				PPY.ShowSocial( PPY.UI_HOME );
				break;
			default:
				continue;
			}
			break;
		}
	}
}
