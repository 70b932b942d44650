/*
 * Each test boots the game, waits for the market model, then calls MarketSystem directly with
 * money set on the model. It checks levels, money left, events published on the message bus,
 * server saves, evolution multipliers, offline earnings and customer payments. Listen subscribes a
 * list to one event type on the container's bus. Since that list keeps filling for the rest of the
 * test, each test calls it only after the setup steps whose events it must not count.
 */
using System.Collections.Generic;
using Player;
using Xunit;
using Zaltanix.IdleMarket;
using Zaltanix.IdleMarket.Checkout;
using Zaltanix.IdleMarket.Events;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Saves;
using Zaltanix.Messaging;

namespace Game.Tests
{
    /// <summary>The market as the Player's market scene runs it (GameplaySystem, MarketSystem).</summary>
    public class MarketTests
    {
        private static GameHost Market(out GameplaySystem gameplay)
        {
            GameHost host = GameHost.Start();
            Assert.True(host.WaitUntil(() => host.MarketEntered, 30f), "the boot never reached the market");
            gameplay = host.Find<GameplaySystem>();
            // A copy of the out parameter, because C# does not let a lambda capture an out
            // parameter.
            GameplaySystem g = gameplay;
            Assert.True(host.WaitUntil(() => g.GetMarketModel() != null, 5f), "the market never started");
            return host;
        }

        /// <summary>The events of type T the market sends from now on.</summary>
        private static List<IMessageBusEvent> Listen<T>(GameHost host)
        {
            // The subscription is never removed, so the list also records events published by
            // later setup in the same test.
            var seen = new List<IMessageBusEvent>();
            host.Container.Resolve<IMessageBus>().Subscribe<T>(e => seen.Add(e));
            return seen;
        }

        [Fact]
        public void NewGameBuildsTheMarketFromTheStaticDataAndTicks()
        {
            using GameHost host = Market(out GameplaySystem gameplay);
            MarketModel model = gameplay.GetMarketModel();
            Assert.Equal(-1, model.timestamp);
            Assert.Contains("PARKING", model.zones.Keys);
            Assert.Contains("CHECKOUT1", model.zones.Keys);
            // Every zone, the parking and checkout included, has its own controller.
            Assert.Equal(model.zones.Count, model.generatorControllers.Count);
            // With no shop built the market of level 1 is loaded (MarketView.RefreshVisuals asked
            // for level 0, which has no market model).
            Assert.NotNull(gameplay.MarketSystem.View.GeneralManager);
            // Two seconds of play must advance elapsed time by over 1.5 s, which leaves room for
            // frame timing.
            float before = model.elapsedTime;
            host.Wait(2f);
            Assert.True(model.elapsedTime > before + 1.5f);
        }

        [Fact]
        public void BuildingAShopIsRefusedWhenMoneyIsShortThenBuildsAndSavesOnTheServer()
        {
            using GameHost host = Market(out GameplaySystem gameplay);
            MarketSystem market = gameplay.MarketSystem;
            MarketModel model = gameplay.GetMarketModel();
            List<IMessageBusEvent> built = Listen<ShopBuildEvent>(host);
            double cost = model.zones["FRUIT"].BuildCost;

            // One short of the cost: the build is refused, and level, money and events stay as
            // they were.
            model.money = cost - 1;
            Assert.False(market.LevelUpGenerator("FRUIT"));
            Assert.Equal(0, model.zones["FRUIT"].level);
            Assert.Equal(cost - 1, model.money);
            Assert.Empty(built);

            // Five over the cost, so a correct charge leaves exactly 5, which the restored save
            // must also hold.
            model.money = cost + 5;
            Assert.True(market.LevelUpGenerator("FRUIT"));
            Assert.Equal(1, model.zones["FRUIT"].level);
            Assert.Equal(1, model.shopsBuilded);
            Assert.Equal(5, model.money);
            Assert.Single(built);

            // The first build saves the market; loading it back through the server restores it.
            SaveSystem save = host.Container.Resolve<SaveSystem>();
            bool loaded = false;
            // Load reports through its callback; LoadModel then builds a new model from the loaded
            // save, separate from the running one.
            save.Load(() => loaded = true);
            Assert.True(host.WaitUntil(() => loaded, 5f));
            MarketModel restored = gameplay.LoadModel(save.LoadedSave);
            Assert.Equal(1, restored.zones["FRUIT"].level);
            Assert.Equal(1, restored.shopsBuilded);
            Assert.Equal(5, restored.money);
        }

