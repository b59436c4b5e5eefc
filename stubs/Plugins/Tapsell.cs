// Stands in for the Tapsell rewarded-video ad SDK (namespace TapsellSDK) as TapsellManager asks it for an ad.
// No ad network is reachable here: every request answers that no ad is available.
using System;

namespace TapsellSDK
{
    public class TapsellAd
    {
    }

    public static class Tapsell
    {
        public static void RequestAd(string zoneId, Action<TapsellAd> onAdAvailable, Action<string> onNoAdAvailable)
        {
            onNoAdAvailable(zoneId);
        }
    }
}
