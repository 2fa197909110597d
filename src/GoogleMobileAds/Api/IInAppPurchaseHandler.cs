using GoogleMobileAds.Api;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Game class must implement this to handle IAP checkout flow.
    /// </summary>
    public interface IInAppPurchaseHandler
    {
        // Called when an in-app purchase request from AdMob is received.
        void OnInAppPurchaseFinished(IInAppPurchaseResult result);

        // Called to check if a certain sku is a valid purchase item.
        bool IsValidPurchase(string sku);

        // Return the android public key if supporting Android.
        string AndroidPublicKey { get; }
    }
}
