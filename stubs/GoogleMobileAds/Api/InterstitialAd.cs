// Stand-in for the ad plugin's InterstitialAd: forwards to the ad-network stand-in client.
using GoogleMobileAds.Common;

namespace GoogleMobileAds.Api
{
    public class InterstitialAd
    {
        readonly IGoogleMobileAdsInterstitialClient client = new AdNetworkClient();

        public InterstitialAd(string adUnitId)
        {
            client.CreateInterstitialAd(adUnitId);
        }

        public void LoadAd(AdRequest request) => client.LoadAd(request);
        public bool IsLoaded() => client.IsLoaded();
        public void Show() => client.ShowInterstitial();
    }
}
