using System.IO;
using UnityEngine;

public class Const
{
	public static int BinaryVersion = 2;

	/// <summary>
	/// The file paths sit under persistentDataPath and are rebuilt on every access.
	/// </summary>
	public static string ScreenshotFilepath => Path.Combine(Application.persistentDataPath, "SavedScreen.png");

	public static string GifFilepath => Path.Combine(Application.persistentDataPath, "SavedScreen.gif");

	public static string TuningFilepath => Path.Combine(Application.persistentDataPath, "Tuning.bytes");

	public static string[] TimeTypes = new string[3]
	{
		"all",
		"weekly",
		"daily"
	};

	public static string GetAdsAppID()
	{
		return "YOUR_ADMOB_APP_ID";
	}

	/// <summary>
	/// These ad unit IDs go to the ad constructors and to the rewarded LoadAd call in AdsManager.
	/// </summary>
	public static string GetBannerID()
	{
		return "YOUR_ADMOB_BANNER_UNIT_ID";
	}

	public static string GetInterstitialID()
	{
		return "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";
	}

	public static string GetRewardedVideoID()
	{
		return "YOUR_ADMOB_REWARDED_VIDEO_UNIT_ID";
	}
}
