// Stand-in for Prime31's ChartBoostAndroid (Chartboost interstitial ads): logs only, never has an ad cached.
using UnityEngine;

public class ChartBoostAndroid
{
	public static void init(string appId, string appSignature)
	{
		Debug.Log("ChartBoostAndroid.init (stand-in, no ads)");
	}

	public static void cacheInterstitial(string location)
	{
		Debug.Log("ChartBoostAndroid.cacheInterstitial " + location + ": nothing cached");
	}

	public static bool hasCachedInterstitial(string location)
	{
		return false;
	}

	public static void showInterstitial(string location)
	{
		Debug.Log("ChartBoostAndroid.showInterstitial " + location + ": no ad");
	}
}
