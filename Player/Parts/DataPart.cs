using UnityEngine;
using Zenject;
using zaltanix.corebase;

namespace Player
{
    /// <summary>The game data: static and dynamic models, warehouses.</summary>
    public class DataPart : HostPart
    {
        /// <summary>After the parts that bind what the static model injects (server settings, signer, analytics).</summary>
        public override int Order { get { return 100; } }

        public override void CreateSettings(DiContainer container)
        {
            // The GameSettings asset with its defaults.
            container.Bind<GameSettings>().FromInstance(ScriptableObject.CreateInstance<GameSettings>());
        }

        public override void BindProject(DiContainer container, Transform project)
        {
            // What DiMarketDataInstaller binds for the player's model only as its own type and
            // interfaces: the game's dynamic model class under "localplayer".
            container.Bind<Zaltanix.Game.GameDynamicModel>().WithId("localplayer").To<Zaltanix.IdleMarket.Model.MarketGameDynamicModel>().FromResolve("localplayer");
        }

        /// <summary>
        /// The project's data installer on the project object: the static and dynamic models, the
        /// save system and the save calls (the Kernel's boot tasks load the data and the save
        /// before the market scene is built).
        /// </summary>
        public override void AddProjectInstallers(ProjectContext context, Transform project)
        {
            var save = new GameObject("SaveSystem");
            save.transform.SetParent(project, false);
            var installer = project.gameObject.AddComponent<Zaltanix.IdleMarket.Model.DiMarketDataInstaller>();
            installer.saveSystem = save.AddComponent<Zaltanix.IdleMarket.Saves.SaveSystem>();
            context.Installers.Add(installer);
        }
    }
}
