using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// cache de dessin d'une page : les quads de tous ses textes et images dans un seul mesh,
/// dans l'ordre d'affichage ; coordonnées en pixels écran, espace GUI (y vers le bas)
/// </summary>
public static class UICache
{
    /// <summary>
    /// les quads d'un item dans le cache de sa page
    /// </summary>
    public class UIPatch
    {
        public int m_count = 0;
        internal int m_first = 0;
        internal UIMeshCache m_cache = null;

        public void change_coord(Rect _r, int _i)
        {
            Vector3[] v = m_cache.m_vertices;
            int k = (m_first + _i) * 4;
            v[k] = new Vector3(_r.xMin, _r.yMin, 0);
            v[k + 1] = new Vector3(_r.xMax, _r.yMin, 0);
            v[k + 2] = new Vector3(_r.xMax, _r.yMax, 0);
            v[k + 3] = new Vector3(_r.xMin, _r.yMax, 0);
            m_cache.m_changed = true;
        }

        // _r en uv de texture (v vers le haut) : le haut du quad prend yMax
        public void change_uv(Rect _r, int _i)
        {
            Vector2[] uv = m_cache.m_uv;
            int k = (m_first + _i) * 4;
            uv[k] = new Vector2(_r.xMin, _r.yMax);
            uv[k + 1] = new Vector2(_r.xMax, _r.yMax);
            uv[k + 2] = new Vector2(_r.xMax, _r.yMin);
            uv[k + 3] = new Vector2(_r.xMin, _r.yMin);
            m_cache.m_changed = true;
        }

        // colore les _n premiers quads
        public void change_colors(Color _c, int _n)
        {
            Color[] colors = m_cache.m_colors;
            for (int k = m_first * 4; k < (m_first + _n) * 4; k++)
            {
                colors[k] = _c;
            }
            m_cache.m_changed = true;
        }

        // le nombre de quads de l'item a changé : le cache sera refait
        public void change_content()
        {
            m_cache.m_rebuild = true;
        }
    }

    public class UIMeshCache
    {
        private UIRootItem m_root = null;
        private Mesh m_mesh = null;
        private List<UIBaseItem> m_items = new List<UIBaseItem>();

        internal Vector3[] m_vertices;
        internal Vector2[] m_uv;
        internal Color[] m_colors;
        internal bool m_changed = false;
        internal bool m_rebuild = false;

        public static UIMeshCache create(UIRootItem _root)
        {
            UIMeshCache cache = new UIMeshCache();
            cache.m_root = _root;
            cache.build();
            return cache;
        }

        /// <summary>
        /// met le mesh de la page à jour (le rendu lui-même n'affiche rien ici)
        /// </summary>
        public void draw()
        {
            if (m_rebuild)
            {
                build();
            }
            else if (m_changed)
            {
                m_mesh.vertices = m_vertices;
                m_mesh.uv = m_uv;
                m_mesh.colors = m_colors;
                m_changed = false;
            }
        }

        // les items dessinés de la page, dans l'ordre d'affichage
        private void collect(UIBaseItem _item)
        {
            if (_item is UIText || _item is UIImage)
            {
                m_items.Add(_item);
            }
            foreach (UIBaseItem item in _item.sub_items())
            {
                if (item) collect(item);
            }
        }

        private static int quad_count(UIBaseItem _item)
        {
            UIText text = _item as UIText;
            if (text != null)
            {
                return text.m_bitmap_string_display == null ? 0 : text.m_bitmap_string_display.pos.Length;
            }
            return 1;
        }

        private void build()
        {
            foreach (UIBaseItem item in m_items)
            {
                if (item) item.m_patch = null;
            }
            m_items.Clear();
            collect(m_root);

            UIPatch[] patches = new UIPatch[m_items.Count];
            int count = 0;
            for (int i = 0; i < m_items.Count; i++)
            {
                patches[i] = new UIPatch();
                patches[i].m_cache = this;
                patches[i].m_first = count;
                patches[i].m_count = quad_count(m_items[i]);
                count += patches[i].m_count;
            }

            m_vertices = new Vector3[count * 4];
            m_uv = new Vector2[count * 4];
            m_colors = new Color[count * 4];
            int[] triangles = new int[count * 6];
            for (int q = 0; q < count; q++)
            {
                triangles[q * 6] = q * 4;
                triangles[q * 6 + 1] = q * 4 + 1;
                triangles[q * 6 + 2] = q * 4 + 2;
                triangles[q * 6 + 3] = q * 4;
                triangles[q * 6 + 4] = q * 4 + 2;
                triangles[q * 6 + 5] = q * 4 + 3;
            }

            // les items reprennent leurs quads avec leur état courant
            for (int i = 0; i < m_items.Count; i++)
            {
                UIBaseItem item = m_items[i];
                UIPatch patch = patches[i];
                item.m_patch = patch;
                UIText text = item as UIText;
                if (text != null && text.m_bitmap_string_display != null)
                {
                    BitmapString s = text.m_bitmap_string_display;
                    for (int n = 0; n < s.pos.Length; n++)
                    {
                        patch.change_coord(s.pos[n], n);
                        patch.change_uv(s.uv[n], n);
                    }
                    patch.change_colors(s.color, s.pos.Length);
                }
                UIImage image = item as UIImage;
                if (image != null && image.m_shown)
                {
                    image.fill_patch();
                }
            }

            m_mesh = new Mesh();
            m_mesh.vertices = m_vertices;
            m_mesh.uv = m_uv;
            m_mesh.colors = m_colors;
            m_mesh.triangles = triangles;
            m_rebuild = false;
            m_changed = false;
        }
    }
}
