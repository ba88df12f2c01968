/*
 * Lists the ammo kinds as int-backed values, with None at 0.
 */
using UnityEngine;

public enum AmmoType : int { None, Revival, RocketJump, BulletTime, TimeBonus, Invulnerability };
