/*
 * Message-bus event carrying a generator; the constructor accepts only GeneratorController but
 * exposes it through the base type.
 */
using Zaltanix.IdleMarket.Generators;
using Zaltanix.Messaging;

namespace Zaltanix.IdleMarket.Events
{
    public class HireEmployeeEvent : IMessageBusEvent
    {
        public GeneratorControllerBase Generator { get; }

        public HireEmployeeEvent(GeneratorController generator)
        {
            Generator = generator;
        }
    }
}
