using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// police bitmap (données BMFont) : l'asset partagé des UIText.
/// positions en unités de la police (une ligne = LineHeight), y vers le bas
/// </summary>
public class BitmapFont : UnityEngine.Object
{
    public float Size;
    public float LineHeight;
    // taille de la texture des caractères, en pixels
    public Vector2 Scale;
    public BitmapChar[] Chars;
    public BitmapCharKerning[] Kernings;
    public Material[] Pages;
    public Color TextColor = Color.white;

    private Dictionary<int, BitmapChar> m_chars = null;
    private Dictionary<long, float> m_kernings = null;

    private BitmapChar find_char(int _id)
    {
        if (m_chars == null)
        {
            m_chars = new Dictionary<int, BitmapChar>();
            if (Chars != null)
            {
                foreach (BitmapChar c in Chars)
                {
                    m_chars[c.Id] = c;
                }
            }
        }
        BitmapChar found;
        return m_chars.TryGetValue(_id, out found) ? found : null;
    }

    private float kerning(int _first, int _second)
    {
        if (m_kernings == null)
        {
            m_kernings = new Dictionary<long, float>();
            if (Kernings != null)
            {
                foreach (BitmapCharKerning k in Kernings)
                {
                    m_kernings[((long)k.FirstChar << 32) | (uint)k.SecondChar] = k.Amount;
                }
            }
        }
        float amount;
        return m_kernings.TryGetValue(((long)_first << 32) | (uint)_second, out amount) ? amount : 0;
    }

    /// <summary>
    /// place les caractères (quads et uv dans les listes si elles sont données),
    /// rend l'avance totale ; un caractère absent de la police n'avance pas
    /// </summary>
    private float layout(string _text, List<Rect> _pos, List<Rect> _uv)
    {
        float x = 0;
        int prev = -1;
        if (_text == null) return 0;
        foreach (char ch in _text)
        {
            BitmapChar c = find_char(ch);
            if (c == null) continue;
            if (prev >= 0)
            {
                x += kerning(prev, ch);
            }
            if (_pos != null && c.Size.x > 0 && c.Size.y > 0)
            {
                _pos.Add(new Rect(x + c.Offset.x, c.Offset.y, c.Size.x, c.Size.y));
                _uv.Add(new Rect(c.Position.x / Scale.x, 1 - (c.Position.y + c.Size.y) / Scale.y,
                    c.Size.x / Scale.x, c.Size.y / Scale.y));
            }
            x += c.XAdvance;
            prev = ch;
        }
        return x;
    }

    /// <summary>
    /// taille du texte affiché à la hauteur donnée
    /// </summary>
    public Vector2 CalculateSize(string _text, float _height)
    {
        return new Vector2(layout(_text, null, null) * _height / LineHeight, _height);
    }

    /// <summary>
    /// un quad par caractère visible, en unités de la police
    /// </summary>
    public BitmapString ComposeString(string _text)
    {
        List<Rect> pos = new List<Rect>();
        List<Rect> uv = new List<Rect>();
        layout(_text, pos, uv);
        BitmapString s = new BitmapString();
        s.mat = (Pages != null && Pages.Length > 0) ? Pages[0] : null;
        s.color = TextColor;
        s.pos = pos.ToArray();
        s.uv = uv.ToArray();
        return s;
    }

    /// <summary>
    /// la chaine mise à la hauteur voulue (une ligne = _height) et posée en _origin
    /// </summary>
    public BitmapString RescaleString(BitmapString _src, Vector2 _origin, float _height)
    {
        float k = _height / LineHeight;
        BitmapString s = new BitmapString();
        s.mat = _src.mat;
        s.color = _src.color;
        s.uv = _src.uv;
        s.pos = new Rect[_src.pos.Length];
        for (int i = 0; i < _src.pos.Length; i++)
        {
            Rect p = _src.pos[i];
            s.pos[i] = new Rect(_origin.x + p.x * k, _origin.y + p.y * k, p.width * k, p.height * k);
        }
        return s;
    }

    /// <summary>
    /// dessine le texte : la chaine est composée et placée, le rendu lui-même n'affiche rien ici
    /// </summary>
    public void Render(Vector2 _pos, string _text, float _height, Color _color)
    {
        BitmapString s = RescaleString(ComposeString(_text), _pos, _height);
        s.color = _color;
    }
}
