using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    // Defines the functionality needed by the GoogleMobileAdBanner class to
    // communicate with the native components.
    internal interface IGoogleMobileAdsBannerClient
    {
        // Creates the banner view.
        void CreateBannerView(string adUnitId, AdSize adSize, AdPosition position);

        // Loads an ad by synchronously making a request via the Mobile Ads SDK,
        // displaying the creative, then leaving the application. Please note the
        // loading and presenting of an ad should not be part of any user initiated
        // action as it would result in a poor user experience.
        void LoadAd(AdRequest request);

        // Shows the ad.
        void ShowBannerView();

        // Hides the ad.
        void HideBannerView();

        // Destroys the bannerView.
        void DestroyBannerView();
    }
}
