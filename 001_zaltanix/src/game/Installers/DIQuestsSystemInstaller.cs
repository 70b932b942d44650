/*
 * Binds factories that build a Quest or QuestGroup from its static and dynamic models, the two
 * warehouses under both their interface and their own type, and a QuestsSystem created at
 * container build. AsSingle shares one instance per concrete type, so the interface binding and
 * the concrete binding resolve the same warehouse.
 */
using Zaltanix.Core.Game.Base.Systems;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Core.Game.Utils;
using Zaltanix.Frameworks.Quests.Warehouses;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zenject;
using QuestsWarehouse = Zaltanix.Frameworks.Quests.Warehouses.QuestsWarehouse;

namespace Zaltanix.Game.Installers
{
    public class DIQuestsSystemInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.BindFactory<QuestStaticModel, QuestDynamicModel, Quest, Quest.Factory>();
            Container.BindFactory<QuestGroupStaticModel, QuestGroupDynamicModel, QuestGroup, QuestGroup.Factory>();

            Container.Bind<IWarehouse<Quest>>().To<QuestsWarehouse>().AsSingle();
            Container.Bind<QuestsWarehouse>().AsSingle();
            
            Container.Bind<IWarehouse<QuestGroup>>().To<QuestsGroupsWarehouse>().AsSingle();
            Container.Bind<QuestsGroupsWarehouse>().AsSingle();
            
            Container.Bind<QuestsSystem>().AsSingle().NonLazy();
        }
    }
}
