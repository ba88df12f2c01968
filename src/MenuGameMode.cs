/*
 * Runs the game mode menu. On enable it hides the ad banner and fills a star tally: earned stars
 * come from the account, and the maximum from the world definition at three per level. Each frame
 * Update reads the released buttons, sets Game.Instance.m_id_mode and moves to the matching page.
 */
using UnityEngine;

/// <summary>
/// class to manage Menu GameMode
/// </summary>
public class MenuGameMode : MonoBehaviour
{
	void on_enable()
	{
		AdMobAndroidAdapter.Visible = false;
		// The Game object may not exist yet, and setup_stars reads both its account and its world.
		if ( Game.InstanceIfExists == null ) {
			return;
		}
		setup_stars();
	}
	void Update()
	{
		UIRootItem root = gameObject.GetComponent<UIRootItem>();
		foreach ( UIBaseItem bi in root.m_released ) {
			switch ( bi.name ) {
			case "back from game mode":
				Game.Instance.m_id_mode = Game.Mode.none;
				UI.GoBack( this );
				break;
			case "click mode 1":
				Game.Instance.m_id_mode = Game.Mode.univers;
				UI.GoPage( "Universe Menu", this );
				break;
			case "click mode 2":
				Game.Instance.m_id_mode = Game.Mode.races;
				UI.GoPage( "Race Menu", this );
				break;
			default:
				// Unknown items are skipped, and the break after the switch stops the loop at the
				// first handled button, so only one page change happens per frame.
				continue;
			}
			break;
		}
	}

	void setup_stars()
	{
		int stars = 0;
		int max_stars = 0;
		// The bound is Length - 1, so the last universe in the world definition is counted in
		// neither total.
		for ( int id_universe = 0; id_universe < Game.Instance.m_world.universes.Length - 1; id_universe++ ) {
			stars += compute_stars(id_universe);
			max_stars += compute_possible_stars( id_universe );
		}
		UI.Item<UIText>("unlocked count world").m_text = stars.ToString() + "/";
		UI.Item<UIText>("total count world").m_text = max_stars.ToString();
	}

	int compute_stars( int id_universe )
	{
		int stars = 0;
		Stockage.Universe universe = Game.Instance.m_account.m_univers[id_universe];
		// A locked universe adds no earned stars but still adds to the maximum.
		if ( universe.m_unlocked ) {
			foreach ( Stockage.Level level in universe.m_levels ) {
				stars += level.m_stars;
			}
		}
		return stars;
	}

	int compute_possible_stars( int id_universe )
	{
		// For example, 12 levels give a maximum of 36.
		return Game.Instance.m_world.universes[id_universe].levels.Length * 3;
	}
}
