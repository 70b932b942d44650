using System.Collections.Generic;
using UnityEngine;
using Zenject;
using zaltanix.corebase;
using zaltanix.game;
using zaltanix.coreserver.calls.inventoryService;
using Zaltanix.Core.Game.Base.Installers;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Game.Warehouses;

namespace Player
{
    /// <summary>
    /// The warehouses of the game data: the project's warehouses installer (characters,
    /// buildings, inventories, items, players, progress), the chest and arena warehouses, the
    /// item installer, and TaskInitWarehouses in the boot after the login, which fills them from
    /// the static and dynamic models.
    /// </summary>
    public class WarehousesPart : HostPart
    {
        /// <summary>After the data part (the models), before the parts that fall back on their own warehouses.</summary>
        public override int Order { get { return 105; } }

        public override void BindProject(DiContainer container, Transform project)
        {
            // The warehouses installer on the project object; it runs here so that the parts
            // after it find the warehouses bound.
            var warehouses = project.gameObject.AddComponent<DIWarehousesInstaller>();
            container.Inject(warehouses);
            warehouses.InstallBindings();
            container.Bind<IWarehouse<ChestModel>>().To<ChestWarehouse>().AsSingle();
            container.Bind<IWarehouse<Zaltanix.Core.Game.Arenas.Arena>>().To<ArenasWarehouse>().AsSingle();
            // The inventory calls ItemSystem resolves, one new call each time.
            foreach (System.Type call in new[] { typeof(CallCraftItem), typeof(CallMove), typeof(CallSwap), typeof(CallRemove), typeof(CallImproveItem) })
                container.Bind(call).AsTransient();
        }

        public override void AddProjectInstallers(ProjectContext context, Transform project)
        {
            context.Installers.Add(project.gameObject.AddComponent<DIItemInstaller>());
        }

        public override void AddBootTasks(List<TaskSpec> tasks)
        {
            // The warehouses are filled once the login has filled the models.
            tasks.Add(new TaskSpec("TaskInitWarehouses", typeof(TaskInitWarehouses), "TaskLoginOrRegister"));
        }
    }
}
