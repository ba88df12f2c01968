using System;
using UnityEngine;

/// <summary>
/// Panel dragged inside a UIClippedArea parent. After release, a damped spring carries it to a snap
/// position on its sub-items.
/// </summary>
[ExecuteInEditMode]
[AddComponentMenu("Menus/Sliding Panel")]
public class UISlidingPanel : UIArea
{
    public bool m_UseCenterAlgo = false;

    /// <summary>
    /// supprime globalement la liste des enfants de ce slide
    /// contrairement a une suppression spécifique, il n'y aura
    /// pas d'animation de destruction 
    /// </summary>
    public void clear()
    {
        foreach (Transform child in transform)
        {
            Destroy(child.gameObject);
        }
        // Destroy takes effect only at the end of the frame. Detaching removes the children from
        // the transform now, before the list is rebuilt.
        transform.DetachChildren();
        rebuild_list();
        SetDirtyContent(true);
        SetDirtyCoord(true);
    }

    /// <summary>
    /// static algo parameters
    /// </summary>
    public float k = 80;
    public float c = 4.0f;

    #region drag manager

    Vector2 m_start_coord = Vector2.zero;
    Vector2 m_speed = Vector2.zero;

    /// <summary>
    /// un drag vient de commencer
    /// </summary>
    /// <param name="initial">origine de la position du drag</param>
    public void drag_start(Vector2 initial)
    {
        // Drag offsets are relative to the position where the drag began. Zeroing the speed
        // discards any momentum left from a previous release.
        m_start_coord = m_localCoord;
        m_localCoord = clamp_pos(m_start_coord + initial);
        m_speed = Vector2.zero;
        if (DirtyCoord)
        {
            SetDirtyCoord(true);
        }
    }

    /// <summary>
    /// le drag est encore en cours
    /// </summary>
    /// <param name="depl">le depl de la position de drage, origine=drag_start</param>
    public void drag_do(Vector2 depl)
    {
        m_localCoord = clamp_pos(m_start_coord + depl);
        if (DirtyCoord)
        {
            SetDirtyCoord(true);
        }
    }

    public void drag_stop(Vector2 depl, Vector2 speed)
    {
        m_localCoord = clamp_pos(m_start_coord + depl);
        // The release speed becomes the spring's initial velocity.
        m_speed = speed;
        if (DirtyCoord)
        {
            SetDirtyCoord(true);
        }
    }

    #endregion

    /// <summary>
    /// utilisé sur changement de bordure
    /// </summary>
    protected override void update()
    {
        base.update();

        if (!Visible || !m_parent) return;

        // The spring drives end toward zero, so the panel settles where m_localCoord equals
        // -decal. A decal of -m_localCoord leaves no displacement, and only the remaining speed
        // moves the panel.
        Vector2 decal = m_UseCenterAlgo ? magnet_decal_by_center() : magnet_decal_by_cell();
        Vector2 end = m_localCoord;
        end += decal;
        solve(ref end.x, ref m_speed.x);
        solve(ref end.y, ref m_speed.y);
        end -= decal;
        m_localCoord = clamp_pos(end);

        // The state carries over to the next frame, so a NaN from the divisions or the solver is
        // reset here instead of persisting.
        if (float.IsNaN(m_localCoord.x)) m_localCoord.x = 0;
        if (float.IsNaN(m_localCoord.y)) m_localCoord.y = 0;
        if (float.IsNaN(m_speed.x)) m_speed.x = 0;
        if (float.IsNaN(m_speed.y)) m_speed.y = 0;

        if (DirtyCoord)
        {
            SetDirtyCoord(true);
        }
    }

    UIClippedArea m_parent;

    void Start()
    {
        try
        {
            // With no parent transform this throws. m_parent then stays null, update returns
            // early, and clamp_pos pins the panel at zero.
            m_parent = transform.parent.GetComponent<UIClippedArea>();
        }
        catch (Exception)
        {
            // pas de parent, rien a faire
        }
    }

