/*
 * Static fields giving the string names of the car's states: in air, on spline, hit against
 * obstacle, finished and restarting.
 */
using UnityEngine;

public class CarStatesNames
{
	public static string InAir = "CarStateInAir";
	public static string OnSpline = "CarStateOnSpline";
	public static string HitAgainstObstacle = "CarStateHitAgainstObstacle";
	public static string Finished = "CarStateFinished";
	public static string Restarting = "CarStateRestarting";
}
