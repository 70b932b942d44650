/*
 * Drives taps on the market scene's zones through the Player host and checks their effect on the
 * market model, the on-screen texts and the current selection. Each test boots through the Market
 * helper, which hands out the running market's model only once the FRUIT zone is active. The tests
 * then click objects by name and read the model, the screen texts and the SelectSystem back.
 */
using Player;
using Xunit;
using Zaltanix.IdleMarket;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Selection;
using Zaltanix.IdleMarket.Tutorial;

namespace Game.Tests
{
    /// <summary>Tapping the market's zones (SelectController, SelectSystem, GeneratorWidget) through the Player.</summary>
    public class SelectionTests
    {
        /// <summary>
        /// Waits up to 30 seconds for the market, then up to 5 for its model and an active FRUIT
        /// object, so the clicks that follow find their targets. Either timeout fails the test.
        /// </summary>
        private static GameHost Market(out MarketModel model)
        {
            GameHost host = GameHost.Start();
            Assert.True(host.WaitUntil(() => host.MarketEntered, 30f), "the boot never reached the market");
            GameplaySystem gameplay = host.Find<GameplaySystem>();
            Assert.True(host.WaitUntil(() => gameplay.GetMarketModel() != null && GameHost.FindActive("FRUIT") != null, 5f));
            model = gameplay.GetMarketModel();
            return host;
        }

        [Fact]
        public void TappingTheFruitZoneAndItsBuildButtonBuildsItWithTheTutorialsMoneyAndEndsTheBasicTutorial()
        {
            using GameHost host = Market(out MarketModel model);
            TutorialSystem tutorials = host.SceneContainer(GameHost.MarketSceneName).Resolve<TutorialSystem>();
            // A new game has no money; the Basic tutorial gives the first shop's cost.
            Assert.Equal(model.zones["FRUIT"].BuildCost, model.money);

            Assert.True(host.Click("FRUIT"));
            // The tap opened the zone's widget, which reads level 0 before the shop is built.
            Assert.Contains("WidgetLevel: LVL: 0", host.ScreenTexts());
            Assert.True(host.Click("ZoneBuildButton"));
            Assert.Equal(1, model.zones["FRUIT"].level);
            // The starting money equalled BuildCost, so the build leaves exactly 0, which the
            // refused hire below depends on.
            Assert.Equal(0, model.money);
            Assert.Contains("WidgetLevel: LVL: 1", host.ScreenTexts());
            Assert.True(host.WaitUntil(() => tutorials.IsCompleted(ETutorial.Basic), 3f));

            // Hiring with no money is refused; the office's tap opens the office manager and hides the widget.
            Assert.True(host.Click("ZoneHireButton"));
            Assert.Equal(0, model.zones["FRUIT"].employeesBought);
            Assert.True(host.Click("OFFICE"));
            Assert.Null(GameHost.FindActive("ZoneBuildButton"));
            Assert.NotNull(GameHost.FindActive("OfficeManagerMenu"));
        }

        [Fact]
        public void AFilteredTypeOrADisabledSystemRefusesTheTap()
        {
            using GameHost host = Market(out MarketModel model);
            SelectSystem select = host.Find<SelectSystem>();
            // While the filter holds, only CHECKOUT objects can be selected, so the FRUIT tap
            // leaves Selected null and opens no build widget.
            select.Filter(SelectController.eType.CHECKOUT);
            host.Click("FRUIT");
            Assert.Null(select.Selected);
            Assert.Null(GameHost.FindActive("ZoneBuildButton"));

            host.Click("CHECKOUT1");
            Assert.Equal("CHECKOUT1", select.Selected.name);

            select.Unfilter();
            // Unfiltered, FRUIT would pass again, but the disabled system ignores the tap and
            // CHECKOUT1 stays selected.
            select.Disable();
            host.Click("FRUIT");
            Assert.Equal("CHECKOUT1", select.Selected.name);
        }
    }
}
