using Player;
using UnityEngine;
using Xunit;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.UI.Popups;
using Zaltanix.IdleMarket.Utils;

namespace Game.Tests
{
    /// <summary>The market's purchase widgets and the review prompt, as the Player's market scene holds them.</summary>
    public class ShopTests
    {
        private static GameHost Market()
        {
            GameHost host = GameHost.Start();
            Assert.True(host.WaitUntil(() => host.MarketEntered, 30f), "the boot never reached the market");
            return host;
        }

        private static double Gems(GameHost host)
        {
            return host.Container.Resolve<zaltanix.corebase.user.UserModel>("localplayer").resources["gems"].Value;
        }

        [Fact]
        public void TheShopTileBuysThroughTheStoreAndAnUnpaidPurchaseShowsTheError()
        {
            using GameHost host = Market();
            double gems = Gems(host);

            host.Click("ShopInAppBuy");
            Assert.Contains("gems_1", UnityEngine.Purchasing.Store.purchasesAsked);
            LabelPopup label = host.Find<Zaltanix.IdleMarket.UI.PopupsSystem>().GetComponentInChildren<LabelPopup>(true);
            Assert.True(host.WaitUntil(() => label.TitleKey == "ERROR_TITLE" && label.gameObject.activeSelf, 5f), "the error popup was never shown");
            Assert.Equal(gems, Gems(host));

        }

        [Fact]
        public void TheReviewIsAskedAtMostThreeTimesAndABuildWithoutThePlatformCallCountsNoAsk()
        {
            using GameHost host = Market();
            var review = host.SceneContainer(GameHost.MarketSceneName).Resolve<ReviewSystem>();
            bool finished = false;
            review.AskForReview(() => finished = true);
            // No UNITY_ANDROID: no popup is shown and no ask is counted (it counted one).
            Assert.Equal(0, review.AskCount);
            Assert.False(finished);

            PlayerPrefs.SetInt("REVIEW_ASK_COUNT", 3);
            review.AskForReview(() => finished = true);
            Assert.True(finished);
            Assert.Equal(3, review.AskCount);
        }
    }
}
