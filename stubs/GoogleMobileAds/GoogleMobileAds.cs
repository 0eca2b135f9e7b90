// Stands in for the Google Mobile Ads (AdMob) Unity plug-in: GoogleMobileAds.Api.AdSize and AdRequest (named by
// the plug-in interfaces in the game's tree) and InterstitialAd, what an AdMob script needs to load and show an
// interstitial. There is no ad network here: a load gives a local blank ad on the next frame; each one shown is
// recorded in InterstitialAd.Shown and printed, opens, and closes on the next frame. AdPosition, Gender and the
// plug-in's Common interfaces are in the game's tree (so no BannerView here: it would need AdPosition).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public class AdSize
	{
		public static readonly AdSize Banner = new AdSize(320, 50);
		public static readonly AdSize MediumRectangle = new AdSize(300, 250);
		public static readonly AdSize IABBanner = new AdSize(468, 60);
		public static readonly AdSize Leaderboard = new AdSize(728, 90);
		public AdSize(int width, int height) { Width = width; Height = height; }
		public int Width { get; private set; }
		public int Height { get; private set; }
	}

	public class AdRequest
	{
		public const string TestDeviceSimulator = "SIMULATOR";
		public List<string> TestDevices { get; private set; }
		public List<string> Keywords { get; private set; }

		AdRequest(Builder b)
		{
			TestDevices = new List<string>(b.testDevices);
			Keywords = new List<string>(b.keywords);
		}

		public class Builder
		{
			internal readonly List<string> testDevices = new List<string>();
			internal readonly List<string> keywords = new List<string>();
			public Builder AddTestDevice(string deviceId) { testDevices.Add(deviceId); return this; }
			public Builder AddKeyword(string keyword) { keywords.Add(keyword); return this; }
			public AdRequest Build() { return new AdRequest(this); }
		}
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message { get; set; }
	}

	public class InterstitialAd
	{
		// Host side (not the plug-in's): the ad unit ids of the interstitials shown.
		public static readonly List<string> Shown = new List<string>();

		public event EventHandler<EventArgs> AdLoaded, AdOpened, AdClosing, AdClosed;
		public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;

		readonly string adUnitId;
		bool loaded, destroyed;

		public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

		void Fire(EventHandler<EventArgs> handler) { if (handler != null && !destroyed) handler(this, EventArgs.Empty); }

		public void LoadAd(AdRequest request)
		{
			SdkCallbacks.Later(delegate {
				if (destroyed) return;
				if (string.IsNullOrEmpty(adUnitId))
				{
					if (AdFailedToLoad != null) AdFailedToLoad(this, new AdFailedToLoadEventArgs { Message = "Invalid ad unit id" });
					return;
				}
				loaded = true;
				Fire(AdLoaded);
			});
		}

		public bool IsLoaded() { return loaded && !destroyed; }

		public void Show()
		{
			if (!IsLoaded())
			{
				Debug.Log("[AdMob] interstitial " + adUnitId + " is not loaded");
				return;
			}
			loaded = false;
			Shown.Add(adUnitId);
			Debug.Log("[AdMob] shown interstitial " + adUnitId);
			Fire(AdOpened);
			SdkCallbacks.Later(delegate { Fire(AdClosing); Fire(AdClosed); });
		}

		public void Destroy() { destroyed = true; }
	}
}
