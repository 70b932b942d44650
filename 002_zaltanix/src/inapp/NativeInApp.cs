/*
 * Holds one store product's data: its store id, the texts for the purchase dialog, and its price
 * as both a display string and a float, with currency symbol and ISO code. Values are set only
 * through SetData, which the full constructor calls; the empty constructor leaves the strings null
 * and priceValue 0.
 */
namespace zaltanix.inapp
{
    public class NativeInApp
    {
		public string sku { get; private set; }		//  Store ID
		public string title { get; private set; }	//  Title shown in the IAB modal
		public string description { get; private set; }	//  Description shown in the IAB modal
		public string price { get; private set; }	//  Formatted price - "1.99"
		public string currencySymbol { get; private set; }	//  Currency symbol - "€"
		public string currencyCode { get; private set; }	//  ISO 4217 - "EUR"
		public float priceValue { get; private set; }		//  Price as float - 1.99

        public NativeInApp()
        {
        }
        public NativeInApp(string newId, string newTitle, string newDescription, string newPrice, string newCurrencySimbol, string newCurrencyCode, float newPriceValue)
        {
            SetData(newId, 
                    newTitle, 
                    newDescription, 
                    newPrice, 
                    newCurrencySimbol, 
                    newCurrencyCode,
                    newPriceValue);
        }

        /// <summary>
        /// Replaces all seven values at once; no argument is checked, so null strings are stored as
        /// given.
        /// </summary>
        public void SetData(string newId, string newTitle, string newDescription, string newPrice, string newCurrencySimbol, string newCurrencyCode, float newPriceValue)
        {
            sku = newId;
            title = newTitle;
            description = newDescription;
            price = newPrice;
            currencySymbol = newCurrencySimbol;
            currencyCode = newCurrencyCode;
            priceValue = newPriceValue;
        }

    }
}
