// Stand-ins for the ad SDKs (GoogleMobileAds.Api and UnityEngine.Advertisements): a loaded interstitial
// becomes ready and Show logs that it showed; nothing is drawn or paid.
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition { Bottom }

    public class AdRequest
    {
        public class Builder
        {
            public Builder AddTestDevice(string deviceId) { return this; }
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class BannerView
    {
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }
    }

    public class InterstitialAd
    {
        readonly string m_AdUnitId;
        bool m_Loaded;

        public InterstitialAd(string adUnitId) { m_AdUnitId = adUnitId; }
        public void LoadAd(AdRequest request) { m_Loaded = true; }
        public bool IsLoaded() { return m_Loaded; }

        public void Show()
        {
            UnityEngine.Debug.Log("Interstitial ad shown: " + m_AdUnitId);
            m_Loaded = false;
        }
    }

    public class CustomNativeTemplateAd { }
}

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        /// <summary>Placements a test has made not ready; every other one is ready.</summary>
        public static readonly HashSet<string> NotReady = new HashSet<string>();

        public static bool IsReady(string placementId) { return !NotReady.Contains(placementId); }
    }
}
