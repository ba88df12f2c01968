/*
 * Builds and runs the shop page: a sliding list of catalogue goods grouped under one header per
 * category, with each entry collapsed until it is tapped. build_catalogue creates the headers and
 * entries, fill_entry and close_entry set each entry's content, and update_positions restacks
 * everything after open_entry changes an entry's height. The buy button sends a purchase request
 * to ServerSimulation, and the answer comes back through the ev_achat event to HandleAchat.
 * HandleAchat applies the returned orders to the account and rebuilds the list. m_category_filter
 * limits the list to one category, and m_opened_entry tracks the single expanded entry.
 */
using UnityEngine;


public class MenuShop : MonoBehaviour
{
	public GameObject m_PrefabEnteteFirst;
	public GameObject m_PrefabEnteteNext;
	public GameObject m_PrefabEntry43;
	public GameObject m_PrefabEntry169;
	public Texture[] m_ShopIcons;
	
	protected GameObject m_opened_entry;
	/// <summary>
	/// Max means no filter, so every category from Utilities to GetCoins is listed.
	/// </summary>
	internal Catalogue.Category m_category_filter = Catalogue.Category.Max;
	
	// Use this for initialization
	void Start ()
	{
		// Subscribed here and removed in OnDestroy, so purchase results are handled for as long as
		// the component lives.
		ServerSimulation.Instance.ev_achat += this.HandleAchat;
		build_catalogue();
	}

	void OnDestroy()
	{
		ServerSimulation.Instance.ev_achat -= this.HandleAchat;
	}

	// convertit le nom d'un perso en id
	static int get_perso_id(string personame)
	{
		for(int i=0; i<Game.m_persoNames.Length; ++i)
		{
			if(Game.m_persoNames[i] == personame) return i;
		}
		return -1;
	}
	
	
	// au retour de la requete d'achat
	//   appliquer le résultat de l'achat (bSuccess, commande)
	//   commande : liste d'ordres séparés par ';'
	//
	//   les types d'ordres :
	//   "conso YYY XXX": ajouter "XXX" au compteur "YYY"
	//   "perso ZZZ": deverouiller le personnage "ZZZ"
	//   "skin ZZZ NN": deverouiller le skin "NN" du personnage "ZZZ"
	//   "coins XXX": fixer le nombre de pieces du compte à "XXX"
	//   "product XXX": le joueur a acheté le produit "XXX"
	//
	//   mettre à jour le compte
	//   reconstruire l'affichage de la boutique
	void HandleAchat (bool bSuccess, string commande)
	{
		// A failed purchase changes nothing: there is no account update and no rebuild.
		if(!bSuccess) return;
		
		// décomposer la commande
		string[] commands = commande.Split(new char[]{';'});
	
		// pour chaque commande individuelle
		foreach(string one_command in commands)
		{
			// la déconposer en tokens
			string[] tokens = one_command.Split(new char[]{' '});
			
			// le premier token identifie l'ordre reçu
			int perso_id;
			// Each order is split on single spaces, so tokens[1] and tokens[2] are its arguments.
			switch(tokens[0])
			{
			case "conso":
				{
					// The amount is added to the stored counter. For example, "conso idX 5" with a
					// counter of 3 for idX leaves the counter at 8.
					int conso = int.Parse(tokens[2]);
					Game.Instance.m_account.set_counter(tokens[1], conso + Game.Instance.m_account.get_counter(tokens[1]));
					break;
				}
				
			case "perso":
				{
					// déverouiller un personnage
					perso_id = get_perso_id(tokens[1]);
					// Unlocking a character also unlocks its skin 0.
					Game.Instance.m_account.unlock_perso(perso_id);
					Game.Instance.m_account.m_perso_settings[perso_id].m_unlocked[0] = true;
					break;
				}
			
			case "skin":
				{
					// débloquer un skin
					perso_id = get_perso_id(tokens[1]);
					int numskin = int.Parse(tokens[2]);
					Game.Instance.m_account.m_perso_settings[perso_id].m_unlocked[numskin] = true;
					break;
				}
				
			case "coins":
				{
					// changer le nombre de pieces du compte
					Game.Instance.m_account.m_coins = uint.Parse(tokens[1]);
					break;
				}
				
			case "product": 
				{
					// un produit a été acheté
					Game.Instance.m_account.set_marker(tokens[1]);
					break;
				}
				
			default: Debug.LogError("message non supporté : " + tokens[0]); break;
			}
		
		}
			
		// marquer un achat
		Game.Instance.achievement(8);
		Game.Instance.check_achievements();
		
		// reconstruire
		Game.Instance.m_account_dirty=true;
		// The list is rebuilt from new entry objects, so the reference to the expanded entry is
		// dropped first.
		m_opened_entry = null;
		build_catalogue();
	}

