using UnityEngine;
using GoogleMobileAds.Api;

// Межстраничная реклама AdMob (объект "AdMob", AdsController шлёт RequestInterstitial)
public class AdMob : MonoBehaviour {
	
	public string adUnitId;		// идентификатор рекламного блока
	
	private InterstitialAd interstitial;
	
	void RequestInterstitial() {
		if (interstitial != null) {
			interstitial.Destroy();
		}
		interstitial = new InterstitialAd(adUnitId);
		interstitial.AdLoaded += HandleAdLoaded;
		interstitial.LoadAd(new AdRequest.Builder().Build());
	}
	
	void HandleAdLoaded(object sender, System.EventArgs args) {
		interstitial.Show();
	}
}
