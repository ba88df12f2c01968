/*
 * Runs the character selection overlay on the home page. While the overlay is hidden, Update only
 * sets f_rebuild_pane; on the first visible frame it reads the selected character from the account
 * and rebuilds the panel, one tile per entry of m_perso_unlocking_order. After that it handles
 * released home page items whose names contain "perso". The arrows cycle the current character's
 * skin through its unlocked skins, and tapping an icon moves the selection. Each change is written
 * to the account and sets m_account_dirty. A tile's arrows are enabled only when that tile is
 * selected and another unlocked skin exists in that direction.
 */
using UnityEngine;

public class MenuPerso : MonoBehaviour
{
	public OnePersoUI[] m_perso_infos;
	public GameObject	m_SlidingPanel;
	public GameObject	m_PersoTemplate;
	
	/// <summary>
	/// Stays -1 until the first rebuild; after that it indexes m_perso_infos and m_perso_settings.
	/// </summary>
	int current_perso = -1;
	bool f_rebuild_pane = true;
	
	void Update()
	{
		if(UI.Item("SelectPerso Menu").enabled == false)
		{
			f_rebuild_pane=true;
			return;
		}
		if(f_rebuild_pane)
		{
			current_perso = Game.Instance.m_account.m_selected_perso;
			build_perso_pane();
			f_rebuild_pane=false;
		}
		// les infos
		UIRootItem rootItem = UI.Page("Home Menu");
		foreach(UIBaseItem item in rootItem.m_released)
		{
			// Only items with "perso" in their name belong to this overlay; the other home page
			// buttons are left to MenuMain.
			if(!item.name.Contains("perso")) continue;
			
			bool f_update = false;
			
			switch(item.name)
			{
			case "click gauche perso":
				{
					// The arrows act on current_perso; only the selected tile has its arrows
					// enabled, so this is the tile that was clicked.
					Stockage.PersoState perso = Game.Instance.m_account.m_perso_settings[current_perso];
					perso.m_current_skin = previous_skin(current_perso, perso.m_current_skin);
					Game.Instance.m_account_dirty=true;
					f_update = true;
				}
				break;
			case "click droite perso":
				{
					Stockage.PersoState perso = Game.Instance.m_account.m_perso_settings[current_perso];
					perso.m_current_skin = next_skin(current_perso, perso.m_current_skin);
					Game.Instance.m_account_dirty=true;
					f_update = true;
				}
				break;
			case "Icone perso":
				{
					// The old tile is cleared first, hiding its highlight and arrows, before
					// current_perso changes.
					set_selected(current_perso, false);
					string new_number = item.transform.parent.name;
					// Tiles are named "perso " plus the 1-based index, so "perso 3" gives index 2.
					current_perso = int.Parse(new_number.Replace("perso ", string.Empty))-1;
					Game.Instance.m_account.m_selected_perso = current_perso;
					Game.Instance.m_account_dirty = true;
					f_update = true;
				}
				break;
			}
			
			if(f_update)
			{
				// The refreshed tile is the clicked item's parent, which after an icon tap is the
				// newly selected tile.
				GameObject persoItem = item.transform.parent.gameObject;
				OnePersoUI uiinfo = m_perso_infos[current_perso];
				int current_skin = Game.Instance.m_account.m_perso_settings[current_perso].m_current_skin;

				UI.SubItem<UIImage>(persoItem, "select perso").enabled = true;
				UI.SubItem<UIImage>(persoItem, "Icone perso").Image = uiinfo.skins[current_skin];
				UI.SubItem<UIArea>(persoItem, "click gauche perso").enabled = test_exists_previous(current_perso, current_skin);
				UI.SubItem<UIArea>(persoItem, "click droite perso").enabled = test_exists_next(current_perso, current_skin);
			}
		}
		
	}
	