        [Fact]
        public void UpgradingAShopRaisesItsProductionAndAnnouncesTheNewProduct()
        {
            using GameHost host = Market(out GameplaySystem gameplay);
            MarketModel model = gameplay.GetMarketModel();
            // Money high enough that no level-up below is refused for cost.
            model.money = 1e9;
            Assert.True(gameplay.MarketSystem.LevelUpGenerator("FRUIT"));
            double production = model.zones["FRUIT"].GetCurrentProduction();
            // Subscribed after the first build, so only the nine upgrades from level 1 to 10 are
            // counted, not the build.
            List<IMessageBusEvent> upgraded = Listen<ProductUpgradedEvent>(host);
            List<IMessageBusEvent> products = Listen<ShopProductChangedEvent>(host);

            for (int i = 0; i < 9; i++) Assert.True(gameplay.MarketSystem.LevelUpGenerator("FRUIT"));

            Assert.Equal(10, model.zones["FRUIT"].level);
            Assert.Equal(9, upgraded.Count);
            Assert.Single(products); // level 10 starts the second product
            Assert.True(model.zones["FRUIT"].GetCurrentProduction() > production);
        }

        [Fact]
        public void HiringAnEmployeeAddsOneAndAnnouncesOnlyWhatWasBought()
        {
            using GameHost host = Market(out GameplaySystem gameplay);
            MarketModel model = gameplay.GetMarketModel();
            model.money = 1e9;
            Assert.True(gameplay.MarketSystem.LevelUpGenerator("FRUIT"));
            // Listening starts after the build. The parking hire shows up as a
            // ParkingUpgradedEvent rather than a HireEmployeeEvent, so each list gets one entry.
            List<IMessageBusEvent> hired = Listen<HireEmployeeEvent>(host);
            List<IMessageBusEvent> parking = Listen<ParkingUpgradedEvent>(host);

            gameplay.MarketSystem.BuyEmployeeToGenerator("FRUIT");
            gameplay.MarketSystem.BuyEmployeeToGenerator("PARKING");
            // Two after a single purchase each, so each zone already had one employee.
            Assert.Equal(2, model.zones["FRUIT"].TotalEmployees);
            Assert.Equal(2, model.zones["PARKING"].TotalEmployees);
            Assert.Single(hired);
            Assert.Single(parking);

            // With no money nothing is bought, and nothing is announced.
            model.money = 0;
            gameplay.MarketSystem.BuyEmployeeToGenerator("FRUIT");
            gameplay.MarketSystem.BuyEmployeeToGenerator("PARKING");
            Assert.Equal(2, model.zones["FRUIT"].TotalEmployees);
            Assert.Single(hired);
            Assert.Single(parking);
        }

        [Fact]
        public void CashiersParkingMarketingAndResearchLevelTheirZones()
        {
            using GameHost host = Market(out GameplaySystem gameplay);
            MarketSystem market = gameplay.MarketSystem;
            MarketModel model = gameplay.GetMarketModel();
            // Cashier counts come from the market scene's container, not the game container.
            CheckoutSystem checkouts = host.SceneContainer(GameHost.MarketSceneName).Resolve<CheckoutSystem>();
            model.money = 1e9;
            List<IMessageBusEvent> hired = Listen<HireEmployeeEvent>(host);
            List<IMessageBusEvent> marketing = Listen<ParkingMarketingUpgradedEvent>(host);

            // The second desk waits on the bakery; once built every desk is counted.
            Assert.Equal(1, checkouts.GetCurrentMaxCashiers());
            Assert.True(market.LevelUpGenerator("FRUIT"));
            Assert.True(market.LevelUpGenerator("BAKERY"));
            Assert.Equal(2, checkouts.GetCurrentMaxCashiers());
            // CHECKOUT2 levels up as a hire: one HireEmployeeEvent and a second cashier.
            Assert.True(market.LevelUpGenerator("CHECKOUT2"));
            Assert.Single(hired);
            Assert.Equal(2, checkouts.GetCurrentCountCashiers());

            // Levelling the parking publishes the marketing event and raises the parking's
            // production, read here as cars per minute.
            double carsPerMinute = model.zones["PARKING"].GetCurrentProduction();
            Assert.True(market.LevelUpGenerator("PARKING"));
            Assert.Single(marketing);
            Assert.True(model.zones["PARKING"].GetCurrentProduction() > carsPerMinute);

            double money = model.money;
            // The cost is read before buying, so the check proves research charges exactly what
            // NextLevelResearchCost showed.
            double researchCost = model.zones["FRUIT"].NextLevelResearchCost;
            Assert.True(market.LevelUpResearch("FRUIT"));
            Assert.Equal(1, model.zones["FRUIT"].researchLevel);
            Assert.Equal(money - researchCost, model.money);
        }

