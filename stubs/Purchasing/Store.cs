// Stand-in for the app store's billing (Unity IAP's store controller): it lists the products asked for (with the price a test's own call gives, else none) and declines every purchase unless a test's own call sets the next one paid.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum PurchaseFailureReason
    {
        PaymentDeclined,
        UserCancelled
    }

    public class Product
    {
        public string id;
        public string localizedPriceString = "";
        public string isoCurrencyCode = "";
        public decimal localizedPrice;
    }

    public static class Store
    {
        private static readonly Dictionary<string, Product> _prices = new Dictionary<string, Product>();

        /// <summary>Set by a test's own call only: the next purchase is paid with this receipt.</summary>
        public static string nextPaidReceipt;

        /// <summary>Set by a test's own call only: the next purchase is cancelled by the user.</summary>
        public static bool nextCancelled;

        public static readonly List<string> purchasesAsked = new List<string>();

        public static void Reset()
        {
            _prices.Clear();
            nextPaidReceipt = null;
            nextCancelled = false;
            purchasesAsked.Clear();
        }

        /// <summary>A test's own call: the store's price of a product.</summary>
        public static void SetPrice(string id, decimal price, string currencyCode)
        {
            _prices[id] = new Product { id = id, localizedPrice = price, isoCurrencyCode = currencyCode, localizedPriceString = price.ToString(System.Globalization.CultureInfo.InvariantCulture) };
        }

        public static Product[] FetchProducts(IEnumerable<string> ids)
        {
            return ids.Select(id => _prices.TryGetValue(id, out Product p) ? p : new Product { id = id }).ToArray();
        }

        public static void InitiatePurchase(string productId, Action<string> onPaid, Action<PurchaseFailureReason> onFailed)
        {
            purchasesAsked.Add(productId);
            string receipt = nextPaidReceipt;
            bool cancelled = nextCancelled;
            nextPaidReceipt = null;
            nextCancelled = false;
            if (receipt != null) onPaid(receipt);
            else onFailed(cancelled ? PurchaseFailureReason.UserCancelled : PurchaseFailureReason.PaymentDeclined);
        }
    }
}
