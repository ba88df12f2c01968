/*
 * Static helpers for menu pages. Pages are scene objects found by name and loaded from Resources
 * when absent; switching displays each UIRootItem whose name matches and hides all others. GoPage
 * with a caller records the page it came from, so GoBack can return there.
 */
using UnityEngine;

class UI
{
    // S'assure qu'une page est chargée et instancie la page si b'esoin est
    public static void check_loaded(string page_name)
    {
        if (GameObject.Find(page_name) == null)
        {
            GameObject page_ressource = (GameObject)MonoBehaviour.Instantiate(Resources.Load(page_name));
            // Instantiate gives the clone a suffixed name, so it is renamed to let later Find
            // calls locate it by the bare page name.
            page_ressource.name = page_name;
        }
    }

    public static T Item<T>(string pname) where T: MonoBehaviour
    {
        // Find returns null when no object has that name, so these lookups throw rather than
        // return null.
        return GameObject.Find(pname).GetComponent<T>();
    }    

    public static UIBaseItem Item(string pname) 
    {
        return GameObject.Find(pname).GetComponent<UIBaseItem>();
    }
    
    public static UIRootItem Page(string pname)
    {
        return GameObject.Find(pname).GetComponent<UIRootItem>();
    }

    public static void GoPage(string pname)
    {
        foreach (UIRootItem root in MonoBehaviour.FindObjectsOfType(typeof(UIRootItem)))
        {
            if (root.name == pname)
            {
                root.Display(true);
            }
            else
            {
                root.Display(false);
            }
        }
    }

    public static void GoPage(string pname, Component caller)
    {
        UIRootItem orgin_root = caller.transform.root.GetComponent<UIRootItem>();
        foreach (UIRootItem root in MonoBehaviour.FindObjectsOfType(typeof(UIRootItem)))
        {
            if (root.name == pname)
            {
                // The target page stores the caller's root page name; GoBack reads it from the
                // page that holds the component passed in.
                root.m_caller = orgin_root.name;
                root.Display(true);
            }
            else
            {
                root.Display(false);
            }
        }
    }

    public static void GoBack(Component c)
    {
        GoPage(c.transform.root.GetComponent<UIRootItem>().m_caller);
    }

    public static T SubItem<T>(GameObject obj, string aname) where T: UIBaseItem
    {
        T[] objs = obj.GetComponentsInChildren<T>();
        foreach (T o in objs)
        {
            // The match is on the GameObject name; the first match in hierarchy order wins, and
            // the result is null if none matches.
            if (o.gameObject.name == aname)
                return o;
        }
        return null;
    }


}
