/*
 * Corner or center that a text position is measured from.
 */
using UnityEngine;

public enum TextOrigin { TopLeft, TopRight, BottomLeft, BottomRight, Center };
