#if UNITY_EDITOR || (!UNITY_IOS && !UNITY_ANDROID)
using UnityEngine;
#endif

namespace GoogleMobileAds.Api
{
    // Denotes the possible positions for an ad banner view inside a UIViewController's safe area
    // https://developers.google.com/admob/ios/api/reference/Enums/GADAdPosition.html
    public enum AdPosition { Top, Bottom }
}
