// Stand-in for the ad plugin's BannerView: forwards to the ad-network stand-in client.
using GoogleMobileAds.Common;

namespace GoogleMobileAds.Api
{
    public class BannerView
    {
        readonly IGoogleMobileAdsBannerClient client = new AdNetworkClient();

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            client.CreateBannerView(adUnitId, adSize, position);
        }

        public void LoadAd(AdRequest request) => client.LoadAd(request);
        public void Show() => client.ShowBannerView();
        public void Hide() => client.HideBannerView();
    }
}
