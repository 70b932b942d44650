namespace Zaltanix.Core.Analytics
{
    /// <summary>
    /// When user begins checkout for a specific item (shows store UI or similar)
    /// </summary>
    public class CheckoutInitiatedEvent : IEvent
    {
        public readonly string itemType;
        public readonly string itemId;
        public readonly float price;
        public readonly string currency;

        /// <summary>
        /// Always true, since no constructor sets it.
        /// </summary>
        public readonly bool isPaymentInfoAvailable = true;

        public CheckoutInitiatedEvent(string newItemType, string newItemId, float newPrice, string newCurrency)
        {
            itemType = newItemType;
            itemId = newItemId;
            price = newPrice;
            currency = newCurrency;
        }
    }
}
