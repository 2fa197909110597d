// Stand-in for the ad network: it serves no ads. A load succeeds at once with nothing in it, and each ad that
// would appear or go prints one line.
using System;
using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    internal class AdNetworkClient : IGoogleMobileAdsBannerClient, IGoogleMobileAdsInterstitialClient
    {
        string adUnitId, banner;
        bool loaded;

        public void CreateBannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            this.adUnitId = adUnitId;
            banner = adSize.Width + "x" + adSize.Height + " at " + position;
        }

        public void CreateInterstitialAd(string adUnitId) => this.adUnitId = adUnitId;

        public void LoadAd(AdRequest request) => loaded = true;

        public bool IsLoaded() => loaded;

        public void ShowBannerView() => Console.WriteLine("Ad " + adUnitId + ": banner " + banner + " shown");

        public void HideBannerView() => Console.WriteLine("Ad " + adUnitId + ": banner hidden");

        public void DestroyBannerView() => loaded = false;

        public void ShowInterstitial()
        {
            Console.WriteLine("Ad " + adUnitId + ": interstitial shown");
            loaded = false;
        }

        public void DestroyInterstitial() => loaded = false;

        public void SetInAppPurchaseParams(IInAppPurchaseListener listener, string androidPublicKey) { }
    }
}
