// Stands in for the Chartboost Unity SDK (ChartboostSDK.Chartboost, CBLocation). There is no ad network here: an ad
// is a local blank impression. Each one shown is recorded in Chartboost.Shown and printed. A rewarded video must be
// cached first (cacheRewardedVideo, ready on the next frame); watching it pays the reward set for the app on the
// Chartboost dashboard, here the environment variable JFM_CHARTBOOST_REWARD (default 10), on the next frame.
// CBImpressionError is in the game's tree (Assets/Plugins/Chartboost).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK
{
	public sealed class CBLocation
	{
		public static readonly CBLocation MainMenu = new CBLocation("Main Menu");
		public static readonly CBLocation GameScreen = new CBLocation("Game Screen");
		public static readonly CBLocation LevelComplete = new CBLocation("Level Complete");
		public static readonly CBLocation GameOver = new CBLocation("Game Over");
		readonly string name;
		CBLocation(string name) { this.name = name; }
		public override string ToString() { return name; }
	}

	public static class Chartboost
	{
		public static event Action<CBLocation, int> didCompleteRewardedVideo;

		// Host side (not the SDK's): the impressions shown, e.g. "interstitial Level Complete".
		public static readonly List<string> Shown = new List<string>();
		static readonly HashSet<CBLocation> cachedVideos = new HashSet<CBLocation>();

		static int Reward
		{
			get
			{
				int reward;
				return int.TryParse(Environment.GetEnvironmentVariable("JFM_CHARTBOOST_REWARD"), out reward) ? reward : 10;
			}
		}

		public static void cacheRewardedVideo(CBLocation location)
		{
			SdkCallbacks.Later(delegate { cachedVideos.Add(location); });
		}

		public static void showRewardedVideo(CBLocation location)
		{
			if (!cachedVideos.Remove(location))
			{
				Debug.Log("[Chartboost] no rewarded video cached at " + location);
				return;
			}
			Show("rewarded video " + location);
			int reward = Reward;
			SdkCallbacks.Later(delegate { if (didCompleteRewardedVideo != null) didCompleteRewardedVideo(location, reward); });
		}

		/// <summary>
		/// Only records and logs the impression; the SDK also raises display, click and dismiss
		/// events, which never fire here.
		/// </summary>
		public static void showInterstitial(CBLocation location) { Show("interstitial " + location); }

		static void Show(string what)
		{
			Shown.Add(what);
			Debug.Log("[Chartboost] shown " + what);
		}
	}
}
