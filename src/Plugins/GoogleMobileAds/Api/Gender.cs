#if UNITY_EDITOR || (!UNITY_IOS && !UNITY_ANDROID)
using UnityEngine;
#endif

namespace GoogleMobileAds.Api
{
    // Denotes the possible genders that can be sent in ad requests.
    public enum Gender : int
    {
        // Bidder-specific value for unknown.
        Unknown = 0,
        // Bidder-specific value for male.
        Male = 1,
        // Bidder-specific value for female.
        Female = 2,
    }
}
