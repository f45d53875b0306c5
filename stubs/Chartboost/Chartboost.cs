// Stand-in for the Chartboost SDK (ChartboostSDK): an ad service that caches nothing, so it never has an ad to show and never raises its events.
using System;

namespace ChartboostSDK
{
    public class CBLocation
    {
        public static readonly CBLocation Default = new CBLocation("Default");

        readonly string name;

        CBLocation(string name) { this.name = name; }

        public override string ToString() { return name; }
    }

    public static class Chartboost
    {
        public static event Action<CBLocation, int> didCompleteRewardedVideo;
        public static event Action<CBLocation> didDismissInterstitial;

        public static void setAutoCacheAds(bool autoCacheAds) { }
        public static void cacheInterstitial(CBLocation location) { }
        public static void cacheRewardedVideo(CBLocation location) { }
        public static bool hasInterstitial(CBLocation location) { return false; }
        public static bool hasRewardedVideo(CBLocation location) { return false; }
        public static void showInterstitial(CBLocation location) { }
        public static void showRewardedVideo(CBLocation location) { }
    }
}
