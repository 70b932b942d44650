using System.Linq;
using Player;
using UniRx;
using Xunit;
using Zenject;
using zaltanix.buildings;
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.game.ui;

namespace Game.Tests
{
    /// <summary>
    /// Buildings from the Player: the city buildings menu drives BuildingSystem over the Haxe
    /// rules, its calls reach the server stand-in and the events dispatcher finishes expired builds.
    /// </summary>
    public class BuildingsTests
    {
        private static GameHost BootWithTavern(int gold)
        {
            GameHost host = GameHost.Start();
            Assert.True(host.WaitUntil(() => host.MarketEntered, 30f), "the boot never reached the market");
            var tavern = new BuildingStaticModel
            {
                id = "TAVERN", name = "Tavern",
                build_resource_1 = new[] { "gold", "gold" }, build_cost_1 = new double[] { 100, 200 },
                build_resource_2 = new[] { "gems", "gems" }, build_cost_2 = new double[] { 0, 0 },
                build_duration = new double[] { 60, 120 }, experience_reward = new[] { 10, 20 },
                main_building_requeriment = new[] { 0, 0 }, max_per_main_building_level = new[] { 1, 1 },
                resource_produced = new[] { "gold", "gold" }, resource_production = new double[] { 60, 120 },
                resource_storage = new double[] { 100, 200 }, boost_cost = new[] { 5, 10 }, boost_duration = 600, boost_factor = 2,
            };
            // The shipped static data (gold and gems), as the boot's data task will load it.
            var statics = host.Container.Resolve<Zaltanix.Game.GameStaticModel>();
            string bundle = System.IO.File.ReadAllText(System.IO.Path.Combine(System.AppContext.BaseDirectory, "Resources", "Bundles", "gamedata.json"));
            Assert.True(statics.UseBundleInCache(statics, "gamedata", host.Container.Resolve<zaltanix.security.ISecuritySigner>().Md5(bundle)));
            statics.SetBuilding("TAVERN", tavern);
            var user = host.Container.ResolveId<UserModel>("localplayer");
            user.resources = new System.Collections.Generic.Dictionary<string, ReactiveProperty<int>>
            {
                ["gold"] = new ReactiveProperty<int>(gold), ["gems"] = new ReactiveProperty<int>(0),
            };
            Assert.True(host.Click("CityButton"));
            return host;
        }

        [Fact]
        public void CityMenuCreatesABuildingThatTheDispatcherFinishes()
        {
            using GameHost host = BootWithTavern(1000);
            CityBuildingMenu menu = host.Find<CityBuildingMenu>();
            BuildingSystem system = host.Container.Resolve<BuildingSystem>();
            UserController user = host.Container.Resolve<UserController>();

            Assert.Equal(1000, user.GetResourceAmount("gold"));
            Assert.True(host.Click("CreateButton"));
            Assert.Equal("SUCCESS", menu.resultLabel.text);
            Building tavern = Assert.Single(system.buildings);
            Assert.True(tavern.IsBuilding);
            Assert.Equal(900, user.GetResourceAmount("gold"));
            Assert.True(host.WaitUntil(() => ServerPart.LocalServer.Received.Contains("Buildings/Create"), 10f));

            host.Wait(65f);
            Assert.False(tavern.IsBuilding);
            Assert.Equal(0, tavern.Level);
            Assert.Contains("Buildings/FinishLevelUp", ServerPart.LocalServer.Received);
        }
    }
}
