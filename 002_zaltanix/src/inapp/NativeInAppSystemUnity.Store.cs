using System.Linq;
using UnityEngine.Purchasing;

namespace zaltanix.inapp
{
    /// <summary>
    /// The store side of NativeInAppSystemUnity: the products of the game's in-apps and the
    /// purchase flow through the device's store.
    /// </summary>
    public partial class NativeInAppSystemUnity
    {
        /// <summary>
        /// Asks the store for the game's in-app products and keeps them by sku.
        /// </summary>
        public override void RequestInAppsData()
        {
            base.RequestInAppsData();
            Skus = _gameStaticModel.InApps.Select(id => _gameStaticModel.GetInApp(id).sku).Distinct().ToArray();
            foreach (Product product in Store.FetchProducts(Skus))
            {
                nativeInApps[product.id] = new NativeInApp(product.id, product.id, "", product.localizedPriceString,
                    product.isoCurrencyCode, product.isoCurrencyCode, (float)product.localizedPrice);
            }
            areNativeInAppsLoaded = true;
        }

        protected override void DoPurchase(string productId)
        {
            lastPurchaseResult = PURCHASE_RESULT.IN_PROCESS;
            Store.InitiatePurchase(productId, newReceipt =>
            {
                receipt = newReceipt;
                signature = "";
                isTestAccount = false;
                lastPurchaseResult = PURCHASE_RESULT.SUCCESS;
            }, reason =>
            {
                lastPurchaseResult = reason == PurchaseFailureReason.UserCancelled ? PURCHASE_RESULT.CANCEL : PURCHASE_RESULT.ERROR;
            });
        }
    }
}