	void set_selected(int idperso, bool f_selected)
	{
		if(idperso >= 0 && idperso < m_perso_infos.Length)
		{
			int current_skin = Game.Instance.m_account.m_perso_settings[idperso].m_current_skin;
			
			UIArea uiarea = UI.SubItem<UIArea>(m_SlidingPanel, "perso " + (idperso+1).ToString());
			GameObject persoItem = uiarea.gameObject;
			UI.SubItem<UIImage>(persoItem, "select perso").enabled = f_selected;
			UI.SubItem<UIArea>(persoItem, "click gauche perso").enabled = f_selected && test_exists_previous(idperso, current_skin);
			UI.SubItem<UIArea>(persoItem, "click droite perso").enabled = f_selected && test_exists_next(idperso, current_skin);
			
			uiarea.SetDirtyCoord();
		}
	}
	
	bool test_exists_previous(int idperso, int idskin)
	{
		// previous_skin returns idskin itself when it finds nothing, so a different result means
		// an earlier unlocked skin exists.
		return previous_skin(idperso, idskin) != idskin;		
	}
	bool test_exists_next(int idperso, int idskin)
	{
		return next_skin(idperso, idskin) != idskin;		
	}
	
	int previous_skin(int idperso, int idskin)
	{
		Stockage.PersoState perso = Game.Instance.m_account.m_perso_settings[idperso];
		// Searches down from idskin - 1 to 0 within three skin slots. For example, with unlocked
		// [true, false, true] and idskin 2, it tests 1 (locked) and then 0, and returns 0.
		for(int i=idskin-1; i>=0 && i<3; --i)
		{
			if(perso.m_unlocked[i]) return i;
		}
		return idskin;
	}
	int next_skin(int idperso, int idskin)
	{
		Stockage.PersoState perso = Game.Instance.m_account.m_perso_settings[idperso];
		// With the same flags and idskin 0 it tests 1 and then 2, and returns 2; from 2 the loop
		// ends at once and returns 2, so the right arrow is hidden.
		for(int i=idskin+1; i>=0 && i<3; ++i)
		{
			if(perso.m_unlocked[i]) return i;
		}
		return idskin;
	}

	void build_perso_pane()
    {
		UISlidingPanel panel = m_SlidingPanel.GetComponent<UISlidingPanel>();
		if(panel == null) return;
		panel.clear();
		
		float x = 0;
		float y = 0;
		float h = 0;
		
		Stockage.Account acc = Game.Instance.m_account;
		
		foreach(int cindex in acc.m_perso_unlocking_order)
		{
			OnePersoUI uiinfo = m_perso_infos[cindex];
			Stockage.PersoState cstate = acc.m_perso_settings[cindex];
			int current_skin = cstate.m_current_skin;
			
            GameObject item = (GameObject)Object.Instantiate(m_PersoTemplate);
            item.name = "perso " + (cindex+1).ToString();
            item.transform.parent = m_SlidingPanel.transform;
			
	        UIArea uiarea = item.GetComponent<UIArea>();
			uiarea.m_localCoord = new Vector2(x,y);
			// Tiles fill a row left to right and wrap when another tile would pass the panel
			// width. With a 600 wide panel and 200 wide tiles, x takes 0, 200 and 400; after the
			// third tile x reaches 600, and 600 + 200 > 600 starts a new row.
			x += uiarea.m_w;
			h = uiarea.m_h;
			
			if(x + uiarea.m_w > panel.m_w)
			{
				x = 0;
				y += uiarea.m_h;
			}
			
			// les sous trucs
			UI.SubItem<UIImage>(item, "select perso").enabled = current_perso == cindex;
			UI.SubItem<UIImage>(item, "Icone perso").Image = uiinfo.skins[current_skin];
			UI.SubItem<UIArea>(item, "click gauche perso").enabled = current_perso == cindex && test_exists_previous(cindex, current_skin);
			UI.SubItem<UIArea>(item, "click droite perso").enabled = current_perso == cindex && test_exists_next(cindex, current_skin);
			
        }
		
		
		// When the last tile triggered a wrap, y already includes the next row, so three 200 wide
		// tiles in 600 give a height of 2h.
		panel.m_h = Mathf.CeilToInt(y+h);
		panel.SetDirtyContent();
		
	}
}
