/*
 * Holds the player's saved records in thirteen kinds, from players and characters to sales and the
 * two kinds of chests. Every kind has an enumeration of its ids, a setter that takes an id and a
 * record, a remover, a count and a getter returning that kind's data as one serialized string.
 * Every kind but progress also has a getter by id. Calls such as the friends calls and
 * CallStartOpen receive this model injected under the id "localplayer".
 */
using System.Collections.Generic;
using zaltanix.buildings;
using zaltanix.core.model.character;
using Zaltanix.Core.Game.Base.Model.Inbox;
using Zaltanix.Core.Game.Base.Model.IncrementalSales;
using Zaltanix.Core.Game.Base.Model.Progress;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.Model.Sales;
using Zaltanix.Core.Game.Base.Model.Statistics;

namespace zaltanix.corebase
{
    /// <summary>
    /// The player's saved records (the dynamic model), filled from the login reply.
    /// </summary>
    public interface IGameDynamicModel
    {
        /// <summary>
        /// Ids of the stored players; each kind down to FreeChests has its own enumeration of ids.
        /// </summary>
        IEnumerable<string> Players { get; }

        IEnumerable<string> Characters { get; }

        IEnumerable<string> Items { get; }

        IEnumerable<string> Buildings { get; }

        IEnumerable<string> Inventories { get; }

        /// <summary>
        /// Progress is the one kind with no getter by id. It is read through
        /// GetProgressByTemplateId or GetProgressLevel, though SetProgress and RemoveProgress take
        /// an id.
        /// </summary>
        IEnumerable<string> Progress { get; }

        IEnumerable<string> Quests { get; }

        IEnumerable<string> QuestsGroups { get; }

        IEnumerable<string> Statistics { get; }

        IEnumerable<string> Sales { get; }

        IEnumerable<string> IncrementalSales { get; }

        /// <summary>
        /// PlayerChests and FreeChests both hold ChestDynamicModel records but through separate
        /// members, so a chest is looked up in the set it was stored in.
        /// </summary>
        IEnumerable<string> PlayerChests { get; }

        IEnumerable<string> FreeChests { get; }

        PlayerDynamicModel GetPlayer(string id);

        SaleDynamicModel GetSale(string id);

        IncrementalSaleDynamicModel GetIncrementalSale(string id);

        /// <summary>
        /// Takes no id, unlike GetCharacter, so the main character is picked by the model itself
        /// rather than by the caller.
        /// </summary>
        CharacterDynamicModel GetMainCharacter();

        CharacterDynamicModel GetCharacter(string id);

        ItemDynamicModel GetItem(string id);

        BuildingDynamicModel GetBuilding(string id);

        InventoryDynamicModel GetInventory(string id);

        /// <summary>
        /// Looks an inventory up by its template id rather than by its own id.
        /// </summary>
        InventoryDynamicModel GetInventoryByTemplateId(string templateId);

        ProgressDynamicModel GetProgressByTemplateId(string templateId);

        /// <summary>
        /// Gives the progress level for a template id as a plain int, without handing out the
        /// ProgressDynamicModel.
        /// </summary>
        int GetProgressLevel(string templateId);

        QuestDynamicModel GetQuest(string id);

        QuestGroupDynamicModel GetQuestGroup(string id);

        StatisticsDynamicModel GetStatistic(string id);

        ChestDynamicModel GetPlayerChest(string id);

        ChestDynamicModel GetFreeChest(string id);

        /// <summary>
        /// The inbox has a getter only: no id, setter, remover, count or serialized form is
        /// declared for it.
        /// </summary>
        InBoxModel GetInbox();

        /// <summary>
        /// Each setter takes the key id alongside the record it stores.
        /// </summary>
        void SetPlayer(string id, PlayerDynamicModel player);

        void SetCharacter(string id, CharacterDynamicModel character);

        void SetItem(string id, ItemDynamicModel item);

        void SetBuilding(string id, BuildingDynamicModel building);

        void SetInventory(string id, InventoryDynamicModel inventory);

        void SetProgress(string id, ProgressDynamicModel value);

        void SetQuest(string id, QuestDynamicModel quest);

        void SetQuestsGroup(string id, QuestGroupDynamicModel questGroup);

        void SetStatistic(string id, StatisticsDynamicModel statistic);

        void SetSale(string id, SaleDynamicModel sale);

        void SetIncrementalSale(string id, IncrementalSaleDynamicModel incrementalSale);

        void SetPlayerChest(string id, ChestDynamicModel chest);

        void SetFreeChest(string id, ChestDynamicModel chest);

        void RemovePlayer(string id);

        void RemoveCharacter(string id);

        void RemoveItem(string id);

        void RemoveBuilding(string id);

        void RemoveInventory(string id);

        void RemoveProgress(string id);

        void RemoveQuest(string id);

        void RemoveQuestsGroup(string id);

        void RemoveStatistic(string id);

        void RemoveSale(string id);

        void RemoveIncrementalSale(string id);

        void RemovePlayerChest(string id);

        void RemoveFreeChest(string id);

        /// <summary>
        /// One count per kind, thirteen in all.
        /// </summary>
        int GetPlayerCount();

        int GetCharacterCount();

        int GetItemCount();

        int GetBuildingCount();

        int GetInventoryCount();

        int GetProgressCount();

        int GetQuestsCount();

        int GetQuestsGroupsCount();

        int GetStatisticsCount();

        int GetSalesCount();

        int GetIncrementalSalesCount();

        int GetPlayerChestsCount();

        int GetFreeChestsCount();

        /// <summary>
        /// Buildings are the only kind also offered as an array.
        /// </summary>
        BuildingDynamicModel[] GetBuildingsArray();

        /// <summary>
        /// One string per kind holding that kind's data in serialized form.
        /// </summary>
        string GetSerializedPlayerData();

        string GetSerializedCharacterData();

        string GetSerializedItemsData();

        string GetSerializedBuildingsData();

        string GetSerializedInventoryData();

        string GetSerializedProgressData();

        string GetSerializedQuestsData();

        string GetSerializedQuestsGroupsData();

        string GetSerializedStatisticsData();

        string GetSerializedSalesData();

        string GetSerializedIncrementalSalesData();

        string GetSerializedPlayerChestData();

        string GetSerializedFreeChestData();
    }
}
