/*
 * Defines what a handler receives: the product id and a call to finish.
 */
using GoogleMobileAds.Api;

namespace GoogleMobileAds.Api
{
    public interface IInAppPurchaseResult
    {
        void FinishPurchase();

        string ProductId { get; }
    }
}
