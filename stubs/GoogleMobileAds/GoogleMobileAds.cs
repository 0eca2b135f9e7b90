// Stands in for the Google Mobile Ads (AdMob) Unity plug-in: GoogleMobileAds.Api.AdSize and AdRequest (named by
// the plug-in interfaces in the game's tree) and InterstitialAd, what an AdMob script needs to load and show an
// interstitial. There is no ad network here: a load gives a local blank ad on the next frame (AdLoaded); each one
// shown is recorded in InterstitialAd.Shown and printed. AdPosition, Gender and the plug-in's Common interfaces are
// in the game's tree (so no BannerView here: it would need AdPosition).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public class AdSize
	{
	}

	public class AdRequest
	{
		AdRequest() { }

		public class Builder
		{
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class InterstitialAd
	{
		// Host side (not the plug-in's): the ad unit ids of the interstitials shown.
		public static readonly List<string> Shown = new List<string>();

		public event EventHandler<EventArgs> AdLoaded;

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
					Debug.Log("[AdMob] no ad unit id: nothing loaded");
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
		}

		public void Destroy() { destroyed = true; }
	}
}
