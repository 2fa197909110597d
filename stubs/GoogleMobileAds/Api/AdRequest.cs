// Stand-in for the ad plugin's AdRequest: the ad network behind it is not here, so a request carries nothing.
namespace GoogleMobileAds.Api
{
    public class AdRequest { }
}
