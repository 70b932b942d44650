namespace Zaltanix.Core.Game.Base.Model.IncrementalSales
{
    /// <summary>
    /// Per the field comments, each purchase scales base_price by by_purchase_multiplier, so a
    /// multiplier of 1 keeps the price flat; times_purchased and limit bound how often it is
    /// bought.
    /// </summary>
    public class IncrementalSaleDynamicModel
    {
        public string id;
        public string prize;// External prize ID that can come from gachas, for example
        public string type; //INCREMENTAL (one by one) | PACKAGE (amount purchased in one single purchase)
        public int amount; //Amount to sale
        public int limit; //Limit to purchase
        public string resource;// Resource to charge from the player, ex: gold, gems, etc.
        public int base_price; // Base price for the resource type. Each purchase increments the value by x
        public int by_purchase_multiplier; // Multiplies the base_price in each purchase. If it's 1 there will not be any changes in the prices.
        public int times_purchased;// How many times the sale has been purchased
        public int end_time;// When the sale will expire
    }
    
}