        [Fact]
        public void EvolvingStartsTheMarketAgainAtTheEvolutionsMultiplier()
        {
            using GameHost host = Market(out GameplaySystem gameplay);
            MarketSystem market = gameplay.MarketSystem;
            gameplay.GetMarketModel().money = 1e9;
            Assert.True(market.LevelUpGenerator("FRUIT"));
            double production = gameplay.GetMarketModel().zones["FRUIT"].GetCurrentProduction();

            market.BuyEvolution();
            // The evolution animation swaps to the new market halfway through.
            host.Wait(2.5f);
            // The new market keeps the evolution count but starts the shop at level 0 with no
            // money.
            Assert.Equal(1, gameplay.GetMarketModel().evolution);
            Assert.Equal(0, gameplay.GetMarketModel().zones["FRUIT"].level);
            Assert.Equal(0, gameplay.GetMarketModel().money);
            Assert.Equal(2, gameplay.GetMarketModel().evolutionMultiplier);

            // The second evolution multiplies by its own x3 on top of the first's x2 (not x3 once
            // per evolution).
            market.BuyEvolution();
            host.Wait(2.5f);
            MarketModel model = gameplay.GetMarketModel();
            Assert.Equal(2, model.evolution);
            // 2 from the first evolution times 3 from the second.
            Assert.Equal(6, model.evolutionMultiplier);
            model.money = 1e9;
            Assert.True(market.LevelUpGenerator("FRUIT"));
            // The production recorded at level 1 in the first market, times 6, compared to 6
            // decimal places: a first-market 10 must now be 60.
            Assert.Equal(6 * production, model.zones["FRUIT"].GetCurrentProduction(), 6);
        }

