/*
 * Stores clan models in a DataWarehouse whose reference resolution accepts every clan without
 * further lookups.
 */
using Zaltanix.Frameworks.Clans.Model;
using zaltanix.corebase;

namespace Zaltanix.Frameworks.Clans.Warehouses
{
    public class ClanWarehouse : DataWarehouse<IClan>
    {
        protected override bool ResolveReferences(IClan model)
        {
            return true;
        }
    }
}
