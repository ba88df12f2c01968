/*
 * Plain serializable data holders for bitmap font glyphs, kerning amounts between pairs of
 * character ids, and a string's material, color, screen rectangles and UV rectangles.
 */
using UnityEngine;

[System.Serializable]
public class BitmapChar
{
	public int Id;
	public Vector2 Position;
	public Vector2 Size;
	public Vector2 Offset;
	public int Page;
	public float XAdvance;
};
[System.Serializable]
public class BitmapCharKerning
{
	public int FirstChar;
	public int SecondChar;
	public float Amount;
};

public class BitmapString
{
	public Material mat;
	public Color color;
	public Rect[] pos;
	public Rect[] uv;
};
