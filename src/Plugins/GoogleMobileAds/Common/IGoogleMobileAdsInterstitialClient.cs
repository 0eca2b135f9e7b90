using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    // Defines the functionality needed by the GoogleMobileAdInterstitial class to
    // communicate with the native components.
    internal interface IGoogleMobileAdsInterstitialClient
    {
        // Instantiates the interstitial ad.
        void CreateInterstitialAd(string adUnitId);

        // Loads an ad by synchronously making a request via the Mobile Ads SDK,
        // displaying the creative. Please note the loading and presenting of an ad
        // should not be part of any user initiated action as it would result in a
        // poor user experience.
        void LoadAd(AdRequest request);

        // Returns true if an ad is currently loaded; false otherwise.
        bool IsLoaded();

        // Shows the ad.
        void ShowInterstitial();

        // Destroys the interstitial ad.
        void DestroyInterstitial();
    }
}
