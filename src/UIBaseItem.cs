using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// base de tous les items d'une page de menu (UIRootItem, UIArea, UIText, UIImage...)
/// les items forment un arbre calqué sur la hiérarchie des transforms ;
/// les rects sont en pixels écran, espace GUI (y vers le bas)
/// </summary>
public class UIBaseItem : MonoBehaviour
{
    // position dans l'item parent, en unités natives de la page
    public Vector2 m_localCoord = Vector2.zero;
    // ordre d'affichage parmi les frères (croissant = dessiné plus tard)
    public int m_SortingId = 0;

    // rectangle écran calculé par compute_coordinates
    protected Rect m_rect = new Rect(0, 0, 0, 0);
    // sous items directs, dans l'ordre de m_SortingId
    internal UIBaseItem[] m_subitems = null;
    // les quads de l'item dans le cache de la page (null sans cache)
    internal UICache.UIPatch m_patch = null;
    // zoom courant du pulse (0 = taille normale, 0.1 = 10% plus grand)
    protected float m_localzoom = 0;

    // l'item était affiché au dernier passage on_gui
    internal bool m_shown = false;

    private bool m_dirty_coord = true;
    private bool m_dirty_content = true;
    private Vector2 mem_coord = Vector2.zero;
    private float mem_zoom = 0;
    private int mem_child_count = -1;

    // zoom cumulé (pulses des parents et le sien) appliqué aux sous items
    private float m_content_zoom = 1;

    // pulse : un zoom aller-retour de courte durée
    private const float PULSE_TIME = 0.25f;
    private float m_pulse_start = -1000;
    private float m_pulse_amp = 0;

    #region dirty flags

    public virtual bool DirtyCoord
    {
        get { return m_dirty_coord || m_localCoord != mem_coord || m_localzoom != mem_zoom; }
        set
        {
            m_dirty_coord = value;
            if (!value)
            {
                mem_coord = m_localCoord;
                mem_zoom = m_localzoom;
            }
        }
    }

    public virtual bool DirtyContent
    {
        get { return m_dirty_content; }
        set { m_dirty_content = value; }
    }

    /// <summary>
    /// un parent sale rend ses enfants sales
    /// </summary>
    public void SetDirtyCoord(bool _f = true)
    {
        DirtyCoord = _f;
        if (_f && m_subitems != null)
        {
            foreach (UIBaseItem item in m_subitems)
            {
                if (item) item.SetDirtyCoord(true);
            }
        }
    }

    public void SetDirtyContent(bool _f = true)
    {
        DirtyContent = _f;
        if (_f && m_subitems != null)
        {
            foreach (UIBaseItem item in m_subitems)
            {
                if (item) item.SetDirtyContent(true);
            }
        }
    }

    #endregion

    /// <summary>
    /// taille de l'item en unités natives
    /// </summary>
    public virtual Vector2 LocalSize
    {
        get { return Vector2.zero; }
    }

    public Rect ComputedRect
    {
        get { return m_rect; }
    }

    /// <summary>
    /// actif, enabled, tous les items parents visibles et pas hors d'une zone de clipping
    /// </summary>
    public bool Visible
    {
        get
        {
            if (!enabled || !gameObject.active) return false;
            UIBaseItem parent = parent_item();
            if (parent == null) return true;
            return parent.Visible && !clipped();
        }
    }

    #region arbre des items

    private UIBaseItem parent_item()
    {
        Transform t = transform.parent;
        while (t != null)
        {
            UIBaseItem item = t.GetComponent<UIBaseItem>();
            if (item != null) return item;
            t = t.parent;
        }
        return null;
    }

    private UIRootItem page()
    {
        UIBaseItem top = this;
        UIBaseItem parent = parent_item();
        while (parent != null)
        {
            top = parent;
            parent = parent.parent_item();
        }
        return top as UIRootItem;
    }

    // les items sous un objet qui n'est pas un item comptent comme sous items directs
    private static void collect_children(Transform _parent, List<UIBaseItem> _list)
    {
        for (int i = 0; i < _parent.childCount; i++)
        {
            Transform child = _parent.GetChild(i);
            UIBaseItem item = child.GetComponent<UIBaseItem>();
            if (item != null)
            {
                _list.Add(item);
            }
            else
            {
                collect_children(child, _list);
            }
        }
    }

