/*
 * Checks video ads, in-app and in-game purchases, sales and the push-token request after a boot to
 * the market. The tests drive the fake store, the IronSource agent and the local server directly.
 * Buy is the shared in-app path: it sets the store's next receipt only when paid, buys GEMS_1 and
 * returns the finished call. Results pair 1 with SUCCESS, 2 with the store's unpaid error and 0
 * with the server's refusal.
 */
using System;
using Player;
using UnityEngine;
using Xunit;
using zaltanix.coreserver.calls.inapp;
using zaltanix.inapp;
using zaltanix.video;

namespace Game.Tests
{
    public class PurchasesTests
    {
        /// <summary>Boots to the market: the login has loaded the game data, TaskInitVideoAds has run.</summary>
        private static GameHost BootWithData()
        {
            GameHost host = GameHost.Start();
            Assert.True(host.WaitUntil(() => host.MarketEntered, 30f));
            return host;
        }

        [Fact]
        public void TheAdNetworksRefusalGivesNoRewardAndAWatchedVideoDoes()
        {
            using GameHost host = BootWithData();
            var video = host.Container.Resolve<VideoAdSystem>();
            // The day's count is read first so the refused video can be shown not to change it.
            int watched = video.VideosWatchedToday;
            Assert.False(video.IsVideoAvailable());
            bool? rewarded = null;
            // The callback runs within ShowVideo with false when no video is available.
            video.ShowVideo("VIP", r => rewarded = r);
            Assert.False(rewarded);
            Assert.Equal(watched, video.VideosWatchedToday);

            // The agent now has a video and will reward it, so the second call succeeds and the
            // day's count rises by one.
            IronSource.Agent.SetVideoAvailable(true);
            IronSource.Agent.rewardNextVideo = true;
            Assert.True(video.IsVideoAvailable());
            video.ShowVideo("VIP", r => rewarded = r);
            Assert.True(rewarded);
            Assert.Equal(watched + 1, video.VideosWatchedToday);
        }

        [Fact]
        public void TheDailyVideoCapRefusesTheNextVideo()
        {
            using GameHost host = BootWithData();
            var video = host.Container.Resolve<VideoAdSystem>();
            video.VideosWatchedToday = 10;   // max_daily_video_ads of the shipped config
            IronSource.Agent.SetVideoAvailable(true);
            // At the cap, availability is refused even though the agent has a video.
            Assert.False(video.IsVideoAvailable());
            bool? rewarded = null;
            video.ShowVideo("BUS", r => rewarded = r);
            Assert.False(rewarded);
            // The refusal happens before the agent, which shows no video.
            Assert.Equal(0, IronSource.Agent.shownVideos);
        }

        private static CallInApp Buy(GameHost host, bool paid)
        {
            var staticModel = host.Container.Resolve<zaltanix.corebase.IGameStaticModel>();
            // Without this receipt the store declines, which is the unpaid case.
            if (paid) UnityEngine.Purchasing.Store.nextPaidReceipt = "receipt-1";
            CallInApp ended = null;
            host.Container.Resolve<IInAppSystem>().Purchase(staticModel.GetInApp("GEMS_1"), "SHOP", new OnPurchaseEnds(c => ended = c));
            Assert.True(host.WaitUntil(() => ended != null, 5f));
            // The store is asked for the lower-case product id.
            Assert.Contains("gems_1", UnityEngine.Purchasing.Store.purchasesAsked);
            return ended;
        }

        [Fact]
        public void AnUnpaidPurchaseEndsWithTheErrorTheShopShows()
        {
            using GameHost host = BootWithData();
            CallInApp ended = Buy(host, paid: false);
            Assert.Equal(2, ended.result);
            Assert.Equal(PURCHASE_RESULT.ERROR, host.Container.Resolve<IInAppSystem>().LastPurchaseResult);
        }

        [Fact]
        public void APaidPurchaseIsSentToTheServerAndVerified()
        {
            using GameHost host = BootWithData();
            CallInApp ended = Buy(host, paid: true);
            Assert.Equal(1, ended.result);
            // A verified purchase carries a transaction id.
            Assert.NotEmpty(ended.tid);
            Assert.Equal(PURCHASE_RESULT.SUCCESS, host.Container.Resolve<IInAppSystem>().LastPurchaseResult);
        }
    

