/*
 * Root component of a menu page. Each frame while visible, it turns mouse button 0 into per-frame
 * lists of just-pressed, pressed and released items, and it hands drags longer than 8 pixels to a
 * sliding panel together with a filtered release speed. OnGUI repaints the page, through a mesh
 * cache once the game is playing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Menus/Root of a Page")]
public class UIRootItem : UIImage
{
    public Vector2 m_editionRez;

    // liste des objets ayant chopé une contact
    internal List<UIBaseItem> m_released = new List<UIBaseItem>();
    internal List<UIBaseItem> m_pressed = new List<UIBaseItem>();
    internal List<UIBaseItem> m_just_pressed = new List<UIBaseItem>();

    // circonstances de l'appui enregistrées dès qu'il y a un contact sur l'ecran
    internal Vector2 m_mouse_start = Vector2.zero;
    internal Vector2 m_mouse_drag = Vector2.zero;
    ContactTracker m_contact_tracker = new ContactTracker();
    internal UISlidingPanel m_dragged_one = null;

    internal string m_caller = null;

    private void update_mouse()
    {
        // Input.mousePosition counts y from the bottom, so y is flipped to put the origin at the
        // top-left, as GUI coordinates do.
        Vector2 pos = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);

        // DOWN
        if (Input.GetMouseButtonDown(0))
        {
            m_mouse_start = pos;
            m_mouse_drag = Vector2.zero;
            m_dragged_one = null;
            // This restarts the speed tracker, so the release speed is measured from this press.
            m_contact_tracker.first(pos);
            UIBaseItem obj = find_under_pos(pos);
            if (obj)
            {
                obj.pulse();
                m_just_pressed.Add(obj);
            }
        }

        // DRAG
        else if (Input.GetMouseButton(0))
        {
            m_contact_tracker.next(pos);
            // A drag starts once the pointer is more than 8 pixels from the press point: going
            // from (100,100) to (106,106) is about 8.5, which qualifies.
            if (!m_dragged_one && Vector2.Distance(pos, m_mouse_start) > 8)
            {
                m_dragged_one = find_under_drag(pos);
                if (m_dragged_one)
                {
                    m_mouse_drag = pos - m_mouse_start;
                    m_dragged_one.drag_start(m_mouse_drag);
                }
                else
                {
                    // With nothing draggable under the pointer, the start point follows the
                    // pointer, so the 8-pixel test is made again from the latest position.
                    m_mouse_start = pos;    // un peu de magouille
                }
            }
            if (m_dragged_one)
            {
                m_mouse_drag = pos - m_mouse_start;
                m_dragged_one.drag_do(m_mouse_drag);
            }
            // While no drag is active, every frame the button is held adds the item under the
            // pointer to m_pressed.
            if (!m_dragged_one)
            {
                UIBaseItem obj = find_under_pos(pos);
                if (obj)
                {
                    obj.pulse();
                    m_pressed.Add(obj);
                }
            }
        }

        // UP
        else if (Input.GetMouseButtonUp(0))
        {
            if (m_dragged_one)
            {
                // The panel gets the total offset plus the filtered velocity, which its spring
                // solver uses to keep it moving after release.
                m_dragged_one.drag_stop(m_mouse_drag, m_contact_tracker.Speed);
                m_dragged_one = null;
            }
            else
            {
                // A release counts only when no drag happened during the press.
                UIBaseItem obj = find_under_pos(pos);
                if (obj)
                {
                    m_released.Add(obj);
                }
            }
        }
    }

    private void update_touch()
    {
    }

    void Update()
    {
        if (!Visible) return;

        m_localzoom = 0;    // plus besoin d'un unity scaling

        update();

        // Clearing comes after update(), so code running inside update() still sees the lists
        // filled during the previous frame.
        m_pressed.Clear();
        m_just_pressed.Clear();
        m_released.Clear();
        update_touch();
        update_mouse();
    }

    internal bool m_fromage = false;

    protected void OnGUI()
    {
        if (Event.current.type == EventType.Repaint)
        {
            if (!Visible)
            {
                Debug.LogError("gros probleme");
                return;
            }
            // This clears depth only and keeps the colour buffer.
            GL.Clear(true, false, Color.black);

            GUITransformer.NativeResolution = m_editionRez;

            on_gui_for_all(Application.isEditor && !Application.isPlaying);

            // The cache is built once while playing; in the editor outside play mode, drawing goes
            // through on_draw_for_all.
            if (m_cache == null && Application.isPlaying)
            {
                m_cache = UICache.UIMeshCache.create(this);
            }

            if (m_cache != null)
            {
                m_cache.draw();
            }
            else
            {
                on_draw_for_all();
            }
        }
    }

    public void Display(bool _f_display)
    {
        if (_f_display)
        {
            enabled = true;
        }
        else
        {
            // Hiding empties the input lists so a page shown again does not act on old presses;
            // disabling the component stops its Update and OnGUI.
            m_pressed.Clear();
            m_just_pressed.Clear();
            m_released.Clear();
            enabled = false;
        }
    }

    internal UICache.UIMeshCache m_cache = null;

    private void frame_gc(int n)
    {
        // A nonzero n sets the flag and forces a collection up to generation n, capped at the
        // runtime's maximum generation; zero only clears the flag.
        m_fromage = (n != 0);

        if (m_fromage)
        {
            GC.Collect(Mathf.Min(n, GC.MaxGeneration));
        }
    }
}