    /// <summary>
    /// remet la position dans les clous
    /// il faut que le panel ne sorte pas des limites de son parent
    /// </summary>
    private Vector2 clamp_pos(Vector2 newpos)
    {
        if (m_parent)
        {
            // The panel is grown to at least its parent's size, so the slide range below is never
            // negative.
            if (m_w < m_parent.m_w)
            {
                m_w = m_parent.m_w;
            }
            if (m_h < m_parent.m_h)
            {
                m_h = m_parent.m_h;
            }

            float maxw = m_w - m_parent.m_w;
            float maxh = m_h - m_parent.m_h;

            // Example: a panel 500 wide in a parent 200 wide slides x from -300 to 0.
            newpos.x = Mathf.Clamp(newpos.x, -maxw, 0);
            newpos.y = Mathf.Clamp(newpos.y, -maxh, 0);

            return newpos;
        }
        return Vector2.zero;
    }

    /// <summary>
    /// teste si deux rectangles ont une intersection non vide
    /// </summary>
    /// <returns></returns>
    private bool intersection_exists(Rect a, Rect b)
    {
        Vector2 amin = new Vector2(a.xMin, a.yMin);
        Vector2 amax = new Vector2(a.xMax, a.yMax);
        Vector2 bmin = new Vector2(b.xMin, b.yMin);
        Vector2 bmax = new Vector2(b.xMax, b.yMax);

        Vector2 inter_min = Vector2.Max(amin, bmin);
        Vector2 inter_max = Vector2.Min(amax, bmax);

        // Strict comparison, so rectangles that only touch along an edge do not intersect.
        if (inter_max.x > inter_min.x && inter_max.y > inter_min.y) return true;
        return false;
    }

    /// <summary>
    /// calcule l'intersection de deux rectangle
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <returns></returns>
    private Rect intersection(Rect a, Rect b)
    {
        Vector2 amin = new Vector2(a.xMin, a.yMin);
        Vector2 amax = new Vector2(a.xMax, a.yMax);
        Vector2 bmin = new Vector2(b.xMin, b.yMin);
        Vector2 bmax = new Vector2(b.xMax, b.yMax);

        Vector2 inter_min = Vector2.Max(amin, bmin);
        Vector2 inter_max = Vector2.Min(amax, bmax);

        // Width or height is negative when the rectangles are disjoint. The only caller checks
        // intersection_exists first.
        return new Rect(inter_min.x, inter_min.y, inter_max.x - inter_min.x, inter_max.y - inter_min.y);
    }

    /// <summary>
    /// calcule le union de deux rectangle
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <returns></returns>
    private Rect union(Rect a, Rect b)
    {
        Vector2 amin = new Vector2(a.xMin, a.yMin);
        Vector2 amax = new Vector2(a.xMax, a.yMax);
        Vector2 bmin = new Vector2(b.xMin, b.yMin);
        Vector2 bmax = new Vector2(b.xMax, b.yMax);

        Vector2 inter_min = Vector2.Min(amin, bmin);
        Vector2 inter_max = Vector2.Max(amax, bmax);

        return new Rect(inter_min.x, inter_min.y, inter_max.x - inter_min.x, inter_max.y - inter_min.y);
    }

    /// <summary>
    /// calcule le decal pour centrer l'item le plus proche du centre du container
    /// </summary>
    /// <returns></returns>
    private Vector2 magnet_decal_by_center()
    {
        Vector2 container_center = m_parent.ComputedRect.center;

        // suivre la position du sub item le plus proche du centre
        if (m_subitems != null)
        {
            float mindist = float.MaxValue;
            UIBaseItem keepone = null;
            foreach (UIBaseItem item in m_subitems)
            {
                Rect r = item.ComputedRect;
                float w = r.width;
                float h = r.height;
                // Zero-sized items are skipped so they cannot become the snap target.
                if (w == 0 || h == 0)
                {
                    continue;
                }
                float dist = Vector2.Distance(r.center, container_center);
                if (dist < mindist)
                {
                    mindist = dist;
                    keepone = item;
                }
            }
            if (keepone != null)
            {
                Vector2 origin = new Vector2(keepone.ComputedRect.x, keepone.ComputedRect.y);
                // Converts the item's screen offset into local units. Example: 150 into a 600-wide
                // rect with LocalSize.x 300 gives 75. Rounding keeps the snap on whole units.
                float fx = (origin.x - ComputedRect.x) / ComputedRect.width;
                float fy = (origin.y - ComputedRect.y) / ComputedRect.height;
                float dx = Mathf.Round(fx * LocalSize.x);
                float dy = Mathf.Round(fy * LocalSize.y);
                return new Vector2(dx, dy);
            }
        }
        // No target found: there is no displacement and therefore no pull.
        return -m_localCoord;
    }

