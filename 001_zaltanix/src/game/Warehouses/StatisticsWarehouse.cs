/*
 * Holds statistics; resolving one needs no links and always succeeds.
 */
using Zaltanix.Frameworks.Statistics;
using zaltanix.corebase;

namespace Zaltanix.Game.Warehouses
{
    public class StatisticsWarehouse : DataWarehouse<Statistic>
    {
        protected override bool ResolveReferences(Statistic model)
        {
            return true;
        }
    }
}
