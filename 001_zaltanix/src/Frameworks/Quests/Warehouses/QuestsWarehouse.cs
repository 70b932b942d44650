/*
 * Stores quests without resolving references: ResolveReferences reports success for every quest
 * without looking anything up.
 */
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.Warehouses;
using zaltanix.corebase;
using Zenject;

namespace Zaltanix.Frameworks.Quests.Warehouses
{
    public class QuestsWarehouse : DataWarehouse<Zaltanix.Core.Game.Base.Model.Quests.Quest>
    {
        protected override bool ResolveReferences(Core.Game.Base.Model.Quests.Quest model)
        {
            return true;
        }
    }
}
