/*
 * Immutable analytics record of a real-money purchase, with every field set once by the
 * constructor.
 */
namespace Zaltanix.Core.Analytics
{
    /// <summary>
    /// When user buys something with real money or real currency
    /// </summary>
    public class BusinessEvent : IEvent
    {
        public readonly string ItemType;

        public readonly string ItemId;

        /// <summary>
        /// The numeric price is kept separately from PriceString, its text form.
        /// </summary>
        public readonly float Price;

        public readonly string PriceString;

        public readonly string Currency;

        public readonly string Screen;
        
        public readonly string Receipt;

        public readonly string Signature;

        /// <summary>
        /// receipt and signature are optional and stay null when omitted, so any reader of these
        /// fields must handle purchases that have neither.
        /// </summary>
        public BusinessEvent(
            string itemType,
            string itemId,
            float price,
            string priceString,
            string currency,
            string screen,
            string receipt = null,
            string signature = null
        )
        {
            ItemType = itemType;
            ItemId = itemId;
            Price = price;
            PriceString = priceString;
            Currency = currency;
            Screen = screen;
            Receipt = receipt;
            Signature = signature;
        }
    }
}
