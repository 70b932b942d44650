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
        /// The market's quest chain (QuestController over MarketSystem's statistics): MARKET_QUESTS
        /// holds Q1 (build the bakery once, 100 gold) then Q2 (reach 1000 money, 500 gold). The
        /// market scene does not join the start yet, so the MarketSystem holds only its model.
        /// </summary>
        private static QuestController BootMarketQuests(GameHost host, MarketModel market, out MarketSystem marketSystem)
        {
            Assert.True(host.WaitUntil(() => host.MarketEntered, 30f), "the boot never reached the market");
            dynamic statics = host.Container.Resolve<IGameStaticModel>();
            statics.SetQuest("Q_BUILD", new QuestStaticModel { id = "Q_BUILD", reward_resource = new[] { "gold" }, reward_amount = new[] { 100 },
                goal_check = new[] { "CHECK_STATISTIC" }, goal_context = new[] { "DISPOSABLE" }, goal_parameter = new[] { "BUILD_BAKERY" }, goal_value_float = new[] { 1.0 } });
            statics.SetQuest("Q_MONEY", new QuestStaticModel { id = "Q_MONEY", reward_resource = new[] { "gold" }, reward_amount = new[] { 500 },
                goal_check = new[] { "CHECK_STATISTIC" }, goal_context = new[] { "ONGOING" }, goal_parameter = new[] { "REACH_MONEY" }, goal_value_float = new[] { 1000.0 } });
            var model = host.Container.ResolveId<MarketGameDynamicModel>("localplayer");
            model.SetQuest("Q1", new QuestDynamicModel { id = "Q1", template_id = "Q_BUILD", progress = new float[1], visual_progress = new string[1] });
            model.SetQuest("Q2", new QuestDynamicModel { id = "Q2", template_id = "Q_MONEY", progress = new float[1], visual_progress = new string[1] });
            model.SetQuestsGroup(QuestConstants.GAME_QUEST_GROUP, new QuestGroupDynamicModel { id = QuestConstants.GAME_QUEST_GROUP, quests = new[] { "Q1", "Q2" } });

            var controller = host.Container.Instantiate<QuestController>();
            marketSystem = new UnityEngine.GameObject("MarketSystem").AddComponent<MarketSystem>();
            var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            typeof(MarketSystem).GetField("_model", flags).SetValue(marketSystem, market);
            typeof(MarketSystem).GetField("_questController", flags).SetValue(marketSystem, controller);
            typeof(MarketSystem).GetProperty("MessageBus", flags).SetValue(marketSystem, host.Container.Resolve<Zaltanix.Messaging.IMessageBus>());
            controller.Init(marketSystem, model);
            return controller;
        }

        [Fact]
        public void ASavedMarketQuestShowsItsProgressOnLoad()
        {
            using GameHost host = GameHost.Start();
            var market = new MarketModel();
            market.statistics["BUILD_BAKERY"] = 1;
            market.currentQuest = new CurrentQuestModel { currentQuestId = "Q1", context = Quest.EContext.DISPOSABLE, statistic = "BUILD_BAKERY", objective = 1 };

            BootMarketQuests(host, market, out _);

            Assert.Equal(1, market.currentQuest.progress);
        }

        [Fact]
        public void AMarketQuestClaimPaysItsOwnPrizeAndMovesToTheNextQuest()
        {
            using GameHost host = GameHost.Start();
            var market = new MarketModel();
            QuestController controller = BootMarketQuests(host, market, out MarketSystem marketSystem);
            marketSystem.AddToStatistic("BUILD_BAKERY", 1);
            Assert.True(controller.IsCurrentQuestCompleted());

            bool claimed = false;
            controller.Claim(call => claimed = true, null);

            Assert.True(host.WaitUntil(() => claimed, 10f));
            Assert.Equal(100, market.money);
            Assert.Equal("Q2", market.currentQuest.currentQuestId);
            Assert.Equal(500, market.currentQuest.moneyPrize);
        }
    }
}
