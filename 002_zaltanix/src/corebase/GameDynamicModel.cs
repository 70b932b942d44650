/*
 * Holds a game's changing state in thirteen string-keyed dictionaries and in single inbox, friends
 * and suggested-friends objects. The generic parameters let a game plug in its own model
 * subclasses. Callers read, write, remove and count entries through non-generic IGameDynamicModel
 * methods, which convert between the base types and the generic types. Json.NET loads the model
 * through the public dictionary properties, and most of their setters merge into the existing
 * dictionary through the injected _jsonSystem, so injection has to happen before any of those
 * setters runs. Each collection can also be serialized to JSON on its own.
 */
using System;
using System.Collections.Generic;
using Zaltanix.Core.Common.Singleton;
using zaltanix.buildings;
using zaltanix.core.model.character;
using zaltanix.coreserver.friends;
using Zaltanix.Core.Game.Base.Model.Inbox;
using Zaltanix.Core.Game.Base.Model.IncrementalSales;
using Zaltanix.Core.Game.Base.Model.Progress;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.Model.Sales;
using Zaltanix.Core.Game.Base.Model.Statistics;
using zaltanix.json;
using Newtonsoft.Json;
using UnityEngine;
using Zenject;

namespace zaltanix.corebase {


    /// <summary>
    /// The constraints let each Set method convert a base model to its generic type with as. The
    /// new() constraint on TCharacter lets the characters dictionary create the main character when
    /// the model is built.
    /// </summary>
    public class GameDynamicModel<
        TPlayer,
        TCharacter,
        TItems,
        TBuilding,
        TInventory,
        TProgress,
        TQuest,
        TQuestGroup,
        TStatisticsModel,
        TInbox,
        TSale,
        TIncrementalSale,
        TFriend,
        TSuggestedFriends
    > : IGameDynamicModel
        where TPlayer : PlayerDynamicModel
        where TCharacter : CharacterDynamicModel, new()
        where TItems : ItemDynamicModel
        where TBuilding : BuildingDynamicModel
        where TInventory : InventoryDynamicModel
        where TProgress : ProgressDynamicModel
        where TQuest : QuestDynamicModel
        where TQuestGroup : QuestGroupDynamicModel
        where TStatisticsModel : StatisticsDynamicModel
        where TInbox : InBoxModel
        where TSale : SaleDynamicModel
        where TIncrementalSale : IncrementalSaleDynamicModel
        where TFriend : FriendModel
        where TSuggestedFriends : SuggestedFriendsModel {

        /// <summary>
        /// Key of the main character in characters. The initial characters dictionary seeds its
        /// entry under the literal "MAIN_PLAYER", so if this value is changed, GetMainCharacter and
        /// main_player return null until a character is stored under the new key.
        /// </summary>
        public string main_player_id = "MAIN_PLAYER";

        /// <summary>
        /// Computed from characters on every read and has no setter. When Json.NET reads this
        /// property with Reuse, it fills the character already stored under main_player_id instead
        /// of creating one. Serializing the whole model writes the main character both here and
        /// inside characters.
        /// </summary>
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Reuse)]
        public TCharacter main_player => GetMainCharacter() as TCharacter;

        /// <summary>
        /// Replace makes Json.NET build a new inbox and assign it, so code still holding the
        /// previous inbox object no longer reaches the model's inbox.
        /// </summary>
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public TInbox inbox;

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public TFriend friends;
        
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public TSuggestedFriends suggested_friends;

        /// <summary>
        /// Backing stores for the public dictionary properties below, each created once here; the
        /// properties whose setters call PopulateDictionary never reassign their backing field.
        /// </summary>
        protected Dictionary<string, TPlayer> _players = new Dictionary<string, TPlayer>();
        /// <summary>
        /// Seeded with an empty character under "MAIN_PLAYER" so that GetMainCharacter finds an
        /// entry on a newly built model.
        /// </summary>
        protected Dictionary<string, TCharacter> _characters = new Dictionary<string, TCharacter>() {
            {"MAIN_PLAYER",new TCharacter()}
        };
        protected Dictionary<string, TItems> _items = new Dictionary<string, TItems>();
        protected Dictionary<string, TBuilding> _buildings = new Dictionary<string, TBuilding>();
        protected Dictionary<string, TInventory> _inventories = new Dictionary<string, TInventory>();
        protected Dictionary<string, TProgress> _progress = new Dictionary<string, TProgress>();
        protected Dictionary<string, TQuest> _quests = new Dictionary<string, TQuest>();
        protected Dictionary<string, TQuestGroup> _questGroups = new Dictionary<string, TQuestGroup>();
        protected Dictionary<string, TStatisticsModel> _statistics = new Dictionary<string, TStatisticsModel>();
        protected Dictionary<string, TSale> _sales = new Dictionary<string, TSale>();
        protected Dictionary<string, TIncrementalSale> _incrementalSales = new Dictionary<string, TIncrementalSale>();
        protected Dictionary<string, ChestDynamicModel> _playerChests = new Dictionary<string, ChestDynamicModel>();
        protected Dictionary<string, ChestDynamicModel> _freeChests = new Dictionary<string, ChestDynamicModel>();

        /// <summary>
        /// Replace is set on the property, yet the setter does not store the incoming dictionary:
        /// it passes the existing _players and the new value to _jsonSystem.PopulateDictionary, so
        /// _players keeps its reference. The other dictionary properties that call
        /// PopulateDictionary work the same way, and all of them throw NullReferenceException while
        /// _jsonSystem is null.
        /// </summary>
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, TPlayer> players {
            get => _players;
            set => _jsonSystem.PopulateDictionary(_players, value);
        }

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, TCharacter> characters {
            get => _characters;
            set => _jsonSystem.PopulateDictionary(_characters, value);
        }

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, TItems> items {
            get => _items;
            set => _jsonSystem.PopulateDictionary(_items, value);
        }

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, TBuilding> buildings {
            get => _buildings;
            set => _jsonSystem.PopulateDictionary(_buildings, value);
        }

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, TInventory> inventories {
            get => _inventories;
            set => _jsonSystem.PopulateDictionary(_inventories, value);
        }

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, TProgress> progress {
            get => _progress;
            set => _jsonSystem.PopulateDictionary(_progress, value);
        }

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, TStatisticsModel> statistics {
            get => _statistics;
            set => _jsonSystem.PopulateDictionary(_statistics, value);
        }

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, TQuest> quests {
            get => _quests;
            set => _jsonSystem.PopulateDictionary(_quests, value);
        }

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, TQuestGroup> questGroups {
            get => _questGroups;
            set => _jsonSystem.PopulateDictionary(_questGroups, value);
        }

        /// <summary>
        /// Unlike most dictionary properties, sales and incrementalSales assign the incoming
        /// dictionary directly. After a load, the backing field points at the new instance and the
        /// previous dictionary is no longer part of the model.
        /// </summary>
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, TSale> sales {
            get => _sales;
            set => _sales = value;
        }

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, TIncrementalSale> incrementalSales {
            get => _incrementalSales;
            set => _incrementalSales = value;
        }

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, ChestDynamicModel> playerChests {
            get => _playerChests;
            set => _jsonSystem.PopulateDictionary(_playerChests, value);
        }

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, ChestDynamicModel> freeChests {
            get => _freeChests;
            set => _jsonSystem.PopulateDictionary(_freeChests, value);
        }

        /// <summary>
        /// Filled by Zenject field injection after construction; every PopulateDictionary setter
        /// and every GetSerialized method dereferences it.
        /// </summary>
        [Inject] protected IJsonSystem _jsonSystem;

        #region Interface

        /// <summary>
        /// Returns the live key collection, not a copy, so adding or removing a player while
        /// enumerating it throws InvalidOperationException. The other key properties below behave
        /// the same way, except Characters.
        /// </summary>
        public IEnumerable<string> Players => players.Keys;

        /// <summary>
        /// Builds a new list on every call, leaving out the main character (main_player_id).
        /// GetCharacterCount, by contrast, still counts the main entry.
        /// </summary>
        public IEnumerable<string> Characters {
            get {
                List<string> charactersExceptMain = new List<string>();

                foreach (var character in characters.Keys) {
                    if (character != main_player_id) {
                        charactersExceptMain.Add(character);
                    }
                }

                return charactersExceptMain;
            }
        }

        public IEnumerable<string> Items => items.Keys;
        public IEnumerable<string> Buildings => buildings.Keys;
        public IEnumerable<string> Inventories => inventories.Keys;
        public IEnumerable<string> Progress => progress.Keys;
        public IEnumerable<string> Quests => quests.Keys;
        public IEnumerable<string> QuestsGroups => questGroups.Keys;
        public IEnumerable<string> Statistics => statistics.Keys;
        public IEnumerable<string> Sales => sales.Keys;
        public IEnumerable<string> IncrementalSales => incrementalSales.Keys;
        public IEnumerable<string> PlayerChests => playerChests.Keys;
        public IEnumerable<string> FreeChests => freeChests.Keys;

        /// <summary>
        /// Uses the indexer instead of TryGetValue, so an unknown id throws KeyNotFoundException
        /// instead of returning null as the other getters do.
        /// </summary>
        public PlayerDynamicModel GetPlayer(string id) {
            return (PlayerDynamicModel) players[id];
        }

        /// <summary>
        /// Like the getters below, returns null for a missing id because TryGetValue leaves value
        /// at default; a null id throws ArgumentNullException.
        /// </summary>
        public SaleDynamicModel GetSale(string id) {
            TSale value = default;
            sales.TryGetValue(id, out value);
            return value;
        }

        public IncrementalSaleDynamicModel GetIncrementalSale(string id) {
            TIncrementalSale value = default;
            incrementalSales.TryGetValue(id, out value);
            return value;
        }

        /// <summary>
        /// Returns null once the entry under main_player_id is gone, for example after Clear or
        /// RemoveCharacter(main_player_id).
        /// </summary>
        public CharacterDynamicModel GetMainCharacter() {
            return GetCharacter(main_player_id);
        }

        public CharacterDynamicModel GetCharacter(string id) {
            TCharacter value = default;
            characters.TryGetValue(id, out value);
            return value;
        }

        public ItemDynamicModel GetItem(string id) {
            TItems value = default;
            items.TryGetValue(id, out value);
            return value;
        }

        public BuildingDynamicModel GetBuilding(string id) {
            TBuilding value = default;
            buildings.TryGetValue(id, out value);
            return value;
        }

        public InventoryDynamicModel GetInventory(string id) {
            TInventory value = default;
            inventories.TryGetValue(id, out value);
            return value;
        }

        /// <summary>
        /// Matches on each inventory's templateId rather than on its key, scanning every entry. If
        /// several inventories share a template id, the first one that Dictionary enumeration
        /// yields is returned; null means none matched.
        /// </summary>
        public InventoryDynamicModel GetInventoryByTemplateId(string templateId) {
            foreach (KeyValuePair<string,TInventory> pair in inventories) {
                if (pair.Value.templateId == templateId) {
                    return pair.Value;
                }
            }
            
            return null;
        }

        /// <summary>
        /// Unlike inventories, progress entries are looked up directly by key, so this finds an
        /// entry only if it was stored under its template id.
        /// </summary>
        public ProgressDynamicModel GetProgressByTemplateId(string templateId) {
            TProgress value = default;
            progress.TryGetValue(templateId, out value);
            return value;
        }

        /// <summary>
        /// Maps a missing entry to -1. With no entry for "forge", GetProgressByTemplateId returns
        /// null, ?.currentLevel gives null and ?? yields -1. An existing entry at level 0 returns
        /// 0, so -1 tells absent apart from level zero.
        /// </summary>
        public int GetProgressLevel(string templateId) {
            return GetProgressByTemplateId(templateId)?.currentLevel ?? -1;
        }

        public QuestDynamicModel GetQuest(string id) {
            TQuest value = default;
            quests.TryGetValue(id, out value);
            return value;
        }

        public QuestGroupDynamicModel GetQuestGroup(string id) {
            TQuestGroup value = default;
            questGroups.TryGetValue(id, out value);
            return value;
        }

        public StatisticsDynamicModel GetStatistic(string id) {
            TStatisticsModel value = default;
            statistics.TryGetValue(id, out value);
            return value;
        }

        public ChestDynamicModel GetPlayerChest(string id) {
            ChestDynamicModel value = default;
            playerChests.TryGetValue(id, out value);
            return value;
        }

        public ChestDynamicModel GetFreeChest(string id) {
            ChestDynamicModel value = default;
            freeChests.TryGetValue(id, out value);
            return value;
        }

        public InBoxModel GetInbox() {
            return inbox;
        }
        
        /// <summary>
        /// Each setter overwrites any entry already under id. The as cast yields null when the
        /// argument is not the concrete generic type, so a model of another type is stored as a
        /// null entry rather than throwing.
        /// </summary>
        public void SetPlayer(string id, PlayerDynamicModel player) {
            players[id] = player as TPlayer;
        }

        public void SetCharacter(string id, CharacterDynamicModel character) {
            characters[id] = character as TCharacter;
        }

        public void SetItem(string id, ItemDynamicModel item) {
            items[id] = item as TItems;
        }

        public void SetBuilding(string id, BuildingDynamicModel building) {
            buildings[id] = building as TBuilding;
        }

        public void SetInventory(string id, InventoryDynamicModel inventory) {
            inventories[id] = inventory as TInventory;
        }

        public void SetProgress(string id, ProgressDynamicModel value) {
            progress[id] = value as TProgress;
        }

        public void SetQuest(string id, QuestDynamicModel quest) {
            quests[id] = quest as TQuest;
        }

        public void SetQuestsGroup(string id, QuestGroupDynamicModel questGroup) {
            questGroups[id] = questGroup as TQuestGroup;
        }

        public void SetStatistic(string id, StatisticsDynamicModel statistic) {
            statistics[id] = statistic as TStatisticsModel;
        }

        public void SetSale(string id, SaleDynamicModel sale) {
            sales[id] = sale as TSale;
        }

        public void SetIncrementalSale(string id, IncrementalSaleDynamicModel incrementalSale) {
            incrementalSales[id] = incrementalSale as TIncrementalSale;
        }

        /// <summary>
        /// The chest setters store the argument unchanged, since both chest dictionaries hold
        /// ChestDynamicModel directly.
        /// </summary>
        public void SetPlayerChest(string id, ChestDynamicModel chest) {
            playerChests[id] = chest;
        }
        
        public void SetFreeChest(string id, ChestDynamicModel chest) {
            freeChests[id] = chest;
        }

        /// <summary>
        /// Dictionary.Remove does nothing for an unknown id, so repeating a removal changes
        /// nothing.
        /// </summary>
        public void RemovePlayer(string id) {
            players.Remove(id);
        }

        /// <summary>
        /// Removing main_player_id makes GetMainCharacter and main_player return null.
        /// </summary>
        public void RemoveCharacter(string id) {
            characters.Remove(id);
        }

        public void RemoveItem(string id) {
            items.Remove(id);
        }

        public void RemoveBuilding(string id) {
            buildings.Remove(id);
        }

        public void RemoveInventory(string id) {
            inventories.Remove(id);
        }

        public void RemoveProgress(string id) {
            progress.Remove(id);
        }

        public void RemoveQuest(string id) {
            quests.Remove(id);
        }

        public void RemoveQuestsGroup(string id) {
            questGroups.Remove(id);
        }

        public void RemoveStatistic(string id) {
            statistics.Remove(id);
        }

        public void RemoveSale(string id) {
            sales.Remove(id);
        }

        public void RemoveIncrementalSale(string id) {
            incrementalSales.Remove(id);
        }

        public void RemovePlayerChest(string id) {
            playerChests.Remove(id);
        }

        public void RemoveFreeChest(string id) {
            freeChests.Remove(id);
        }

        public int GetPlayerCount() {
            return players.Count;
        }

        /// <summary>
        /// Counts the main character too, so a newly built model returns 1 here while Characters
        /// yields no ids.
        /// </summary>
        public int GetCharacterCount() {
            return characters.Count;
        }

        public int GetItemCount() {
            return items.Count;
        }

        public int GetBuildingCount() {
            return buildings.Count;
        }

        public int GetInventoryCount() {
            return inventories.Count;
        }

        public int GetProgressCount() {
            return progress.Count;
        }

        public int GetQuestsCount() {
            return quests.Count;
        }

        public int GetQuestsGroupsCount() {
            return this.questGroups.Count;
        }

        public int GetStatisticsCount() {
            return this.statistics.Count;
        }

        public int GetSalesCount() {
            return this.sales.Count;
        }

        public int GetIncrementalSalesCount() {
            return this.incrementalSales.Count;
        }

        public int GetPlayerChestsCount() {
            return this.playerChests.Count;
        }

        public int GetFreeChestsCount() {
            return this.freeChests.Count;
        }

        /// <summary>
        /// Builds a new array sized to buildings.Count and fills it in the order the dictionary
        /// enumerates its values. The array is a snapshot, but its elements are the stored building
        /// objects, so changing one changes the model.
        /// </summary>
        public BuildingDynamicModel[] GetBuildingsArray() {
            var buildingArray = new BuildingDynamicModel[buildings.Count];
            Dictionary<string, TBuilding>.ValueCollection valueColl = buildings.Values;
            int index = 0;

            foreach (TBuilding s in valueColl) {
                buildingArray[index] = (BuildingDynamicModel) s;
                index++;
            }

            return buildingArray;
        }

        /// <summary>
        /// Each GetSerialized method serializes one dictionary on its own; none of them covers
        /// inbox, friends, suggested_friends or main_player.
        /// </summary>
        public string GetSerializedPlayerData() {
            return _jsonSystem.SerializeObject(players);
        }

        public string GetSerializedCharacterData() {
            return _jsonSystem.SerializeObject(characters);
        }

        public string GetSerializedItemsData() {
            return _jsonSystem.SerializeObject(items);
        }

        public string GetSerializedBuildingsData() {
            return _jsonSystem.SerializeObject(buildings);
        }

        public string GetSerializedInventoryData() {
            return _jsonSystem.SerializeObject(inventories);
        }

        public string GetSerializedProgressData() {
            return _jsonSystem.SerializeObject(progress);
        }

        public string GetSerializedQuestsData() {
            return _jsonSystem.SerializeObject(quests);
        }

        public string GetSerializedQuestsGroupsData() {
            return _jsonSystem.SerializeObject(questGroups);
        }

        public string GetSerializedStatisticsData() {
            return _jsonSystem.SerializeObject(statistics);
        }

        public string GetSerializedSalesData() {
            return _jsonSystem.SerializeObject(sales);
        }

        public string GetSerializedIncrementalSalesData() {
            return _jsonSystem.SerializeObject(incrementalSales);
        }

        public string GetSerializedPlayerChestData() {
            return _jsonSystem.SerializeObject(playerChests);
        }

        public string GetSerializedFreeChestData() {
            return _jsonSystem.SerializeObject(freeChests);
        }

        #endregion

        /// <summary>
        /// The body is empty, so calling this writes nothing.
        /// </summary>
        public void Save() { }

        /// <summary>
        /// Empties all thirteen dictionaries in place through their getters, including the seeded
        /// main character. Afterwards GetMainCharacter returns null until a character is set under
        /// main_player_id, and inbox, friends and suggested_friends keep their values.
        /// </summary>
        public virtual void Clear() {
            players.Clear();
            characters.Clear();
            items.Clear();
            buildings.Clear();
            inventories.Clear();
            progress.Clear();
            quests.Clear();
            questGroups.Clear();
            statistics.Clear();
            sales.Clear();
            incrementalSales.Clear();
            playerChests.Clear();
            freeChests.Clear();
        }
    }
}