	void on_enable()
	{
		build_catalogue();
	}
	
	// Update is called once per frame
	void Update ()
	{
		UIRootItem rootItem = gameObject.GetComponent<UIRootItem>();
		foreach(UIBaseItem item in rootItem.m_released)
		{
			switch(item.name)
			{
			case "Back shop":
				item.audio.Play();
				UI.GoBack(this);
				return;
				
			case "shop buy":
			{
				// The opened entry's name is the good's product code, set by fill_entry. A
				// non-consumable that is already bought sends no request, while a consumable
				// always does. The request carries the current coin count and the currency flag.
				Catalogue.Good good = find_good(m_opened_entry.name);
				if(good != null)
				{
	  				item.audio.Play();
					Debug.Log("achat de " + m_opened_entry.name);
					if(!good.consommable && !check_purchased(good))
					{
						ServerSimulation.Instance.achat((int)Game.Instance.m_account.m_coins, good.productcode, good.currencyPapaya);
                	}
					else if(good.consommable)
					{
						ServerSimulation.Instance.achat((int)Game.Instance.m_account.m_coins, good.productcode, good.currencyPapaya);
					}
				}
				else
				{
					Debug.LogError("product unknown :" + m_opened_entry.name);
				}
				break;
			}
				
			case "clicker":
				// Tapping a collapsed entry pulses its price and expands the entry. Positions are
				// then restacked because the entry's height has grown.
				UIBaseItem price = UI.SubItem<UIBaseItem>(item.transform.parent.gameObject, "shop price");
				price.pulse();
				price.audio.Play();
				open_entry(item.transform.parent.gameObject);
				update_positions();
				break;
				
			case "shop price":
				item.audio.Play();
				open_entry(item.transform.parent.gameObject);
				update_positions();
				break;
				
			// Any other released item ends the handling of this frame's releases.
			default: return;
			}
		}
	}
	
