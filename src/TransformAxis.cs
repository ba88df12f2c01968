/// <summary>
/// Picks one transform axis, X, Y or Z, or its inverse.
/// </summary>
public enum TransformAxis { X, Y, Z, invX, invY, invZ };
