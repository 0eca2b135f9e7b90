namespace GoogleMobileAds.Common
{
    /// <summary>
    /// Internal, so only this assembly can implement or call it; each method reports one ad
    /// lifecycle event.
    /// </summary>
    internal interface IAdListener
    {
        // Called when an ad is successfully received.
        void FireAdLoaded();

        // Called when an ad request failed.
        void FireAdFailedToLoad(string message);

        // Called when an ad opens an overlay that covers the screen.
        void FireAdOpened();

        // Called before dismissing a full screen view.
        void FireAdClosing();

        // Called when the user is about to return to the application after tapping on an ad.
        void FireAdClosed();

        // Called when an ad leaves the application (e.g., to go to the browser).
        void FireAdLeftApplication();
    }
}
