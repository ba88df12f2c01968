/*
 * Serializable replay action kinds and the replay event record: a ushort time from 0 to 65535,
 * position, speed, spline and action.
 */
using System;
using UnityEngine;




[Serializable]
public enum ReplayAction { nothing, air_point, spline_point, reception_point, jump, side_up, side_down, speed_change, get_pill, revival, end_of_replay };

[Serializable]
public struct ReplayEvent
{
    public ushort time;
    public float pos;
    public float speed_alt;
    public int spline_id;
    public ReplayAction action;
}
