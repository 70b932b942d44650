/*
 * Wraps an IncrementalSaleDynamicModel and exposes its fields as read-only properties, with Id
 * reading and writing through to the data.
 */
using Zaltanix.Frameworks.MVC;

namespace Zaltanix.Core.Game.Base.Model.IncrementalSales
{
    public class IncrementalSale : IIncrementalSale, IModel
    {
        public string Id
        {
            get { return Data.id; }
            set { Data.id = value; }
        }

        public IncrementalSaleDynamicModel Data { get; private set; }

        public string Prize { get => Data.prize; }

        public string Type { get => Data.type; }

        public int Amount { get => Data.amount; }

        public int Limit { get => Data.limit; }

        public string Resource { get => Data.resource; }

        public int BasePrice { get => Data.base_price; }

        public int Multiplier { get => Data.by_purchase_multiplier; }

        public int TimesPurchased { get => Data.times_purchased; }

        public int EndTime { get => Data.end_time; }

        /// <summary>
        /// Until this is called Data is null, so every property throws a NullReferenceException.
        /// Calling it again swaps the backing data.
        /// </summary>
        public virtual void AssociateWith(IncrementalSaleDynamicModel data)
        {
            Data = data;
        }
    }
}
