using UnityEngine;

/// <summary>
/// image d'une page : la partie m_imageRect (en pixels, origine en haut à gauche) de la texture,
/// affichée à la taille de m_imageRect
/// </summary>
[AddComponentMenu("Menus/Image")]
public class UIImage : UIBaseItem
{
    public Texture m_image = null;
    public Rect m_imageRect = new Rect(0, 0, 0, 0);

    private Texture mem_image = null;
    private Rect mem_imageRect = new Rect(0, 0, 0, 0);

    public Texture Image
    {
        get { return m_image; }
        set { m_image = value; }
    }

    public override bool DirtyCoord
    {
        // la taille de l'item suit celle de m_imageRect (jauge, animation d'attente)
        get { return base.DirtyCoord || m_imageRect.width != mem_imageRect.width || m_imageRect.height != mem_imageRect.height; }
        set { base.DirtyCoord = value; }
    }

    public override bool DirtyContent
    {
        get { return base.DirtyContent || m_image != mem_image || m_imageRect.x != mem_imageRect.x || m_imageRect.y != mem_imageRect.y; }
        set { base.DirtyContent = value; }
    }

    public override Vector2 LocalSize
    {
        get { return new Vector2(m_imageRect.width, m_imageRect.height); }
    }

    protected override void on_gui()
    {
        mem_image = m_image;
        mem_imageRect = m_imageRect;
        base.on_gui();
        fill_patch();
    }

    protected override void on_draw()
    {
        // le dessin n'affiche rien ici : on garde seulement le quad à jour
        fill_patch();
    }

    /// <summary>
    /// pose le quad de l'image (coordonnées écran, uv dans la texture) ; sans texture, rien
    /// </summary>
    internal void fill_patch()
    {
        if (m_patch == null || m_patch.m_count == 0) return;
        if (m_image == null)
        {
            m_patch.change_coord(new Rect(0, 0, 0, 0), 0);
            return;
        }
        float tw = m_image.width;
        float th = m_image.height;
        m_patch.change_coord(m_rect, 0);
        m_patch.change_uv(new Rect(m_imageRect.x / tw, 1 - (m_imageRect.y + m_imageRect.height) / th,
            m_imageRect.width / tw, m_imageRect.height / th), 0);
        m_patch.change_colors(Color.white, 1);
    }
}
