using System.Collections.Generic;
using Player;
using UniRx;
using Xunit;
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.coreserver.calls.quests;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.Model.Statistics;
using Zaltanix.Core.Game.Base.Systems;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Frameworks.Statistics;
using Zaltanix.IdleMarket;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.Quests;

namespace Game.Tests
{
    /// <summary>
    /// The core quests (QuestsSystem): a quest in the player's data joins the warehouses on the
    /// next server reply, its goals read the statistics, and its claim pays the reward and goes
    /// to the server.
    /// </summary>
    public class QuestsTests
    {
        /// <summary>
        /// Boots with the quest "Q1" (group "DAILY"): reach SHOPS_BUILT +2 in the given context,
        /// 100 gold; the statistic stands at 3, as is the quest's start value. The quests join
        /// the warehouses when a server call answers (here the refresh).
        /// </summary>
        private static GameHost BootWithQuest(string context, out QuestsSystem quests, out IStatisticsProvider statistics)
        {
            GameHost host = GameHost.Start();
            Assert.True(host.WaitUntil(() => host.MarketEntered, 30f), "the boot never reached the market");
            dynamic statics = host.Container.Resolve<IGameStaticModel>();
            statics.SetQuest("Q_SHOPS", new QuestStaticModel
            {
                id = "Q_SHOPS", reward_resource = new[] { "gold" }, reward_amount = new[] { 100 },
                goal_check = new[] { "CHECK_STATISTIC" }, goal_context = new[] { context },
                goal_parameter = new[] { "SHOPS_BUILT" }, goal_value = new[] { 2 }, goal_value_float = new[] { 2.0 },
            });
            statics.SetQuestGroup("G_DAILY", new QuestGroupStaticModel { id = "G_DAILY", quests = new[] { "Q_SHOPS" }, end_date = int.MaxValue });
            // As the login's player data brings them.
            var model = (Zaltanix.Game.GameDynamicModel)host.Container.Resolve<IGameDynamicModel>("localplayer");
            model.statistics["SHOPS_BUILT"] = new StatisticsDynamicModel { id = "SHOPS_BUILT", int_value = 3 };
            model.SetQuest("Q1", new QuestDynamicModel { id = "Q1", template_id = "Q_SHOPS", goal_start_amount = new[] { 3 } });
            model.SetQuestsGroup("DAILY", new QuestGroupDynamicModel { id = "DAILY", template_id = "G_DAILY", quests = new[] { "Q1" } });
            host.Container.ResolveId<UserModel>("localplayer").resources = new Dictionary<string, ReactiveProperty<int>> { ["gold"] = new ReactiveProperty<int>(5) };

            quests = host.Container.Resolve<QuestsSystem>();
            bool refreshed = false;
            quests.Refresh(call => refreshed = true, null);
            Assert.True(host.WaitUntil(() => refreshed, 10f));
            statistics = host.Container.Resolve<IStatisticsProvider>();
            return host;
        }

        [Fact]
        public void QuestProgressesFromTheStatisticAndItsClaimPaysThePrize()
        {
            using GameHost host = BootWithQuest("GLOBAL", out QuestsSystem quests, out IStatisticsProvider statistics);
            Quest quest = host.Container.Resolve<IWarehouse<Quest>>().Find("Q1");
            QuestGroup group = host.Container.Resolve<IWarehouse<QuestGroup>>().Find("DAILY");
            Assert.Same(quest, group.Quests["Q1"]);
            Assert.Equal(3, quests.GetCurrentProgress("CHECK_STATISTIC", Quest.EContext.GLOBAL, "SHOPS_BUILT", 0));
            Assert.True(quests.CheckQuestCompletion(quest));

            CallQuestsClaim claimed = null;
            quests.Claim(group, quest, call => claimed = call, null);

            Assert.True(host.WaitUntil(() => claimed != null, 10f));
            Assert.Equal(105, host.Container.Resolve<UserController>().GetResourceAmount("gold"));
            Assert.Contains("Quests/Claim", ServerPart.LocalServer.Received);
            Assert.Null(host.Container.Resolve<IWarehouse<Quest>>().Find("Q1"));
            Assert.Null(host.Container.Resolve<IGameDynamicModel>("localplayer").GetQuest("Q1"));
        }

