/*
 * Text item that records the text, height, colour override and anchor it was last laid out with,
 * and reports itself dirty when any current value differs. On a GUI pass, changed content is
 * recomposed into a bitmap string, the rectangle is shifted for the anchor, and the string is
 * rescaled to the rectangle height and written into the patch. Without a patch, on_draw renders
 * the text through the font directly.
 */
using UnityEngine;

[AddComponentMenu("Menus/Text")]
[ExecuteInEditMode]
public class UIText : UIBaseItem
{
    public string m_text;
    public int m_textHeight;
    public Color m_color = Color.cyan;
	public bool m_OverrideColor = false;
    public BitmapFont m_font = null;
    public GUIHorizontalAnchor m_hotspot;

    private string mem_text;
    private int mem_height = 0;
    private Vector2 mem_size = new Vector2(8, 8);
    private BitmapString m_bitmap_string_content = null;
    internal BitmapString m_bitmap_string_display = null;

	/// <summary>
	/// These start different from the public defaults, so the first DirtyContent check is true and
	/// the first on_gui composes the string.
	/// </summary>
	private bool mem_OverrideColor = true;
	private Color mem_color = Color.magenta;
    private GUIHorizontalAnchor mem_hotspot = GUIHorizontalAnchor.Right;

    public override bool DirtyCoord
    {
        get 
        {
            // A content change brings a new size, so it also marks the coordinates dirty.
            return base.DirtyCoord || DirtyContent;
        }
        set
        {
            base.DirtyCoord = value;
        }
    }

    public override bool DirtyContent
    {
        get
        {
            if (m_OverrideColor != mem_OverrideColor) return true;
            // The colour counts only when overriding, so editing m_color alone with the override
            // off causes no rebuild.
            if (m_OverrideColor && m_color != mem_color) return true;
            if (m_hotspot != mem_hotspot) return true;
            return base.DirtyContent || m_text != mem_text || m_textHeight != mem_height;
        }
        set 
        {
            base.DirtyContent = value;
        }
    }

    public override Vector2 LocalSize 
    {
        get
        {
            if (m_font == null)
            {
                return mem_size;
            }
            // The size is recomputed when the text or height changed since layout, or when the
            // cached height differs from m_textHeight. Without a font, the last size is reused,
            // initially 8 by 8.
            if (mem_text != m_text || mem_height != m_textHeight || mem_size.y != m_textHeight)
            {
                mem_size = m_font.CalculateSize(m_text, m_textHeight);
            }
            return mem_size;
        }
    } 

    protected override void on_gui()
    {
        if (DirtyContent)
        {
            if (m_font != null)
                mem_size = m_font.CalculateSize(m_text, m_textHeight);
            mem_text = m_text;
            mem_height = m_textHeight;
			mem_OverrideColor = m_OverrideColor;
            mem_color = m_color;
            mem_hotspot = m_hotspot;
            compose_bitmap_string();
        }
        compute_coordinates();
        // The anchor shifts the rect left: Right puts its right edge at x, Center its middle. For
        // width 40 at x 100, this gives 60 or 80.
        if (m_hotspot == GUIHorizontalAnchor.Right)
        {
            m_rect.x -= m_rect.width;
        }
        if (m_hotspot == GUIHorizontalAnchor.Center)
        {
            m_rect.x -= m_rect.width / 2;
        }
        resize_bitmap_string();
        if (m_patch != null)
        {
            int i = 0;
            int nbsize = m_bitmap_string_display.pos.Length;
            // The patch is updated in place only when it has a slot for every glyph: 5 glyphs in 8
            // slots fill slots 0 to 4 and collapse 5 to 7 to empty rects. With more glyphs than
            // slots, change_content is called instead.
            if (nbsize <= m_patch.m_count)
            {
                for (; i < nbsize; i++)
                {
                    m_patch.change_coord(m_bitmap_string_display.pos[i], i);
                    m_patch.change_uv(m_bitmap_string_display.uv[i], i);
                }
                m_patch.change_colors(m_bitmap_string_display.color, nbsize);
                Rect none = new Rect(0, 0, 0, 0);
                for (i = nbsize; i < m_patch.m_count; i++)
                {
                    m_patch.change_coord(none, i);
                }
            }
            else
            {
                m_patch.change_content();
            }
        }
        // Clearing both flags last marks the stored values as current.
        DirtyCoord = false;
        DirtyContent = false;
    }

    protected override void hide()
    {
        base.hide();
        // Coordinates are marked dirty so the item is laid out again when it is next shown.
        SetDirtyCoord(true);
        m_bitmap_string_display = null;
    }

    protected override void on_draw()
    {
        Rect r = m_rect;
        if (m_font != null && m_patch == null)
        {
			m_font.Render(new Vector2(r.x, r.y), m_text, r.height,
				m_OverrideColor ? m_color : m_font.TextColor
				);
        }
    }

    /// <summary>
    /// calcul le bitmapstring en fonction de la hauteur finale
    /// renseigne m_bitmap_string_display
    /// </summary>
    private void resize_bitmap_string()
    {
        if (m_bitmap_string_content == null)
        {
            return;
        }
        Rect r = m_rect;
        // The composed glyphs are placed at the rect's top-left and scaled to the rect height,
        // which is the final on-screen height.
        m_bitmap_string_display = m_font.RescaleString(m_bitmap_string_content, new Vector2(r.x, r.y), r.height);
		// ici la couleur est un paramètre inutile mais indispensable
		Color col = m_font.TextColor;
		if (m_OverrideColor)
		{
			col = m_color;
		}
        m_bitmap_string_display.color = col;
    }

    private void compose_bitmap_string()
    {
        if (m_font == null)
        {
            m_bitmap_string_content = null;
            m_bitmap_string_display = null;
            return;
        }
        // Composition runs only on a content change; resize_bitmap_string rescales this result on
        // every on_gui.
        m_bitmap_string_content = m_font.ComposeString(m_text);
    }
}
