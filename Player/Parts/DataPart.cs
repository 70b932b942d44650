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
            // The static model injects the server settings, the signer (MD5 of the bundle) and the
            // analytics provider: until the server and analytics parts bind them, the Kernel's
            // static model stays empty.
            if (container.HasBinding<zaltanix.coreserver.CoreServerSettings>()
                && container.HasBinding<zaltanix.security.ISecuritySigner>()
                && container.HasBinding<Zaltanix.Core.Analytics.IAnalyticsProvider>())
            {
                container.Bind<Zaltanix.IdleMarket.Model.MarketGameStaticModel>().AsSingle();
                container.Bind<IGameStaticModel>().To<Zaltanix.IdleMarket.Model.MarketGameStaticModel>().FromResolve();
            }
            else
            {
                container.Bind<IGameStaticModel>().FromMethod(ctx => null);
            }

            // The player's dynamic model, one instance under "localplayer" as the data installers
            // bind it, and the untagged lookups resolving to it (filled from the login reply).
            container.Bind<Zaltanix.IdleMarket.Model.MarketGameDynamicModel>().WithId("localplayer").AsSingle();
            container.Bind<Zaltanix.Game.GameDynamicModel>().WithId("localplayer").To<Zaltanix.IdleMarket.Model.MarketGameDynamicModel>().FromResolve("localplayer");
            container.Bind<Zaltanix.Game.GameDynamicModel>().FromResolve("localplayer");
            container.Bind<IGameDynamicModel>().WithId("localplayer").To<Zaltanix.Game.GameDynamicModel>().FromResolve("localplayer");
            container.Bind<IGameDynamicModel>().To<Zaltanix.Game.GameDynamicModel>().FromResolve("localplayer");
        }
    }
}
