// Stand-in for the Unity Ads helper (an ad service, not rebuilt): an ad is always ready, "plays" at
// once and runs the finished callback.
using System;

public static class UnityAdsHelper
{
	public static bool IsReady() { return true; }

	public static void ShowAd(string zone, Action finished)
	{
		Console.WriteLine("[Unity Ads] " + zone + " played");
		finished();
	}
}
