using UnityEngine;
using Zenject;
using zaltanix.corebase;
using Zaltanix.Core.Game.Arenas;
using Zaltanix.Core.Game.Base.Model.Progress;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Game.Installers;
using Zaltanix.Game.Warehouses;

namespace Player
{
    /// <summary>
    /// Quests: the project's quests installer (the quest factories, the quest and quest group
    /// warehouses, QuestsSystem NonLazy) and the warehouses QuestsSystem reads its goals from
    /// (arenas, progress, items) where no other part holds them.
    /// </summary>
    public class QuestsPart : HostPart
    {
        /// <summary>After the buildings and social parts (their building and character warehouses).</summary>
        public override int Order { get { return 130; } }

        public override void BindProject(DiContainer container, Transform project)
        {
            if (!container.HasBinding<IWarehouse<Arena>>())
                container.Bind<IWarehouse<Arena>>().To<DataWarehouse<Arena>>().AsSingle();
            if (!container.HasBinding<IWarehouse<Progress>>())
                container.Bind<IWarehouse<Progress>>().To<ProgressWarehouse>().AsSingle();
            if (!container.HasBinding<IWarehouse<Item>>())
                container.Bind<IWarehouse<Item>>().To<DataWarehouse<Item>>().AsSingle();
        }

        public override void AddProjectInstallers(ProjectContext context, Transform project)
        {
            context.Installers.Add(project.gameObject.AddComponent<DIQuestsSystemInstaller>());
        }
    }
}