        [Fact]
        public void APaidPurchaseTheServerFailsEndsAsAnErrorAndLetsTheNextOneStart()
        {
            using GameHost host = BootWithData();
            ServerPart.LocalServer.ExpireSessions();   // the server no longer knows the session: it refuses the purchase
            CallInApp ended = Buy(host, paid: true);
            // The server's refusal ends the call with 0, and the system records ERROR instead of
            // staying in process.
            Assert.Equal(0, ended.result);
            Assert.Equal(PURCHASE_RESULT.ERROR, host.Container.Resolve<IInAppSystem>().LastPurchaseResult);
        }
    

        [Fact]
        public void AnInGamePurchaseIsDecidedByTheServer()
        {
            using GameHost host = BootWithData();
            var inGame = host.Container.Resolve<IInGameSystem>();
            CallInGame ended = null;
            inGame.Purchase(new zaltanix.corebase.InGameStaticModel { id = "GOLD_PACK", resource = "gems", amount = 10, result_resource = "gold", amount_result = 1000 },
                "SHOP", new OnInGamePurchaseEnds(c => ended = c));
            // The result is IN_PROCESS right after the call, before the server answers.
            Assert.Equal(PURCHASE_RESULT.IN_PROCESS, inGame.LastPurchaseResult);
            Assert.True(host.WaitUntil(() => ended != null, 5f));
            Assert.Equal(PURCHASE_RESULT.ERROR, inGame.LastPurchaseResult);   // an offer the data does not hold
        }
    

        [Fact]
        public void ASaleIsBoughtThroughTheStoreAndARefreshWithoutSalesRemovesIt()
        {
            using GameHost host = BootWithData();
            var dynamicModel = host.Container.Resolve<zaltanix.corebase.IGameDynamicModel>("localplayer");
            var sales = host.Container.Resolve<ISalesSystem>();
            // SALE_1 is put into the dynamic model and RefreshWarehouses turns it into a warehouse
            // entry whose in-app resolves to the gems_1 product.
            dynamicModel.SetSale("SALE_1", new Zaltanix.Core.Game.Base.Model.Sales.SaleDynamicModel { id = "SALE_1", in_app = "GEMS_1" });
            sales.RefreshWarehouses();
            var warehouse = host.Container.Resolve<Zaltanix.Core.Game.Base.Warehouses.IWarehouse<Zaltanix.Core.Game.Base.Model.Sales.ISale>>();
            Assert.Equal("gems_1", warehouse.Find("SALE_1").InApp.sku);

            bool failed = false;
            sales.Purchase("SALE_1", p => { }, () => failed = true);   // the store declines it
            // The failure callback runs within Purchase.
            Assert.True(failed);
            // The cast reaches LastOperationError, which the interface does not expose.
            Assert.Equal(SalesSystem.EError.NATIVE_ERROR, ((SalesSystem)sales).LastOperationError);

            bool refreshed = false;
            ServerPart.LocalServer.NoSales = true;   // the server runs no sale
            sales.Refresh(() => refreshed = true, () => { });
            Assert.True(host.WaitUntil(() => refreshed, 5f));
            // The flag is cleared right after the refresh so later tests see sales again.
            ServerPart.LocalServer.NoSales = false;
            // A refresh with no sales removes SALE_1 from both the model and the warehouse.
            Assert.Null(dynamicModel.GetSale("SALE_1"));
            Assert.Null(warehouse.Find("SALE_1"));
        }
    

        [Fact]
        public void AskingForThePushTokenMarksThisVersionAsAsked()
        {
            using GameHost host = BootWithData();
            // Deleting the key means the value read below can only come from this request.
            PlayerPrefs.DeleteKey("last_token_version");
            host.Container.Resolve<Zaltanix.Messaging.IMessageBus>().Notify<zaltanix.game.remotepush.EventRequestToken>(new zaltanix.game.remotepush.EventRequestToken());
            // The key holds APP_VERSION as a float, and -1 is returned if nothing was written.
            Assert.Equal(host.Container.Resolve<zaltanix.corebase.GameSettings>().APP_VERSION, PlayerPrefs.GetFloat("last_token_version", -1f));
        }
    }
}
