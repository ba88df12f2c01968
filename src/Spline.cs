/*
 * Spline kinds by speed effect, and the side of a spline.
 */
using UnityEngine;

public enum SplineType { Normal, SpeedUp, SlowDown };

public enum SplineSide { Above, Below };