    /// <summary>
    /// reconstruit la liste des sous items, triée par m_SortingId (ordre de la hiérarchie à égalité)
    /// </summary>
    public void rebuild_list()
    {
        List<UIBaseItem> list = new List<UIBaseItem>();
        collect_children(transform, list);
        for (int i = 1; i < list.Count; i++)
        {
            UIBaseItem item = list[i];
            int j = i - 1;
            while (j >= 0 && list[j].m_SortingId > item.m_SortingId)
            {
                list[j + 1] = list[j];
                j--;
            }
            list[j + 1] = item;
        }

        bool changed = m_subitems == null || m_subitems.Length != list.Count;
        for (int i = 0; !changed && i < list.Count; i++)
        {
            changed = !object.ReferenceEquals(m_subitems[i], list[i]);
        }
        m_subitems = list.ToArray();
        mem_child_count = transform.childCount;

        // la page doit refaire son cache de quads
        if (changed)
        {
            UIRootItem root = page();
            if (root != null && root.m_cache != null)
            {
                root.m_cache.m_rebuild = true;
            }
        }
    }

    /// <summary>
    /// la liste des sous items, refaite si la hiérarchie a changé
    /// </summary>
    internal UIBaseItem[] sub_items()
    {
        bool stale = m_subitems == null || mem_child_count != transform.childCount;
        for (int i = 0; !stale && i < m_subitems.Length; i++)
        {
            stale = m_subitems[i] == null;
        }
        if (stale)
        {
            rebuild_list();
        }
        return m_subitems;
    }

    #endregion

    #region coordonnées et clipping

    /// <summary>
    /// calcule m_rect depuis le rect du parent, m_localCoord et LocalSize, mis à l'échelle par
    /// le GUITransformer ; le zoom du pulse agrandit l'item (et ses sous items) autour de son centre
    /// </summary>
    protected void compute_coordinates()
    {
        UIBaseItem parent = parent_item();
        float ox = 0;
        float oy = 0;
        float zoom = 1;
        if (parent != null)
        {
            ox = parent.m_rect.x;
            oy = parent.m_rect.y;
            zoom = parent.m_content_zoom;
        }
        Vector2 size = LocalSize;
        Rect r = GUITransformer.TransformRect(new Rect(m_localCoord.x, m_localCoord.y, size.x, size.y));
        float w = r.width * zoom;
        float h = r.height * zoom;
        m_rect = new Rect(ox + r.x * zoom - w * m_localzoom / 2, oy + r.y * zoom - h * m_localzoom / 2,
            w * (1 + m_localzoom), h * (1 + m_localzoom));
        m_content_zoom = zoom * (1 + m_localzoom);
    }

    // l'item est entièrement hors d'une des zones de clipping qui le contiennent
    private bool clipped()
    {
        for (UIBaseItem p = parent_item(); p != null; p = p.parent_item())
        {
            UIClippedArea area = p as UIClippedArea;
            if (area != null && area.hides(m_rect)) return true;
        }
        return false;
    }

    // le point est dans toutes les zones de clipping qui contiennent l'item
    private bool clip_holds(Vector2 _pos)
    {
        for (UIBaseItem p = parent_item(); p != null; p = p.parent_item())
        {
            UIClippedArea area = p as UIClippedArea;
            if (area != null && !area.holds(_pos)) return false;
        }
        return true;
    }

    #endregion

    #region passages gui / draw / update

    protected virtual void on_gui()
    {
        compute_coordinates();
        DirtyCoord = false;
        DirtyContent = false;
    }

    protected virtual void on_draw()
    {
        // un item de base n'a rien a dessiner
    }

    /// <summary>
    /// l'item n'est plus visible : ses quads sont écrasés
    /// </summary>
    protected virtual void hide()
    {
        if (m_patch != null)
        {
            Rect none = new Rect(0, 0, 0, 0);
            for (int i = 0; i < m_patch.m_count; i++)
            {
                m_patch.change_coord(none, i);
            }
        }
    }

    // cache l'item et tous ses sous items qui étaient affichés
    private void hide_all()
    {
        if (m_shown)
        {
            m_shown = false;
            hide();
        }
        if (m_subitems != null)
        {
            foreach (UIBaseItem item in m_subitems)
            {
                if (item) item.hide_all();
            }
        }
    }