    private Vector2 magnet_decal_by_cell()
    {
        Rect container_rect = m_parent.ComputedRect;
        Rect my_rect = ComputedRect;
        Rect inter_item_rect = container_rect;
        bool b_floatin_rect = true;

        /// construit l'enveloppe de tous les sub item que le container contient totalement
        if (m_subitems != null)
        {
            foreach (UIBaseItem item in m_subitems)
            {
                Rect r = item.ComputedRect;
                // An item counts when its centre lies inside the container.
                if (!container_rect.Contains(r.center)) continue;
                if (b_floatin_rect)
                {
                    inter_item_rect = r;
                    b_floatin_rect = false;
                }
                else
                {
                    inter_item_rect = union(inter_item_rect, r);
                }
            }
            // si il n'y a aucun subitem contenu dans le container mais qu'il y a des subitems:
            // on prend le premier pour release
            if (b_floatin_rect && m_subitems.Length > 0)
            {
                inter_item_rect = m_subitems[0].ComputedRect;
                b_floatin_rect = false;
            }
        }

        // si aucun rect n'est trouvé ou que un des rectangles à des zones nulles, aucun magnet
        if (b_floatin_rect || (container_rect.width == 0 && container_rect.height == 0) ||
            my_rect.width == 0 || my_rect.height == 0)
        {
            return -m_localCoord;
        }
        
        // si l'intersection entre les deux rect existe, on la selection pour le release.
        // cela force par exemple a afficher la frise complete. cela empeche aussi l'affichage d'un item partiellement
        if (intersection_exists(container_rect, inter_item_rect))
        {
            // The container is narrowed to its overlap with the items' envelope, and that overlap
            // is what gets aligned.
            container_rect = intersection(container_rect, inter_item_rect);
        }

        /// construction des points de références
        Vector2[] cla = new Vector2[4];
        Vector2[] cmb = new Vector2[4];
        Vector2[] v = new Vector2[4];

        // Corner index: bit 0 selects xMax and bit 1 selects yMax. variante below indexes cmb the
        // same way.
        cla[0] = new Vector2(container_rect.xMin, container_rect.yMin);
        cla[1] = new Vector2(container_rect.xMax, container_rect.yMin);
        cla[2] = new Vector2(container_rect.xMin, container_rect.yMax);
        cla[3] = new Vector2(container_rect.xMax, container_rect.yMax);

        cmb[0] = new Vector2(inter_item_rect.xMin, inter_item_rect.yMin);
        cmb[1] = new Vector2(inter_item_rect.xMax, inter_item_rect.yMin);
        cmb[2] = new Vector2(inter_item_rect.xMin, inter_item_rect.yMax);
        cmb[3] = new Vector2(inter_item_rect.xMax, inter_item_rect.yMax);

        v[0] = cmb[0] - cla[0];
        v[1] = cmb[1] - cla[1];
        v[2] = cmb[2] - cla[2];
        v[3] = cmb[3] - cla[3];

        // b variante=0 parmi 4 possibilités.
        int variante = 0;
        // Right edges are aligned instead of left when the envelope reaches the panel's right edge
        // (within 1 unit) and that offset is shorter. Bit 1 does the same for the bottom.
        if (cmb[1].x >= my_rect.xMax - 1 && v[1].magnitude < v[0].magnitude) variante++;
        if (cmb[2].y >= my_rect.yMax - 1 && v[2].magnitude < v[0].magnitude) variante = variante + 2;
        
        Vector2 dest = cmb[variante];

        /// switch sur variante pour ramener la position dans l'ensemble correct
        switch (variante)
        {
            case 0:
                break;
            case 1:
                // Aligning a right edge: subtracting the viewport width turns it back into the
                // left-edge position.
                dest.x -= m_parent.ComputedRect.width;
                break;
            case 2:
                dest.y -= m_parent.ComputedRect.height;
                break;
            case 3:
                dest.x -= m_parent.ComputedRect.width;
                dest.y -= m_parent.ComputedRect.height;
                break;
            default:
                break;
        }

        // Screen units are converted to local units, as in magnet_decal_by_center.
        float rx = (dest.x - my_rect.x) / my_rect.width;
        float ry = (dest.y - my_rect.y) / my_rect.height;
        Vector2 best = new Vector2(Mathf.Round(rx * LocalSize.x), Mathf.Round(ry * LocalSize.y));
        return best;
    }