        [Fact]
        public void ALocalGoalCountsTheGrowthSinceTheQuestStarted()
        {
            using GameHost host = BootWithQuest("LOCAL", out QuestsSystem quests, out IStatisticsProvider statistics);
            Quest quest = host.Container.Resolve<IWarehouse<Quest>>().Find("Q1");

            statistics.AddProgress("SHOPS_BUILT", 1);
            // 4 reached, but only 1 of the 2 gained since the start (3).
            Assert.Equal(1, quests.GetCurrentProgress("CHECK_STATISTIC", Quest.EContext.LOCAL, "SHOPS_BUILT", 3));
            Assert.False(quests.CheckQuestCompletion(quest));

            statistics.AddProgress("SHOPS_BUILT", 1);
            Assert.True(quests.CheckQuestCompletion(quest));
        }
    
        /// <summary>
        /// The market's quest chain as the Player's market runs it: the new player's MARKET_QUESTS
        /// hold quest1 (build the fruit shop, 50 gold) then quest2 (reach 1000 money, 200 gold).
        /// </summary>
        private static GameHost Market(out MarketSystem market, out QuestController quests)
        {
            GameHost host = GameHost.Start();
            Assert.True(host.WaitUntil(() => host.MarketEntered, 30f), "the boot never reached the market");
            var gameplay = host.Find<GameplaySystem>();
            Assert.True(host.WaitUntil(() => gameplay.GetMarketModel() != null, 5f), "the market never started");
            market = gameplay.MarketSystem;
            quests = host.SceneContainer(GameHost.MarketSceneName).Resolve<QuestController>();
            return host;
        }

        [Fact]
        public void AMarketQuestProgressesFromTheMarketAndItsClaimPaysItsOwnPrize()
        {
            using GameHost host = Market(out MarketSystem market, out QuestController quests);
            MarketModel model = market.GetModel();
            Assert.Equal("quest1", model.currentQuest.currentQuestId);
            Assert.False(quests.IsCurrentQuestCompleted());
            model.money = 10;

            Assert.True(market.LevelUpGenerator("FRUIT"));
            Assert.True(quests.IsCurrentQuestCompleted());
            Assert.Equal(1, model.currentQuest.progress);
            // A quest whose template the data no longer holds is passed over.
            QuestGroupDynamicModel group = host.Container.ResolveId<MarketGameDynamicModel>("localplayer").GetQuestGroup("MARKET_QUESTS");
            group.quests = new[] { "gone", "quest1", "quest2" };

            bool claimed = false;
            quests.Claim(call => claimed = true, null);
            Assert.True(host.WaitUntil(() => claimed, 10f));

            // The claimed quest's 50 gold, and the next quest is current.
            Assert.Equal(50, model.money, 6);
            Assert.Equal("quest2", model.currentQuest.currentQuestId);
            Assert.Equal(200, model.currentQuest.moneyPrize);
        }

        [Fact]
        public void ASavedMarketQuestShowsItsProgressWhenTheMarketStarts()
        {
            using GameHost host = Market(out MarketSystem market, out QuestController quests);
            MarketModel model = market.GetModel();
            // A saved market whose current quest was reached before the save.
            model.statistics["BUILD_FRUIT"] = 1;
            model.currentQuest.progress = 0;

            // The controller of a market started from that save.
            var loaded = host.SceneContainer(GameHost.MarketSceneName).Instantiate<QuestController>();
            loaded.Init(market, host.Container.ResolveId<MarketGameDynamicModel>("localplayer"));

            Assert.Equal("quest1", model.currentQuest.currentQuestId);
            Assert.Equal(1, model.currentQuest.progress);
        }
    }
}
