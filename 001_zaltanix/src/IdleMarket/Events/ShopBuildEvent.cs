/*
 * Message-bus event carrying the GeneratorController that was built, held in a read-only field.
 */
using Zaltanix.IdleMarket.Generators;
using Zaltanix.Messaging;

namespace Zaltanix.IdleMarket.Events
{
    public class ShopBuildEvent : IMessageBusEvent
    {
        public readonly GeneratorController Generator;

        public ShopBuildEvent(GeneratorController generator)
        {
            Generator = generator;
        }
    }
}
