/*
 * Two cloud layer identifiers, Zero and One, valued 0 and 1.
 */
using UnityEngine;

public enum CloudLayerId { Zero, One };
