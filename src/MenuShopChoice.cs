/*
 * Category chooser shown before the shop. Each of the five buttons sets MenuShop's
 * m_category_filter and opens the shop page, so build_catalogue lists only that category.
 */
using UnityEngine;

public class MenuShopChoice : MonoBehaviour 
{
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// affiché...
    void on_enable()
    {
		if(Game.InstanceIfExists != null)
		{
			// An account holding the idUtilities12 marker gets ads turned off. The banner is
			// hidden on every display of this page, whether or not Game exists.
			if(Game.Instance.m_account.test_marker("idUtilities12"))
			{
				AdMobAndroidAdapter.NoAdvertissement = true;
			}
		}
		
		AdMobAndroidAdapter.Visible = false;			
    }

	// Update is called once per frame
	void Update ()
	{
		UIRootItem rootItem = gameObject.GetComponent<UIRootItem>();
		MenuShop shop = UI.Item<MenuShop>("Shop Menu");
		foreach(UIBaseItem item in rootItem.m_released)
		{
			switch(item.name)
			{
			case "item1SC":
				shop.m_category_filter = Catalogue.Category.Utilities;
				UI.GoPage("Shop Menu", this);
				return;
				
			case "item2SC":
				shop.m_category_filter = Catalogue.Category.Characters;
				UI.GoPage("Shop Menu", this);
				return;

			case "item3SC":
				shop.m_category_filter = Catalogue.Category.Skins;
				UI.GoPage("Shop Menu", this);
				return;
				
			case "item4SC":
				shop.m_category_filter = Catalogue.Category.Collectors;
				UI.GoPage("Shop Menu", this);
				return;
				
			case "item5SC":
				shop.m_category_filter = Catalogue.Category.GetCoins;
				UI.GoPage("Shop Menu", this);
				return;
				
			case "BackShopChoice":
				UI.GoBack(this);
				return;
				
			default: return;
			}
		}
	}
}
