/*
 * Fixes the shared static model base to this game's static model types, from in-app and in-game
 * data to arenas and quests; it adds no members of its own.
 */
using Zaltanix.Core.Game.Arenas;
using Zaltanix.Core.Game.Base.Model.Quests;
using zaltanix.core.model.character;
using zaltanix.corebase;
using zaltanix.resources;

namespace Zaltanix.Game
{
    public class GameStaticModel : zaltanix.corebase.GameStaticModel<InAppStaticModel, InGameStaticModel,
                                                                      ResourceStaticModel, CharacterStaticModel, LevelingStaticModel, ItemStaticModel, zaltanix.buildings.BuildingStaticModel,
                                                                      InventoryStaticModel, ConfigurationStaticModel, GachaSpinStaticModel, BundleModel, 
                                                                      ArenaStaticModel, QuestStaticModel, QuestGroupStaticModel>
    {
    }
}
