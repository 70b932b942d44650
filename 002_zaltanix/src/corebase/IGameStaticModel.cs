/*
 * Read-only game data from the data bundle, looked up by id for each kind, plus the local user id,
 * the configuration and the leveling table. UseBundleInCache and SetAndSave take a target, a
 * bundle name and a crc and report success as a bool.
 */
using System.Collections.Generic;
using Zaltanix.Core.Game.Arenas;
using Zaltanix.Core.Game.Base.Model.Quests;

namespace zaltanix.corebase
{
    /// <summary>
    /// The game's static data, filled from the data bundle.
    /// </summary>
    public interface IGameStaticModel
    {
        string LocalUserId { get; set; }

        IEnumerable<string> InApps { get; }

        IEnumerable<string> InGames { get; }

        IEnumerable<string> Resources { get; }

        IEnumerable<string> Buildings { get; }

        IEnumerable<string> Bundles { get; }

        IEnumerable<string> Arenas { get; }

        void Clear();

        /// <summary>
        /// Takes no content, unlike SetAndSave, which also receives the bundle's content to set and
        /// save.
        /// </summary>
        bool UseBundleInCache(object target, string bundleName, string crc);

        bool SetAndSave(object target, string bundleName, string crc, string content);

        InAppStaticModel GetInApp(string id);

        InGameStaticModel GetInGame(string id);

        zaltanix.resources.ResourceStaticModel GetResource(string id);

        zaltanix.core.model.character.CharacterStaticModel GetCharacter(string id);

        /// <summary>
        /// Leveling is handed out whole as a dictionary rather than looked up per id.
        /// </summary>
        Dictionary<string, LevelingStaticModel> GetLeveling();

        ItemStaticModel GetItem(string id);

        zaltanix.buildings.BuildingStaticModel GetBuilding(string id);

        InventoryStaticModel GetInventory(string id);

        /// <summary>
        /// The single configuration entry, taken without an id.
        /// </summary>
        ConfigurationStaticModel GetConfiguration();

        GachaSpinStaticModel GetGachaSpin(string id);

        BundleModel GetBundleModel(string id);

        ArenaStaticModel GetArena(string id);

        QuestGroupStaticModel GetQuestGroup(string id);

        QuestStaticModel GetQuest(string id);

        ChestStaticModel GetChest(string id);

        zaltanix.resources.ResourceStaticModel[] GetResourcesArray();
    }
}
