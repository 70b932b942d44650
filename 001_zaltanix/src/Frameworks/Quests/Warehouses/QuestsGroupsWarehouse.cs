/*
 * Fills each quest group's quest map from the quests warehouse when the group's references are
 * resolved.
 */
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.Warehouses;
using zaltanix.corebase;
using Zenject;

namespace Zaltanix.Frameworks.Quests.Warehouses
{
    public class QuestsGroupsWarehouse : DataWarehouse<QuestGroup>
    {
        [Inject] private IWarehouse<Core.Game.Base.Model.Quests.Quest> _questsWarehouse;
        
        protected override bool ResolveReferences(QuestGroup model)
        {
            var result = true;
            // A missing quest makes the result false, but the loop goes on, so every quest that is
            // found is still stored by its Id; an empty list yields true.
            for (int i = 0; i < model.Data.quests.Length; i++)
            {
                var quest = _questsWarehouse.Find(model.Data.quests[i]);
                if (quest == null)
                {
                    result = false;
                    continue;
                }
                model.Quests[quest.Id] = quest;
            }
            return result;
        }
    }
}
