using UnityEngine;

public class MenuAchievement : MonoBehaviour
{
	public UnityEngine.Texture m_locked_icon;
	public UISlidingPanel m_slider;
	public GameObject m_template;
	public AchievementData m_data;

	void Start()
	{
		// mémorise achievements déjà obtenus
		if ( Game.InstanceIfExists != null ) {
			Stockage.Account account = Game.Instance.m_account;
			// Account slot n+1 matches data entry n, since slot 0 is skipped, so the count is one
			// below the account array length.
			int c = Mathf.Min( m_data.achievements.Length, account.m_achievement.Length - 1);
			for ( int n = 0; n < c; ++n ) {
				m_data.achievements[n].unlock = ( account.m_achievement[n + 1] != Stockage.AchievementState.todo );
			}
		}

		// construit le template
		build_graphics( m_data.achievements );
	}
	void build_graphics( MyPPYAchievement[] achievements )
	{
		// remets à zero les fils : objectif, mise à jour
		m_slider.transform.DetachChildren();

		// remplit la zone de texte
		int h = 0;
		foreach ( MyPPYAchievement achievement in achievements ) {
			// controle achievement secret
			bool f_secret = ( achievement.secret && ( ! achievement.unlock ) );

			// crée un nouveau template
			GameObject template = Instantiate( m_template ) as GameObject;
			template.transform.parent = m_slider.transform;

			// positionne le template
			UIArea area = template.GetComponent<UIArea>();
			UIText title = UI.SubItem<UIText>( template, "titre" );
			UIText description = UI.SubItem<UIText>( template, "description" );
			UIImage icon = UI.SubItem<UIImage>( template, "icon" );

			// Rows are stacked top to bottom; h holds the running height and becomes the panel
			// height.
			area.m_localCoord.y = h;
			h += area.m_h;

			// renseigne texte
			title.m_text = achievement.title.ToUpperInvariant();
			description.m_text = ( f_secret ? string.Empty : achievement.description );

			// renseigne icon
			icon.Image = ( achievement.unlock ? m_data.icons[ achievement.id - 1 ] : m_locked_icon );
		}

		// met a jour hauteur zone de défilement
		m_slider.m_h = h;
	}
}