    /// <summary>
    /// resoud l'equa diff 
    /// </summary>
    /// <param name="x"></param>
    private void solve(ref float x, ref float xp)
    {
        // Within 6.6 of rest, the speed loses 10% per frame as extra damping, so the panel settles
        // instead of oscillating. Exactly zero is excluded.
        if (x != 0 && Mathf.Abs(x) < 6.6f)
        {
            const float Fin_ratio = 0.9f;   // 10%
            xp = xp * Fin_ratio;
        }

        // w0 is the natural frequency and khi the damping ratio. khi selects the closed-form
        // solution to apply.
        float w0 = Mathf.Sqrt(k);
        float khi = c / (2 * Mathf.Sqrt(k));
        if (khi < 1.0f)
        {
            solve_under(ref x, ref xp, w0, khi);
        }
        else if (khi > 1.0f)
        {
            solve_over(ref x, ref xp, w0, khi);
        }
        else
        {
            solve_critical(ref x, ref xp, w0);
        }
    }

    /// <summary>
    /// resoud l'equa diff 
    /// </summary>
    /// <param name="x"></param>
    private void solve_under(ref float x, ref float xp, float w0, float khi)
    {
        // Advances the exact solution of x'' + 2·khi·w0·x' + w0²·x = 0 by one smoothed frame, so
        // the step stays stable for any dt.
        float dt = Time.smoothDeltaTime;
        float w1 = w0 * Mathf.Sqrt(1.0f - khi * khi);
        float x0 = x;
        float A = 1 / w1 * (khi * w0 * x + xp);
        x = Mathf.Exp(-khi * w0 * dt) * (x0 * Mathf.Cos(w1 * dt) + A * Mathf.Sin(w1 * dt));
        // x already holds the new position, which is exactly the decaying term of the derivative.
        xp = -khi * w0 * x + Mathf.Exp(-khi * w0 * dt) * w1 * (-x0 * Mathf.Sin(w1 * dt) + A * Mathf.Cos(w1 * dt));
    }

    /// <summary>
    /// resout l'equa en mode sur amorti
    /// </summary>
    /// <param name="x"></param>
    private void solve_over(ref float x, ref float xp, float w0, float khi)
    {
        float dt = Time.smoothDeltaTime;

        // a and b are the two real negative roots. A and B satisfy A + B = x and A·a + B·b = xp.
        float a = -khi * w0 + w0 * Mathf.Sqrt(khi * khi - 1);
        float b = -khi * w0 - w0 * Mathf.Sqrt(khi * khi - 1);

        float A = x + (a * x - xp) / (b - a);
        float B = -(a * x - xp) / (b - a);

        x = A * Mathf.Exp(a * dt) + B * Mathf.Exp(b * dt);
        xp = A * a * Mathf.Exp(a * dt) + B * b * Mathf.Exp(b * dt);
    }

    /// <summary>
    /// resoud en mode critique
    /// </summary>
    /// <param name="x"></param>
    private void solve_critical(ref float x, ref float xp, float w0)
    {
        float dt = Time.smoothDeltaTime;
        float w = -w0;
        float A = x;
        // Solution (A + B·t)·e^(-w0·t), with A and B fixed by the current x and xp.
        float B = xp - w * x;
        float e = Mathf.Exp(w * dt);
        x = (A + B * dt) * e;
        xp = (B - (A + B * dt) * w0) * e;
    }
}
