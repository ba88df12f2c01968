/*
 * Universe-selection menu. When on_enable runs, it fills each planet's collected and possible star
 * counts and locks or unlocks its button from the account data. Each frame it reacts to a released
 * button, either going back or storing the chosen universe index and opening the level menu.
 */
using UnityEngine;
using System;

public class MenuUnivers : MonoBehaviour
{
	void on_enable()
	{
		if (Game.InstanceIfExists == null)
			return;

		setup_stars();
	}
	
	
	// Update is called once per frame
	void Update()
	{

		UIRootItem uiroot = gameObject.GetComponent<UIRootItem>();
		
		// The break after the switch means only the first released item is handled each frame.
		foreach (UIBaseItem item in uiroot.m_released)
		{
			switch (item.name)
			{
			case "back from universe":
				item.audio.Play();
				UI.GoBack(this);
				break;
				
			default:
			{
				item.audio.Play();
				// Any other released item is taken as a planet button with a one-based number:
				// "click planet 3" stores index 2. A name without that number makes int.Parse
				// throw.
				Game.Instance.m_id_univers = int.Parse(item.name.Replace("click planet ",string.Empty))-1;
				UI.GoPage("Level Menu",this);
				break;
			}
			}
			break;
		}

	}
	
	// set the name of the levels and the stars count to the right values
	void setup_stars()
	{
		// The bound is Length-1, so the last universe gets no counts or lock state set here.
		for (int i = 0; i < Game.Instance.m_world.universes.Length-1 ; i++)
		{
			UI.Item<UIText>("unlocked count "+(i+1)).m_text = compute_stars(i).ToString()+"/";
			UI.Item<UIText>("total count "+(i+1)).m_text = compute_possible_stars(i).ToString();

			if( Game.Instance.m_account.m_univers[i].m_unlocked )
			{
				UI.SubItem<UIBaseItem>(gameObject,"Cadenas "+(i+1)).enabled = false;
				UI.SubItem<UIBaseItem>(gameObject,"click planet "+(i+1)).enabled = true;
			}
			else
			{
				UI.SubItem<UIBaseItem>(gameObject,"Cadenas "+(i+1)).enabled = true;
				UI.SubItem<UIBaseItem>(gameObject,"click planet "+(i+1)).enabled = false;
			}
		}
	}
	
	int	compute_stars(int id_universe)
	{
		int	count = 0;
		Stockage.Universe univers = Game.Instance.m_account.m_univers[id_universe];
		// A locked universe always reports zero stars, whatever its levels hold.
		if (univers.m_unlocked)
		{
			foreach (Stockage.Level level in univers.m_levels)
			{
				count += level.m_stars;
			}
			return count;
		}
		return count;
	}
	int	compute_possible_stars(int id_universe)
	{
		// Each level counts for three possible stars.
		return Game.Instance.m_world.universes[id_universe].levels.Length * 3;
	}
}
