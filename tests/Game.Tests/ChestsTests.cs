/*
 * Checks that a chest's instant-open price follows its time left, using a ChestSystem built in a
 * child Zenject container. That container overrides the buildings controller and the chest
 * warehouse with hand-made ones and takes everything else, such as the server clock, from a
 * started GameHost.
 */
using Newtonsoft.Json;
using Player;
using Xunit;
using Zaltanix.Core.Game.Base.Warehouses;
using zaltanix.buildings;
using zaltanix.chests;
using zaltanix.corebase;
using zaltanix.coreserver.controllers;
using zaltanix.resources;

namespace Game.Tests
{
    /// <summary>
    /// Chests: the instant-open price follows the chest's remaining time.
    /// </summary>
    public class ChestsTests
    {
        /// <summary>
        /// A local subclass gives the test its own concrete warehouse type to register the chest
        /// in.
        /// </summary>
        private class Warehouse<T> : DataWarehouse<T> { }

        [Fact]
        public void OpeningAChestInstantlyCostsItsRemainingTime()
        {
            using GameHost host = GameHost.Start();
            var buildings = new BuildingsController();
            buildings.resources.InitWithArray(new haxe.root.Array(new object[]
            {
                new ResourceStaticModel { id = "gems", premium = true },
                new ResourceStaticModel { id = "time", conversion_to_premium = 0.01 },
            }));
            // Five gems, too few for the 36 computed below.
            buildings.resources.Set("gems", 5);
            var chest = new ChestModel();
            chest.Init(new ChestDynamicModel { id = "ch1", templateId = "wood" },
                JsonConvert.DeserializeObject<ChestStaticModel>("{\"id\":\"wood\",\"time_to_open\":3600}"));
            var chests = new Warehouse<ChestModel>();
            chests.Register("ch1", chest);
            var container = new Zenject.DiContainer(host.Container);
            container.Bind<BuildingsController>().FromInstance(buildings);
            container.Bind<IWarehouse<ChestModel>>().FromInstance(chests);
            var system = container.Instantiate<ChestSystem>();

            // 3600 s of time_to_open at 0.01 premium per second gives 36 gems for a chest that has
            // not started opening.
            Assert.Equal(36, system.GetOpenInstantlyPriceQuantity(chest, out _));
            int error = 0;
            // The shortfall comes back through the error callback. error stays 0 if that callback
            // is never called.
            system.OpenInstantly("ch1", "0", null, e => error = e);
            Assert.Equal(zaltanix.ErrorCodes.ChestsNotEnoughResources, error);

            chest.data.isOpening = true;
            chest.data.finishOpenTime = host.Container.Resolve<ServerTimeController>().GetServerTime().AddSeconds(300);
            // Once the chest is opening with 300 s left, the same rate gives 300 × 0.01 = 3.
            Assert.Equal(3, system.GetOpenInstantlyPriceQuantity(chest, out _));
        }
    }
}
