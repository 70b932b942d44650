/*
 * Registers the game's data models with the Zenject container. The static model is bound once as a
 * concrete generic type, and the IGameStaticModel interface forwards to it. Each dynamic model is
 * a closed generic over the project's player, quest, sale and friend model classes. The
 * local-player binding carries the id "localplayer". Separate unnamed bindings cover the concrete
 * type and the interface.
 */
using zaltanix.coreserver.friends;
using zaltanix.resources;
using Zenject;

namespace zaltanix.corebase
{
    public class DIGameDataInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            // FromResolve makes IGameStaticModel requests return what the container resolves for
            // the concrete generic type bound next. Interface and concrete lookups therefore get
            // the same object.
            Container.Bind<IGameStaticModel>().To<GameStaticModel<InAppStaticModel, InGameStaticModel, ResourceStaticModel, core.model.character.CharacterStaticModel, LevelingStaticModel, ItemStaticModel, buildings.BuildingStaticModel, InventoryStaticModel, ConfigurationStaticModel, GachaSpinStaticModel, BundleModel, Zaltanix.Core.Game.Arenas.ArenaStaticModel, Zaltanix.Core.Game.Base.Model.Quests.QuestStaticModel, Zaltanix.Core.Game.Base.Model.Quests.QuestGroupStaticModel>>().FromResolve();
            // AsSingle gives one shared static model. NonLazy makes the container build it when
            // the container starts rather than on first injection.
            Container.Bind<GameStaticModel<InAppStaticModel, InGameStaticModel, ResourceStaticModel, core.model.character.CharacterStaticModel, LevelingStaticModel, ItemStaticModel, buildings.BuildingStaticModel, InventoryStaticModel, ConfigurationStaticModel, GachaSpinStaticModel, BundleModel, Zaltanix.Core.Game.Arenas.ArenaStaticModel, Zaltanix.Core.Game.Base.Model.Quests.QuestStaticModel, Zaltanix.Core.Game.Base.Model.Quests.QuestGroupStaticModel>>().AsSingle().NonLazy();

            // Local-player dynamic model: a single instance created at startup, injected where the
            // id "localplayer" is requested.
            Container.Bind<GameDynamicModel<PlayerDynamicModel, core.model.character.CharacterDynamicModel, ItemDynamicModel, buildings.BuildingDynamicModel, InventoryDynamicModel, Zaltanix.Core.Game.Base.Model.Progress.ProgressDynamicModel, Zaltanix.Core.Game.Base.Model.Quests.QuestDynamicModel, Zaltanix.Core.Game.Base.Model.Quests.QuestGroupDynamicModel, Zaltanix.Core.Game.Base.Model.Statistics.StatisticsDynamicModel, Zaltanix.Core.Game.Base.Model.Inbox.InBoxModel, Zaltanix.Core.Game.Base.Model.Sales.SaleDynamicModel, Zaltanix.Core.Game.Base.Model.IncrementalSales.IncrementalSaleDynamicModel, FriendModel, SuggestedFriendsModel>>().WithId("localplayer").AsSingle().NonLazy();
            // No id and no scope. Zenject's default is transient, so each unnamed request for the
            // concrete type gets a new instance, separate from the localplayer one.
            Container.Bind<GameDynamicModel<PlayerDynamicModel, core.model.character.CharacterDynamicModel, ItemDynamicModel, buildings.BuildingDynamicModel, InventoryDynamicModel, Zaltanix.Core.Game.Base.Model.Progress.ProgressDynamicModel, Zaltanix.Core.Game.Base.Model.Quests.QuestDynamicModel, Zaltanix.Core.Game.Base.Model.Quests.QuestGroupDynamicModel, Zaltanix.Core.Game.Base.Model.Statistics.StatisticsDynamicModel, Zaltanix.Core.Game.Base.Model.Inbox.InBoxModel, Zaltanix.Core.Game.Base.Model.Sales.SaleDynamicModel, Zaltanix.Core.Game.Base.Model.IncrementalSales.IncrementalSaleDynamicModel, FriendModel, SuggestedFriendsModel>>();
            // Lets code ask for the local player through IGameDynamicModel with the id
            // "localplayer". The request is served by a single eager instance of the concrete
            // type.
            Container.Bind<IGameDynamicModel>().WithId("localplayer").To<GameDynamicModel<PlayerDynamicModel, core.model.character.CharacterDynamicModel, ItemDynamicModel, buildings.BuildingDynamicModel, InventoryDynamicModel, Zaltanix.Core.Game.Base.Model.Progress.ProgressDynamicModel, Zaltanix.Core.Game.Base.Model.Quests.QuestDynamicModel, Zaltanix.Core.Game.Base.Model.Quests.QuestGroupDynamicModel, Zaltanix.Core.Game.Base.Model.Statistics.StatisticsDynamicModel, Zaltanix.Core.Game.Base.Model.Inbox.InBoxModel, Zaltanix.Core.Game.Base.Model.Sales.SaleDynamicModel, Zaltanix.Core.Game.Base.Model.IncrementalSales.IncrementalSaleDynamicModel, FriendModel, SuggestedFriendsModel>>().AsSingle().NonLazy();

            // Unnamed IGameDynamicModel requests resolve the concrete type without an id. They
            // follow the unscoped concrete binding, not the localplayer one.
            Container.Bind<IGameDynamicModel>().To<GameDynamicModel<PlayerDynamicModel, core.model.character.CharacterDynamicModel, ItemDynamicModel, buildings.BuildingDynamicModel, InventoryDynamicModel, Zaltanix.Core.Game.Base.Model.Progress.ProgressDynamicModel, Zaltanix.Core.Game.Base.Model.Quests.QuestDynamicModel, Zaltanix.Core.Game.Base.Model.Quests.QuestGroupDynamicModel, Zaltanix.Core.Game.Base.Model.Statistics.StatisticsDynamicModel, Zaltanix.Core.Game.Base.Model.Inbox.InBoxModel, Zaltanix.Core.Game.Base.Model.Sales.SaleDynamicModel, Zaltanix.Core.Game.Base.Model.IncrementalSales.IncrementalSaleDynamicModel, FriendModel, SuggestedFriendsModel>>().FromResolve();
        }
    }
}
