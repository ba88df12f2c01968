using System;
using UnityEngine;

/// <summary>
/// class to manage Menu Level
/// </summary>
public class MenuLevel : MonoBehaviour
{
	public Texture m_blackStar;
	public Texture m_goldStar;
	public Texture m_raceWood;
	public GameObject m_levelPrefab;
	
	private bool israce()
	{
		int iu = Game.Instance.m_id_univers;
		int il = Game.Instance.m_id_level;
		return Game.Instance.m_world.universes[iu].levels[il].type == Stockage.LevelType.race;
	}

	private void golevel()
	{
		// récupère la description du level à charger
		int iu = Game.Instance.m_id_univers;
		int il = Game.Instance.m_id_level;
		Stockage.LevelDefinition ld = Game.Instance.m_world.universes[iu].levels[il];

		// construit le nom du level à charger
		string lb = ld.name;

		// fonctionne ?
		if ( string.IsNullOrEmpty( lb ) ) {
			// Fallback scene name built from the indices, e.g. universe 1, level 4, race gives
			// "001_004_r".
			lb = string.Format( "{0:000}_{1:000}", iu, il ) + ( ld.type == Stockage.LevelType.artifact ? "_g" : "_r" );
		}

		// le level n'a pas de replay asocié
		Game.Instance.m_other_replay = null;

		// lance !
		Game.Instance.load_level( lb );
	}

	void Update()
	{
		UIRootItem root = gameObject.GetComponent<UIRootItem>();
		foreach ( UIBaseItem bi in root.m_released ) {
			switch ( bi.name ) {
			case "Back level":
				bi.audio.Play();
				UI.GoBack( this );
				break;
			default:
				// Buttons are named "level" plus a 1-based number, so "level3" selects index 2.
				if ( bi.name.StartsWith( "level" ) ) {
					int index_of_level = int.Parse( bi.name.Substring( 5 ) ) - 1;
					Game.Instance.m_id_level = index_of_level;
					bi.audio.Play();
					golevel();
				}
				break;
			}
			// Only the first released item is handled in each frame.
			break;
		}
	}

	void on_enable()
	{
		if ( Game.InstanceIfExists == null ) {
			return;
		}

		// close popup
		( UI.SubItem<UIBaseItem>( gameObject, "PopUpGhost" ) ).enabled = false;

		// universe name
		UI.Item<UIText>( "titre levels" ).m_text = Game.Instance.m_world.universes[Game.Instance.m_id_univers].name.ToUpper();

		// level buildup
		GameObject go_app = GameObject.Find( "slider levels" );
		UISlidingPanel app = go_app.GetComponent<UISlidingPanel>();
		app.clear();

		// écartement entre les levels
		float i = 0;
		float j = 0;
		// Counts 3 possible stars for every level, locked or not.
		int count = 0;
		int stars = 0;

		int iu = Game.Instance.m_id_univers;		// indexe dans la description du univers
		Stockage.UniversDefinition ud = Game.Instance.m_world.universes[iu];
		Stockage.Universe ua = Game.Instance.m_account.m_univers[iu];
		for ( int il = 0; il < ud.levels.Length; ++il ) {	// indexe dans la description du univers
			Stockage.LevelDefinition ld = ud.levels[il];
			Stockage.Level la = ua.m_levels[il];
			if ( la.m_unlocked ) {

				// instancie
				GameObject lo = ( GameObject )Instantiate( m_levelPrefab );
				lo.transform.parent = go_app.transform;
				lo.name = "level" + ( 1 + il ).ToString();

				// change l'icon de fond en fonction du type de level
				if ( ld.type == Stockage.LevelType.race ) {
					UI.SubItem<UIImage>( lo, "PlancheBois" ).Image = m_raceWood;
				}

				// numero de level
				UI.SubItem<UIText>( lo, "Level Id number" ).m_text = ( 1 + il ).ToString();

				// les 3 étoiles
				UI.SubItem<UIImage>( lo, "Etoile1" ).Image = ( la.m_stars >= 1 ? m_goldStar : m_blackStar );
				UI.SubItem<UIImage>( lo, "Etoile2" ).Image = ( la.m_stars >= 2 ? m_goldStar : m_blackStar );
				UI.SubItem<UIImage>( lo, "Etoile3" ).Image = ( la.m_stars >= 3 ? m_goldStar : m_blackStar );

				// positionne
				i = 150 + ( il % 4 ) * 190;
				j = 128 + ( il / 4 ) * 100;
				lo.GetComponent<UIArea>().m_localCoord = new Vector2( i, j );

				// comptage étoile total actuel
				stars += la.m_stars;
			}
			// comptage étoile total potentiel
			count += 3;
		}
		UI.Item<UIText>( "total level count" ).m_text = count.ToString();
		UI.Item<UIText>( "unlocked level count" ).m_text = stars.ToString()+"/";

		// fixe hauteur zone de défilement en tenant compte de la carte retour
		j += 200;
		app.m_h = ( int )j;

		// si inférieur à la fenêtre de bliotheque, on fait coller le contenu de la fenêtre de biliotheque
		// au haut de la fenêtre ( pour éviter un éffet de bord indésirable )
		UIClippedArea uca = app.transform.parent.GetComponent<UIClippedArea>();
		// A negative offset keeps the content pinned to the top when it is taller than the
		// clipping area; shorter content sits at 0.
		app.m_localCoord.y = Mathf.Min( 0, uca.m_h - app.m_h );

		// mise à jour du sliding panel
		app.rebuild_list();

		// force recalcul
		UI.Page( "Level Menu" ).SetDirtyCoord( true );
		UI.Page( "Level Menu" ).SetDirtyContent( true );
	}
}
