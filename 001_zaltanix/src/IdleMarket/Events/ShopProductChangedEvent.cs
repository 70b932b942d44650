/*
 * Message-bus event carrying a generator's model and the index of its selected product, both
 * read-only fields assigned by the constructor.
 */
using Zaltanix.IdleMarket.Generators;
using Zaltanix.Messaging;

namespace Zaltanix.IdleMarket.Events
{
    public class ShopProductChangedEvent : IMessageBusEvent
    {
        public readonly GeneratorModel generator;
        public readonly int productIndex;

        public ShopProductChangedEvent(GeneratorModel generator, int productIndex)
        {
            this.generator = generator;
            this.productIndex = productIndex;
        }
    }
}
