// The start: plain building blocks for the objects the engine's scenes and prefabs would hold
// (named UI items with their rects, blank textures, box meshes, one plain bitmap font). No art.
using System.Collections.Generic;
using UnityEngine;

public static class Build
{
	static BitmapFont s_font;

	// one plain font: every printable ASCII character as an 8x16 cell of a 256x128 texture
	public static BitmapFont Font
	{
		get
		{
			if (s_font == null)
			{
				s_font = new BitmapFont();
				s_font.name = "plain";
				s_font.Size = 16;
				s_font.LineHeight = 16;
				s_font.Scale = new Vector2(256, 128);
				List<BitmapChar> chars = new List<BitmapChar>();
				for (int c = 32; c < 127; c++)
				{
					BitmapChar b = new BitmapChar();
					b.Id = c;
					b.Position = new Vector2(((c - 32) % 32) * 8, ((c - 32) / 32) * 16);
					b.Size = new Vector2(8, 16);
					b.XAdvance = 8;
					chars.Add(b);
				}
				s_font.Chars = chars.ToArray();
				Material page = new Material();
				page.mainTexture = Blank("font", 256, 128);
				s_font.Pages = new Material[] { page };
			}
			return s_font;
		}
	}

	public static Texture Blank(string name, int w, int h)
	{
		Texture2D t = new Texture2D(w, h);
		t.name = name;
		return t;
	}

	// a new object under parent (null: a scene root)
	public static GameObject Obj(string name, Transform parent)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.parent = parent;
		return go;
	}

	// a page (UI root) on go, laid out for 960 x 640
	public static UIRootItem Page(GameObject go)
	{
		UIRootItem root = go.AddComponent<UIRootItem>();
		root.m_editionRez = new Vector2(960, 640);
		root.Image = Blank(go.name, 960, 640);
		root.m_imageRect = new Rect(0, 0, 960, 640);
		go.AddComponent<AudioSource>();
		return root;
	}

	// a UI item of type T at (x, y) inside its parent item, w x h in the page's units, with a click sound
	public static T Item<T>(Transform parent, string name, float x, float y, float w, float h) where T : UIBaseItem
	{
		GameObject go = Obj(name, parent);
		T item = go.AddComponent<T>();
		item.m_localCoord = new Vector2(x, y);
		UIImage image = item as UIImage;
		if (image != null)
		{
			image.Image = Blank(name, (int)w, (int)h);
			image.m_imageRect = new Rect(0, 0, w, h);
		}
		UIArea area = item as UIArea;
		if (area != null)
		{
			area.m_w = (int)w;
			area.m_h = (int)h;
		}
		UIText text = item as UIText;
		if (text != null)
		{
			text.m_font = Font;
			text.m_textHeight = (int)h;
			text.m_text = name;
			text.m_hotspot = GUIHorizontalAnchor.Left;
		}
		go.AddComponent<AudioSource>();
		return item;
	}

	public static UIImage Image(Transform parent, string name, float x, float y, float w, float h)
	{
		return Item<UIImage>(parent, name, x, y, w, h);
	}

	public static UIText Text(Transform parent, string name, float x, float y, int height)
	{
		return Item<UIText>(parent, name, x, y, 0, height);
	}

	public static UIArea Area(Transform parent, string name, float x, float y, float w, float h)
	{
		return Item<UIArea>(parent, name, x, y, w, h);
	}

	// a unit box mesh (for bounds) on go, scaled by size
	public static MeshRenderer Box(GameObject go, Vector3 size)
	{
		Mesh mesh = new Mesh();
		mesh.name = "box";
		Vector3 h = size * 0.5f;
		mesh.vertices = new Vector3[] { -h, h, new Vector3(h.x, -h.y, -h.z), new Vector3(-h.x, h.y, h.z) };
		go.AddComponent<MeshFilter>().sharedMesh = mesh;
		return go.AddComponent<MeshRenderer>();
	}
}
