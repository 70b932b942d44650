/*
 * Registers the market's static and dynamic models, the scene's save system and three call
 * factories with the Zenject container.
 */
using Zaltanix.Zensabex;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Worlds.Managers;
using Zaltanix.Core.Game.Worlds.Models;
using Zaltanix.Core.Models;
using Zaltanix.Game;
using Zaltanix.IdleMarket.Boosters;
using Zaltanix.IdleMarket.Calls;
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.HQ;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Parking.MoneyVans;
using Zaltanix.IdleMarket.PremiumResearch;
using Zaltanix.IdleMarket.Saves;
using Zaltanix.IdleMarket.UI.Sales;
using zaltanix.buildings;
using zaltanix.core.model.character;
using zaltanix.corebase;
using zaltanix.resources;
using Newtonsoft.Json;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.Model
{
    public class DiMarketDataInstaller : MonoInstaller
    {
        #region METHODS

        public SaveSystem saveSystem;

        public override void InstallBindings()
        {
            // NonLazy creates the single static model when the container starts, not on the first
            // request.
            Container.BindAllInterfacesAndSelf<MarketGameStaticModel>().To<MarketGameStaticModel>().AsSingle().NonLazy();
            
            // The dynamic model is bound once under the "localplayer" id. The next binding
            // resolves that same instance for requests without an id, so both routes share one
            // object instead of creating two.
            Container.BindAllInterfacesAndSelf<MarketGameDynamicModel>().WithId("localplayer").To<MarketGameDynamicModel>().AsSingle().NonLazy();
            Container.BindAllInterfacesAndSelf<MarketGameDynamicModel>().To<MarketGameDynamicModel>().FromResolve("localplayer");

            // Binds the object assigned in the inspector field rather than creating a new save
            // system.
            Container.Bind<SaveSystem>().FromInstance(saveSystem).AsSingle();

            Container.BindFactory<CallSaveData, CallSaveData.Factory>().NonLazy();
            Container.BindFactory<CallLoadData, CallLoadData.Factory>().NonLazy();
            Container.BindFactory<CallClaimInapp, CallClaimInapp.Factory>().NonLazy();
        }

        #endregion
    }
}
