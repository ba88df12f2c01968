using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// class to display Credits
///    Le menu affiche les noms des auteurs et intervenants du jeu.
///    C'est une simple fenêtre qui va faire défiler les noms par petit groupe avec un
///    fondu entrant puis sortant successivement.
/// </summary>
public class MenuGreetings : MonoBehaviour
{
	public UIText[] m_lines;

	/// <summary>
	/// Steps run in order; after next the cycle loops back to charge, and none is only the starting
	/// state.
	/// </summary>
	private enum en_step {
		none,
		charge,
		fadein,
		display,
		fadeout,
		next
	}

	// contenu des differents paragraphes
	string[] c_messages = {
		"LANDARIX STUDIO",
		">>",
		"EXECUTIVE PRODUCER",
		"ALEX MARTIN",
		string.Empty,
		"GAME DESIGNERS",
		"PAUL BERNARD",
		"LUCAS PETIT",
		">>",
		"LEAD PROGRAMMER",
		"MARC DUBOIS",
		string.Empty,
		"ADDITIONAL TOOL PROGRAMMER",
		"HUGO LEROY",
		">>",
		"ART DIRECTOR",
		"THOMAS MOREAU",
		">>",
		"3D ARTISTS",
		"NICOLAS FAURE",
		"THOMAS MOREAU",
		">>",
		"ANIMATORS",
		"ANTOINE ROUX",
		"NICOLAS FAURE",
		">>",
		"MUSIC & SOUNDS",
		"DAVID LAMBERT",
		">>",
		"THANKS",
		"PAPAYA MOBILE",
		"JAMES WILSON",
		"PETER HALL",
		"NORTHWIND GAMES"
	};

	List<List<string>> messages = new List<List<string>>();

	void Awake()
	{
		// découpe en paragraphes du message, selon les ">>"
		List<string> list_current = new List<string>();
		// Splits the credits on ">>": each group becomes one paragraph, and an empty string marks
		// that the next line is a title.
		foreach ( string news in c_messages ) {
			if ( news == ">>" ) {
				messages.Add( list_current );
				list_current = new List<string>();
			} else {
				list_current.Add( news );
			}
		}
		// ajoute le dernier
		messages.Add( list_current );
	}

	/// <summary>
	/// Seconds spent in each fade, in and out.
	/// </summary>
	public float m_FadeTime = 1.0f;
	public float m_DisplayTime = 1.0f;

	int m_paragraph;
	en_step m_step;
	float m_time_limit;
	float m_time;
	void Start()
	{
		m_paragraph = 0;
		m_step = en_step.none;
		m_time_limit = 0.0f;
		m_time = 0.0f;
	}
	void step_change()
	{
		if ( m_step == en_step.next ) {
			m_step = en_step.charge;
		} else {
			// Moves to the next enum value, so the declaration order defines the sequence.
			m_step = ( en_step )( ( int )m_step + 1 );
		}
		m_time = 0.0f;
		step_enter();
	}
	void step_enter()
	{
		switch ( m_step ) {
		case en_step.charge:   // remplissage des textes
			arrange_display();
			m_time_limit = 0.0f;
			break;
		case en_step.fadein:  // apparition en fondu
			m_time_limit = m_FadeTime;
			break;
		case en_step.display: // paragraphe actif
			m_time_limit = m_DisplayTime;
			break;
		case en_step.fadeout: // disparition en fondu
			m_time_limit = m_FadeTime;
			break;
		case en_step.next:    // nouveau paragraphe
			m_time_limit = 0.0f;
			m_paragraph++;
			if ( m_paragraph >= messages.Count ) {
				m_paragraph = 0;
			}
			break;
		}
	}
	void step_do()
	{
		float u = 0.0f;
		// Zero-length steps keep u at 0 and so avoid dividing by zero.
		if ( m_time_limit > 0.0f ) {
			u = m_time / m_time_limit;
		}
		switch ( m_step ) {
		case en_step.charge:   // remplissage des textes
			break;
		case en_step.fadein:  // apparition en fondu
			foreach ( UIText text in m_lines ) {
				text.m_color.a = u;
			}
			break;
		case en_step.display: // paragraphe actif
			break;
		case en_step.fadeout: // disparition en fondu
			foreach ( UIText text in m_lines ) {
				text.m_color.a = 1 - u;
			}
			break;
		case en_step.next:    // nouveau paragraphe
			break;
		}

		m_time += Time.smoothDeltaTime;
		// The step only ends once the time is strictly greater, so even zero-length steps last one
		// frame.
		if ( m_time > m_time_limit ) {
			step_change();
		}
	}
	void Update()
	{
		// si désactivé : réinitialise l'état
		if ( ! UI.Item( "Credits Menu" ).enabled ) {
			// Resets to the none state while hidden, so reopening the credits starts again at the
			// first paragraph.
			Start();
			return;
		}

		// fonctionne
		step_do();
	}
	void arrange_display()
	{
		// récupère le paragraphe
		List<string> current = messages[ m_paragraph ];

		// vide les textes
		foreach ( UIText text in m_lines ) {
			text.m_text = string.Empty;
		}
		// Both colours start with alpha 0 so the text stays invisible until the fade in.
		Color title_color = new Color( 1.0f, 0.8f, 0.0f, 0.0f );
		Color nom_color = new Color( 1.0f, 1.0f, 1.0f, 0.0f );

		// remplit avec le paragraphe
		Color ucolor = title_color;
		// Centres the paragraph vertically; e.g. 7 lines and 3 names start at row 2. A paragraph
		// longer than m_lines would run out of range.
		int row = ( m_lines.Length - current.Count ) / 2;
		foreach ( string news in current ) {
			m_lines[row].m_text = news;
			m_lines[row].m_color = ucolor;

			// The first line and any line after an empty one use the title colour; all others use
			// the name colour.
			ucolor = ( news == string.Empty ) ? title_color : nom_color;
			++row;
		}
	}
}
