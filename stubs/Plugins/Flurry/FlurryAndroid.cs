// Stand-in for Prime31's FlurryAndroid (Flurry offer catalog): logs only, no offers.
using UnityEngine;

public class FlurryAndroid
{
	public static void getOffer(string hook)
	{
		Debug.Log("FlurryAndroid.getOffer " + hook + ": no offers");
	}

	public static void openCatalog(string hook)
	{
		Debug.Log("FlurryAndroid.openCatalog " + hook + ": no catalog");
	}
}
