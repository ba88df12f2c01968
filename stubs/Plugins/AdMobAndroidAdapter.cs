// Stand-in for the ad service's adapter (banner ads on the phone): no ad is shown here; it only
// keeps the two switches the game sets and reads.
public static class AdMobAndroidAdapter
{
	// whether the banner should be on screen
	public static bool Visible;

	// set once the no-ads product is owned
	public static bool NoAdvertissement;
}