	/// <summary>
	/// Rebuilds the whole list from the catalogue. Each category in range gets a header, followed
	/// by that category's goods, and each item gets a sorting id in creation order and is placed
	/// below the previous one. Nothing is built before Game exists.
	/// </summary>
	void build_catalogue()
    {
        if(Game.InstanceIfExists == null) return;
        
        UISlidingPanel panel = UI.SubItem<UISlidingPanel>(gameObject, "slider");
		panel.clear();
		
		// A ratio above 1.6 selects the 16:9 entry prefab. For example, 1920x1080 gives 1.78
		// (16:9) and 1024x768 gives 1.33 (4:3).
		bool use169 = ((float)Screen.width / (float)Screen.height) > 1.6f;
		GameObject entry_prefab =  use169 ? m_PrefabEntry169 : m_PrefabEntry43;
		
		float cposy = 0;
		
		int index = 0;
		Catalogue.Category categoryfirst = Catalogue.Category.Utilities;
		Catalogue.Category categorylast = Catalogue.Category.GetCoins;
		if(m_category_filter != Catalogue.Category.Max)
		{
			categoryfirst = m_category_filter;
			categorylast = m_category_filter;
		}
		// Incrementing the enum visits every value between the two bounds, so the list follows the
		// enum's declaration order.
		for(Catalogue.Category cat = categoryfirst; cat <= categorylast; ++cat)
		{
			bool isfirst = cat == categoryfirst;
            GameObject item = (GameObject)Object.Instantiate(isfirst ? m_PrefabEnteteFirst : m_PrefabEnteteNext);
            item.name = cat.ToString();
            item.transform.parent = panel.transform;
			UIBaseItem uiitem = item.GetComponent<UIBaseItem>();
			uiitem.m_localCoord.y = cposy;
			uiitem.m_SortingId = index;
			++index;
			cposy += uiitem.LocalSize.y;
			
			if(isfirst && use169)
			{
				// Only the first header of the 16:9 layout shows the coin total. The format adds
				// thousands separators and prints "0" for zero coins.
				UI.SubItem<UIText>(item, "NumberOfMoney").m_text = string.Format("{0:#,#;0;0}", Game.Instance.m_account.m_coins);
			}
			
			UI.SubItem<UIText>(item, "shop titre").m_text = cat.ToString().ToUpperInvariant();
			
			if(Game.Instance.m_catalogue != null && Game.Instance.m_catalogue.goods != null)
			{
				foreach(Catalogue.Good good in Game.Instance.m_catalogue.goods)
				{
					if(good.category != cat) continue;

		            item = (GameObject)Object.Instantiate(entry_prefab);
		            item.transform.parent = panel.transform;
					
					fill_entry(item, good);
					// fill_entry leaves the description field enabled, so close_entry collapses
					// the entry here and subtracts the description height.
					close_entry(item);
					
					UIArea uiarea = item.GetComponent<UIArea>();
					uiarea.m_localCoord.y = cposy;
					uiarea.m_SortingId = index;
					++index;
					cposy += uiarea.LocalSize.y;

				}
			}
		}
		
		// fin
		panel.SetDirtyContent();
		panel.rebuild_list();
		update_positions();
    }
	
	// recalculer la position des objets dans le panel
	void update_positions()
	{
        UISlidingPanel panel = UI.SubItem<UISlidingPanel>(gameObject, "slider");
		
		float cposy = 0;
		
		// Stacks the items in panel order from y = 0, each directly below the previous one. The
		// panel height is the rounded-up total, so heights 40, 120 and 120.5 give 281.
		foreach(UIBaseItem item in panel.m_subitems)
		{
			item.m_localCoord = new Vector2(0, cposy);
			cposy += item.LocalSize.y;
		}
		panel.m_h = Mathf.CeilToInt(cposy);
		panel.SetDirtyContent(false);
		panel.SetDirtyCoord();
	}
	
	
	void fill_entry(GameObject entry, Catalogue.Good good)
	{
		// Naming the entry after its product code lets find_good recover the good from the entry
		// later.
		entry.name = good.productcode;
		
		// titre
		UI.SubItem<UIText>(entry, "entry name").m_text = good.name.ToUpper();
		
		// par défaut les boutons de sélection sont réduites
		UI.SubItem<UIBaseItem>(entry, "pointilles reduced").enabled=false;
		UI.SubItem<UIBaseItem>(entry, "pointilles deployed").enabled=true;
		UI.SubItem<UIBaseItem>(entry, "shop buy").enabled=false;
		UI.SubItem<UIBaseItem>(entry, "shop buy gris").enabled=false;
		UI.SubItem<UIBaseItem>(entry, "clicker").enabled=true;
		
		// prix
		UI.SubItem<UIText>(entry, "item price").m_text = string.Format("{0:#,#;FREE;FREE}", good.price);
		
		// les camemberts
		UI.SubItem<UIArea>(entry, "description field").enabled=true;
		
		// test item achette
		UI.SubItem<UIImage>(entry, "item check").enabled=!good.consommable && check_purchased(good);
		
		// les icones
		UI.SubItem<UIImage>(entry, "PapayaIconShop").enabled=good.currencyPapaya;
		UI.SubItem<UIImage>(entry, "PieceIconShop").enabled=!good.currencyPapaya;
		
		// l'illustration
		foreach(Texture tt in m_ShopIcons)
		{
			if(tt.name == good.image_name)
			{
				UI.SubItem<UIImage>(entry, "item icon").Image = tt;
				break;
			}
		}
		
		// la description
		string desc_text = good.description;
		if(good.consommable)
		{
			// For consumables, the literal "n" with its quotes becomes the current count, or "no"
			// when the count is zero.
			desc_text = desc_text.Replace("\"n\"", string.Format("{0:#,#;no;no}", get_consommable(good)));
		}
		// découper la description aux '&'
		string[] tokenized_text = desc_text.Split(new char[]{'&'});
		// Each '&'-separated part fills one description field, and the unused fields up to 2 are
		// then emptied. Field 2 is afterwards overwritten with the required-items text, so it
		// never keeps description text.
		int index = 0;
		for(; index < tokenized_text.Length; ++index)
		{
			string text_field = string.Format("entry description {0:#0}", index);
			UI.SubItem<UIText>(entry, text_field).m_text = tokenized_text[index];
		}

		for(; index < 3; ++index)
		{
			string text_field = string.Format("entry description {0:#0}", index);
			UI.SubItem<UIText>(entry, text_field).m_text = string.Empty;
		}

		// la dépendenance
		UI.SubItem<UIText>(entry, "entry description 2").m_text = compose_requiered_string(good.requiredProducts);
	}

