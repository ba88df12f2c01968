/*
 * Anchor choices for placing GUI elements horizontally and vertically.
 */
using UnityEngine;

public enum GUIHorizontalAnchor { Left, Right, Center };
public enum GUIVerticalAnchor { Top, Center, Bottom };
