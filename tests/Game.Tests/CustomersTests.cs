/*
 * Boots the game to the market and watches customers, cars and the random wait points over many
 * frames. Market starts a host, waits for the gameplay system's market model and hands out both.
 * The tests then set money directly in the model and call MarketSystem to build or staff zones
 * instead of clicking. The evolution tests keep the old model, wait until the gameplay system
 * reports a different non-null one, and re-read it before setting money again.
 */
using System.Collections.Generic;
using System.Linq;
using Player;
using Xunit;
using Zaltanix.IdleMarket;
using Zaltanix.IdleMarket.Market;

namespace Game.Tests
{
    /// <summary>Customers walking the Player's market scene.</summary>
    public class CustomersTests
    {
        private static GameHost Market(out GameplaySystem gameplay, out MarketModel model)
        {
            GameHost host = GameHost.Start();
            Assert.True(host.WaitUntil(() => host.MarketEntered, 30f), "the boot never reached the market");
            gameplay = host.Find<GameplaySystem>();
            // A local copy is needed because a lambda cannot capture an out parameter.
            GameplaySystem g = gameplay;
            Assert.True(host.WaitUntil(() => g.GetMarketModel() != null, 5f), "the market never started");
            model = gameplay.GetMarketModel();
            return host;
        }

        [Fact]
        public void CustomersWalkingTheirRouteThroughSeveralShopsNeverVisitOneTwice()
        {
            using GameHost host = Market(out GameplaySystem gameplay, out MarketModel model);
            string[] shops = { "FRUIT", "BAKERY", "MEAT" };
            // A billion money lets all three shops be levelled up.
            model.money = 1e9;
            foreach (string shop in shops)
            {
                Assert.True(gameplay.MarketSystem.LevelUpGenerator(shop));
            }

            // Each (shop, customer) an employee takes on, as the frames run.
            var served = new List<(string shop, int customer)>();
            // serving maps each (shop, employee index) to the customer id that employee held on
            // the previous frame. A change to a new non-negative id records one new service in
            // served.
            var serving = new Dictionary<(string, int), int>();
            host.WaitUntil(() =>
            {
                foreach (string shop in shops)
                {
                    foreach (var employee in model.zones[shop].shopEmployees)
                    {
                        // -1 marks an employee with no customer.
                        int id = employee.peopleDispatching == null ? -1 : employee.peopleDispatching.GetId();
                        if (id >= 0 && (!serving.TryGetValue((shop, employee.Index), out int was) || was != id))
                        {
                            served.Add((shop, id));
                        }
                        serving[(shop, employee.Index)] = id;
                    }
                }
                // The condition never returns true, so WaitUntil runs the full 240 s as a frame
                // loop, and its result is ignored.
                return false;
            }, 240f);

            // At least one customer has exactly three services, which together with the next check
            // means three different shops.
            Assert.Contains(served.GroupBy(s => s.customer), g => g.Count() == shops.Length);
            // No (shop, customer) pair appears twice, so no customer was served twice by the same
            // shop.
            Assert.Equal(served.Count, served.Distinct().Count());
        }
    

        [Fact]
        public void TheRandomWaitPointsLieInTheirBoxesWhoseCentreIsOffset()
        {
            using GameHost host = Market(out GameplaySystem gameplay, out MarketModel model);
            MarketView view = host.Find<MarketView>();
            foreach (string zone in new[] { "WaitZone", "CheckoutWaitZone" })
            {
                var box = UnityEngine.GameObject.Find(zone).GetComponent<UnityEngine.BoxCollider>();
                // The centre is moved to (6, 0, -4), so the expected points depend on the
                // collider's centre as well as on its transform position.
                box.center = new UnityEngine.Vector3(6, 0, -4);
                UnityEngine.Vector3 centre = box.transform.position + box.center;
                for (int i = 0; i < 20; i++)
                {
                    UnityEngine.Vector3 point = zone == "WaitZone" ? view.GetRandomWaitingPosition() : view.GetRandomCheckoutWaitingPosition();
                    Assert.InRange(point.x, centre.x - box.size.x / 2, centre.x + box.size.x / 2);
                    // Only x and z are checked; each point must lie within half the box's size of
                    // the centre on both axes.
                    Assert.InRange(point.z, centre.z - box.size.z / 2, centre.z + box.size.z / 2);
                }
            }
        }
    

        [Fact]
        public void EvolvingWithCustomersInTheMarketStartsTheNewMarketWhereCustomersPayAgain()
        {
            using GameHost host = Market(out GameplaySystem gameplay, out MarketModel model);
            host.KernelSettings.maxInactivityDuration = 1000;   // the player watches the customers without a touch
            // The money is exactly the build cost, so after the build only customer payments can
            // make it positive again.
            model.money = model.zones["FRUIT"].BuildCost;
            Assert.True(gameplay.MarketSystem.LevelUpGenerator("FRUIT"));
            Assert.True(host.WaitUntil(() => gameplay.MarketSystem.PeopleSystem.PeoplePurchasingCount > 0, 60f), "no customer came");

            gameplay.MarketSystem.BuyEvolution();
            MarketModel old = model;
            // The evolution replaces the market model, so the wait is for a new non-null model.
            Assert.True(host.WaitUntil(() => gameplay.GetMarketModel() != old && gameplay.GetMarketModel() != null, 30f), "the evolved market never started");
            model = gameplay.GetMarketModel();
            model.money = model.zones["FRUIT"].BuildCost;
            Assert.True(gameplay.MarketSystem.LevelUpGenerator("FRUIT"));
            // The new market's model is re-read and given exactly the build cost again, so a
            // positive balance within 120 s shows that customers pay there.
            Assert.True(host.WaitUntil(() => model.money > 0, 120f), "no customer paid in the new market");
        }
    

        [Fact]
        public void ACarFindingTheSurfaceFullParksUndergroundAndAnEvolutionFreesThePlace()
        {
            using GameHost host = Market(out GameplaySystem gameplay, out MarketModel model);
            MarketSystem market = gameplay.MarketSystem;
            // With car spawning off, only the test's own cars change the slot counts below.
            market.DisableCarSpawn();
            model.money = 1e15;
            for (int i = 0; i < 8; i++) market.BuyEmployeeToGenerator("PARKING");   // 9 staff: 6 places underground
            Assert.Equal(6, market.parkingController.UndergroundAvailableSlotsCount);
            int surface = market.parkingController.SurfaceAvailableSlotsCount;
            // The loop makes surface + 1 cars, one more than the surface holds, so exactly one
            // parks underground and the free count goes from 6 to 5.
            for (int i = 0; i <= surface; i++) market.CreateNormalCarWithPeople(1);
            Assert.Equal(5, market.parkingController.UndergroundAvailableSlotsCount);

            market.BuyEvolution();
            MarketModel old = model;
            Assert.True(host.WaitUntil(() => gameplay.GetMarketModel() != old && gameplay.GetMarketModel() != null, 30f), "the evolved market never started");
            model = gameplay.GetMarketModel();
            model.money = 1e15;
            for (int i = 0; i < 8; i++) market.BuyEmployeeToGenerator("PARKING");
            // After the evolution the same 8 hires give 6 free underground places again, so the
            // car parked earlier no longer takes one.
            Assert.Equal(6, market.parkingController.UndergroundAvailableSlotsCount);
        }
    }
}