        [Fact]
        public void WelcomeBackMenuPaysWhatTheShopsSoldWhileAway()
        {
            using GameHost host = Market(out GameplaySystem gameplay);
            MarketModel model = gameplay.GetMarketModel();
            model.money = 1e9;
            Assert.True(gameplay.MarketSystem.LevelUpGenerator("FRUIT"));
            // The first shop runs the tutorials through (the menu waits for them).
            var tutorials = host.SceneContainer(GameHost.MarketSceneName).Resolve<Zaltanix.IdleMarket.Tutorial.TutorialSystem>();
            Assert.True(host.WaitUntil(() => tutorials.IsCompleted(Zaltanix.IdleMarket.Tutorial.ETutorial.MoneyVans), 3f));
            gameplay.MarketSystem.DisableCarSpawn();
            // One employee, a sale every 30 s, 10 s left on the one in progress; away 150 s:
            // sales end at 10, 40, 70, 100 and 130 s (the parking brings more customers: 10).
            var fruit = model.zones["FRUIT"];
            // The sale time is TimeToProduce divided by this multiplier, so the ratio makes it 30
            // s: a TimeToProduce of 60 gives a multiplier of 2.
            fruit.speedMultiplier = fruit.TimeToProduce / 30;
            fruit.shopEmployees[0].timeToEndProduction = 10;
            // The timestamp is set 150 s before the server's current time, and money to 0, so only
            // the offline pay is counted.
            int now = host.Container.Resolve<zaltanix.coreserver.controllers.ServerTimeController>().GetServerTimestamp();
            model.timestamp = now - 150;
            model.money = 0;
            // The amount one sale pays, without the video bonus.
            double perSale = fruit.GetCurrentProductionWithNoVideo();

            // The task is created by hand with no dependencies and injected from the market
            // scene's container; WaitDependencies then lets it run at once.
            var task = new UnityEngine.GameObject("TaskShowWelcomeBackMenu").AddComponent<zaltanix.idlechoco.TaskShowWelcomeBackMenu>();
            task.dependencies = new zaltanix.taskmanager.Task[0];
            host.SceneContainer(GameHost.MarketSceneName).Inject(task);
            task.WaitDependencies();
            host.Wait(0.5f);
            // Five sales land as pending money, not yet as money.
            Assert.Equal(5 * perSale, model.moneyPending, 6);
            Assert.Equal(10, fruit.shopEmployees[0].timeToEndProduction, 3); // the next sale ends at 160 s
            // The task stays open until the player collects.
            Assert.False(task.completed);

            Assert.True(host.Click("WelcomeBackCollect"));
            host.Wait(0.5f);
            // Collecting moves the pending sum into money, clears the pending amount and completes
            // the task.
            Assert.Equal(5 * perSale, model.money, 6);
            Assert.Equal(0, model.moneyPending);
            Assert.True(task.completed);
        }

        [Fact]
        public void CustomersComeBuyAtTheShopAndPay()
        {
            using GameHost host = Market(out GameplaySystem gameplay);
            host.KernelSettings.maxInactivityDuration = 1000;   // the player watches the customers without a touch
            MarketModel model = gameplay.GetMarketModel();
            model.money = model.zones["FRUIT"].BuildCost;
            Assert.True(gameplay.MarketSystem.LevelUpGenerator("FRUIT"));

            // Up to 120 s for a car's customer to buy at the fruit shop and pay.
            Assert.True(host.WaitUntil(() => model.money > 0, 120f), "no customer paid for what they bought");
            // What each paid is what the shop's employee produced for them.
            Assert.Equal(0, model.money % model.zones["FRUIT"].GetCurrentProduction(), 6);
        }

        [Fact]
        public void ACustomersPaymentAddsWhatTheShopsProducedForItOnce()
        {
            using GameHost host = Market(out GameplaySystem gameplay);
            MarketSystem market = gameplay.MarketSystem;
            MarketModel model = gameplay.GetMarketModel();
            model.money = 0;
            // The person's id, taken from a new car with one passenger, keys the dispatched
            // amounts.
            int id = market.CreateNormalCarWithPeople(1).Model.peopleInside[0].GetId();
            // Two dispatches record 30 and 20 for the customer. AddMoney pays their 50 in one go,
            // and the REACH_MONEY statistic rises by the same 50.
            market.PeopleDispatched(id, 30);
            market.PeopleDispatched(id, 20);
            double reached = market.GetStatistic("REACH_MONEY", 0);

            market.AddMoney(id);
            Assert.Equal(50, model.money);
            Assert.Equal(reached + 50, market.GetStatistic("REACH_MONEY", 0));
        }

        [Fact]
        public void ACustomerMarkedTwiceAtAShopIsNotSentBackToIt()
        {
            using GameHost host = Market(out GameplaySystem gameplay);
            MarketSystem market = gameplay.MarketSystem;
            market.DisableCarSpawn();
            var customer = market.CreateNormalCarWithPeople(1).Model.peopleInside[0];
            int fruit = gameplay.GetMarketModel().zones["FRUIT"].bitId;
            // Marking the same shop twice must still count as one visit.
            customer.MarkHasVisited(fruit);
            customer.MarkHasVisited(fruit);
            // The customer waits in the queue for the next zone, yet GetCustomer for the fruit
            // shop returns no one because the visit is already marked.
            gameplay.GetMarketModel().queueNextZone.Add(customer.GetId());

            Assert.True(customer.HasVisited(fruit));
            Assert.Null(market.GetCustomer(fruit));
        }
    }
}
