using Zaltanix.Core.Game.Base.Model.Inbox;
using Zaltanix.Core.Game.Base.Model.IncrementalSales;
using Zaltanix.Core.Game.Base.Model.Progress;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.Model.Sales;
using Zaltanix.Core.Game.Base.Model.Statistics;
using zaltanix.core.model.character;
using zaltanix.corebase;
using zaltanix.coreserver.friends;

namespace Zaltanix.Game
{
    /// <summary>
    /// Closes the generic base model over this game's concrete dynamic types, so the rest of the
    /// game can name one type instead of repeating fourteen type arguments.
    /// </summary>
    public class GameDynamicModel : zaltanix.corebase.GameDynamicModel<PlayerDynamicModel, CharacterDynamicModel, ItemDynamicModel, zaltanix.buildings.BuildingDynamicModel, InventoryDynamicModel, ProgressDynamicModel, QuestDynamicModel, QuestGroupDynamicModel, StatisticsDynamicModel, InBoxModel, SaleDynamicModel, IncrementalSaleDynamicModel, FriendModel, SuggestedFriendsModel>, Zaltanix.Frameworks.Clans.Model.IClansContainer
    {
        /// <summary>
        /// The clans the server sent, by id (the clans' warehouse is filled from them).
        /// </summary>
        public System.Collections.Generic.Dictionary<string, Zaltanix.Frameworks.Clans.Model.ClanDynamicModel> clans = new System.Collections.Generic.Dictionary<string, Zaltanix.Frameworks.Clans.Model.ClanDynamicModel>();

        public System.Collections.Generic.IEnumerable<string> Clans => clans.Keys;

        public Zaltanix.Frameworks.Clans.Model.ClanDynamicModel GetClan(string clanId)
        {
            Zaltanix.Frameworks.Clans.Model.ClanDynamicModel clan;
            clans.TryGetValue(clanId, out clan);
            return clan;
        }
    }
}