    /// <summary>
    /// avance le pulse, puis les sous items (appelé par la page à chaque frame)
    /// </summary>
    protected virtual void update()
    {
        float t = Time.realtimeSinceStartup - m_pulse_start;
        m_localzoom = 0;
        if (t >= 0 && t < PULSE_TIME)
        {
            m_localzoom = m_pulse_amp * (1 - Mathf.Abs(2 * t / PULSE_TIME - 1));
        }
        if (m_localzoom != mem_zoom)
        {
            SetDirtyCoord(true);
        }
        foreach (UIBaseItem item in sub_items())
        {
            if (item) item.update();
        }
    }

    /// <summary>
    /// recalcule les items sales et cache ceux qui ne sont plus visibles (appelé sur la page)
    /// </summary>
    public void on_gui_for_all(bool _f_edit)
    {
        if (!Visible)
        {
            hide_all();
            return;
        }
        gui_pass(_f_edit);
    }

    private void gui_pass(bool _f_edit)
    {
        if (!enabled || !gameObject.active)
        {
            hide_all();
            return;
        }
        // en édition la hiérarchie peut changer à tout moment
        if (_f_edit || DirtyContent)
        {
            rebuild_list();
        }
        UIBaseItem[] items = sub_items();
        if (!m_shown)
        {
            m_dirty_coord = true;
        }
        if (_f_edit || DirtyCoord || DirtyContent)
        {
            on_gui();
            // les sous items suivent (chacun propagera à son tour)
            foreach (UIBaseItem item in items)
            {
                if (item) item.DirtyCoord = true;
            }
        }
        if (clipped())
        {
            // les quads posés par on_gui sont effacés
            m_shown = true;
            hide_all();
            return;
        }
        m_shown = true;
        foreach (UIBaseItem item in items)
        {
            if (item) item.gui_pass(_f_edit);
        }
    }

    /// <summary>
    /// dessine les items visibles, dans l'ordre (page sans cache)
    /// </summary>
    public void on_draw_for_all()
    {
        if (!Visible) return;
        draw_pass();
    }

    private void draw_pass()
    {
        if (!enabled || !gameObject.active || clipped()) return;
        on_draw();
        foreach (UIBaseItem item in sub_items())
        {
            if (item) item.draw_pass();
        }
    }

    #endregion

    #region pulse

    public void pulse()
    {
        pulse_up(0.1f);
    }

    /// <summary>
    /// court zoom de l'item (_zoom = 0.15 : jusqu'à 15% plus grand) ;
    /// rappelé pendant le pulse, l'item reste au sommet du zoom
    /// </summary>
    public void pulse_up(float _zoom)
    {
        float now = Time.realtimeSinceStartup;
        float t = now - m_pulse_start;
        m_pulse_amp = _zoom;
        if (t >= 0 && t < PULSE_TIME)
        {
            if (t > PULSE_TIME / 2)
            {
                m_pulse_start = now - PULSE_TIME / 2;
            }
        }
        else
        {
            m_pulse_start = now;
        }
    }

    #endregion

    #region recherche sous le doigt

    /// <summary>
    /// l'item affiché le plus tard dont le rect contient le point (la page exclue)
    /// </summary>
    public UIBaseItem find_under_pos(Vector2 _pos)
    {
        UIBaseItem found = null;
        if (Visible)
        {
            foreach (UIBaseItem item in sub_items())
            {
                if (item) item.search(_pos, false, ref found);
            }
        }
        return found;
    }

    /// <summary>
    /// le sliding panel affiché le plus tard sous le point
    /// </summary>
    public UISlidingPanel find_under_drag(Vector2 _pos)
    {
        UIBaseItem found = null;
        if (Visible)
        {
            foreach (UIBaseItem item in sub_items())
            {
                if (item) item.search(_pos, true, ref found);
            }
        }
        return found as UISlidingPanel;
    }

    private void search(Vector2 _pos, bool _f_panels, ref UIBaseItem _found)
    {
        if (!m_shown || !enabled || !gameObject.active) return;
        if ((!_f_panels || this is UISlidingPanel) && m_rect.Contains(_pos) && clip_holds(_pos))
        {
            _found = this;
        }
        foreach (UIBaseItem item in sub_items())
        {
            if (item) item.search(_pos, _f_panels, ref _found);
        }
    }

    #endregion

    // les scripts des pages reçoivent on_enable / on_disable quand l'item change d'état
    protected void OnEnable()
    {
        gameObject.SendMessage("on_enable", null, SendMessageOptions.DontRequireReceiver);
    }

    protected void OnDisable()
    {
        hide_all();
        gameObject.SendMessage("on_disable", null, SendMessageOptions.DontRequireReceiver);
    }
}
