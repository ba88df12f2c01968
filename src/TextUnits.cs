/*
 * Whether text sizes are given in pixels or screen-normalized units.
 */
using UnityEngine;

public enum TextUnits { Pixels, ScreenNormalized };