	/// <summary>
	/// Expands one entry and collapses the previously open one, so at most one entry is expanded.
	/// The expansion only runs on a collapsed entry, which keeps the entry's height at its base
	/// plus the description height exactly while it is expanded. The buy button is shown active or
	/// greyed according to can_buy.
	/// </summary>
	void open_entry(GameObject entry)
	{
		if(m_opened_entry)
		{
			close_entry(m_opened_entry);
		}
		
		Catalogue.Good good = find_good(entry.name);
		
		// clicker le selecteur de set des persos
		UIArea area = UI.SubItem<UIArea>(entry, "description field");
		if(!area.enabled)
		{
			area.enabled = true;
			UIArea uiarea = entry.GetComponent<UIArea>();
			uiarea.m_h += area.m_h;
			
			UI.SubItem<UIImage>(entry, "pointilles reduced").enabled=false;
			UI.SubItem<UIImage>(entry, "pointilles deployed").enabled=true;
			
			bool cando = can_buy(good);
			UI.SubItem<UIBaseItem>(entry, "clicker").enabled=false;
			UI.SubItem<UIImage>(entry, "shop buy").enabled=cando;
			UI.SubItem<UIImage>(entry, "shop buy gris").enabled=!cando;
			UI.SubItem<UIImage>(entry, "shop price").enabled=false;
		}

		// test item achette
		UI.SubItem<UIImage>(entry, "item check").enabled=!good.consommable && check_purchased(good);
		
		m_opened_entry = entry;
	}
	
	/// <summary>
	/// Reverse of open_entry. It does nothing on an entry that is already collapsed, so a second
	/// call cannot shrink the height twice.
	/// </summary>
	static void close_entry(GameObject entry)
	{
		// clicker le selecteur de set des persos
		UIArea area = UI.SubItem<UIArea>(entry, "description field");
		if(area.enabled)
		{
			area.enabled = false;
			UIArea uiarea = entry.GetComponent<UIArea>();
			uiarea.m_h -= area.m_h;
			
			UI.SubItem<UIImage>(entry, "pointilles reduced").enabled=true;
			UI.SubItem<UIImage>(entry, "pointilles deployed").enabled=false;
			
			UI.SubItem<UIBaseItem>(entry, "clicker").enabled=true;
			UI.SubItem<UIImage>(entry, "shop buy").enabled=false;
			UI.SubItem<UIImage>(entry, "shop buy gris").enabled=false;
			UI.SubItem<UIImage>(entry, "shop price").enabled=true;
		}
	}
	
	/// <summary>
	/// For example, ["a","b"] where only "a" is in the catalogue, named "Shield", gives "Required
	/// Item: Shield, b", because the Substring drops the trailing ", ". A null or empty list gives
	/// an empty string.
	/// </summary>
	static string compose_requiered_string(string[] products)
	{
		if((products == null) || (products.Length==0)) return string.Empty;
		
		string ret = "Required Item: ";
		foreach(string product in products)
		{
		  Catalogue.Good good = find_good(product);
		  ret += (good != null ? good.name : product) + ", ";
		}
		ret = ret.Substring(0, ret.Length-2);
		return ret;
	}
	
	/// <summary>
	/// Linear search by product code. An unknown code logs an error and returns null.
	/// </summary>
	static Catalogue.Good find_good(string product)
	{
		if(Game.Instance.m_catalogue.goods != null)
		{
			foreach(Catalogue.Good good in Game.Instance.m_catalogue.goods)
			{
			  if(good.productcode == product)
			  {
			    return good;
			  }
			}
		}
		Debug.LogError("produit introuvable : " + product);
		return null;
	}
	
	/// <summary>
	/// A good is buyable when it is consumable or not yet bought, its coin price fits the balance,
	/// and its requirements are met. Goods with currencyPapaya set skip the balance check.
	/// </summary>
	static bool can_buy(Catalogue.Good good)
	{
		if(!good.consommable && check_purchased(good)) return false;
		if(!good.currencyPapaya && good.price > (long)Game.Instance.m_account.m_coins) return false;
		if(!requierements_fullfilled(good)) return false;
		
		return true;
	}
	
	/// <summary>
	/// Every required product must exist in the catalogue and carry a purchase marker, and a
	/// consumable requirement must also have a nonzero count. A null list counts as fulfilled.
	/// </summary>
	static bool requierements_fullfilled(Catalogue.Good good)
	{
		if(good.requiredProducts == null) return true;
		foreach(string req in good.requiredProducts)
		{
			Catalogue.Good rgood = find_good(req);
			if(rgood == null) return false;
			if(rgood.consommable && get_consommable(rgood)==0) return false;
			if(!check_purchased(rgood)) return false;
		}
		return true;
	}
	
	static bool check_purchased(Catalogue.Good good)
	{
		return Game.Instance.m_account.test_marker(key_for_good(good));
	}
	
	/// <summary>
	/// Sets the marker only when it is absent, so the account is flagged dirty only on an actual
	/// change.
	/// </summary>
	static void set_purchased(Catalogue.Good good)
    {
        string key = key_for_good(good);
		if(!Game.Instance.m_account.test_marker(key))
        {
            Game.Instance.m_account.set_marker(key);
            Game.Instance.m_account_dirty = true;
        }
    }
    
    /// <summary>
    /// Key used for both markers and counters: markerName when it is set, otherwise the product
    /// code, so goods with the same markerName share one key.
    /// </summary>
    static string key_for_good(Catalogue.Good good)
    {
        return string.IsNullOrEmpty(good.markerName) ? good.productcode : good.markerName;
    }
	
	static int get_consommable(Catalogue.Good good)
	{
		return Game.Instance.m_account.get_counter(key_for_good(good));
	}
	
	/// <summary>
	/// Overwrites the counter and flags the account dirty.
	/// </summary>
	static void set_consommable(Catalogue.Good good, int num)
	{
		Game.Instance.m_account.set_counter(key_for_good(good), num);
		Game.Instance.m_account_dirty = true;
	}

}
