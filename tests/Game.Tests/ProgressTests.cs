/*
 * Covers the player's progress through three services resolved from a booted host. The statistics
 * provider reads and writes the local player's dynamic model. The achievement system reports to
 * Unity's Social platform, and the market system writes statistics on market events. Achievement
 * unlocks are recorded by subscribing to the message bus before acting. Two tests work right after
 * the boot; the other two wait for the market to be entered.
 */
using System;
using System.Collections.Generic;
using Player;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;
using zaltanix.corebase;
using Zaltanix.Core.Game.Base.Model.Statistics;
using Zaltanix.Frameworks.Achievements.Events;
using Zaltanix.Frameworks.Achievements.Systems;
using Zaltanix.Frameworks.Statistics;
using Zaltanix.IdleMarket;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Quests;
using Zaltanix.Messaging;

namespace Game.Tests
{
    public class ProgressTests
    {
        [Fact]
        public void ServerStatisticGrowsByAddedProgressAndNeverGoesDown()
        {
            using GameHost host = GameHost.Start();
            // The model is resolved by its "localplayer" id and cast to the concrete type to reach
            // its statistics dictionary.
            var model = (Zaltanix.Game.GameDynamicModel)host.Container.Resolve<IGameDynamicModel>("localplayer");
            // As the login's player data brings it.
            model.statistics["WINS"] = new StatisticsDynamicModel { id = "WINS", int_value = 2 };
            var statistics = host.Container.Resolve<IStatisticsProvider>();

            // From 2, adding 3 gives 5; the -4 must not lower it, so the value stays 5.
            statistics.AddProgress("WINS", 3);
            statistics.AddProgress("WINS", -4);

            Assert.Equal(5, statistics.GetProgressValue("WINS"));
            // A statistic the model does not hold returns the default passed in, here 7.
            Assert.Equal(7, statistics.GetProgressValue("LOSSES", 7));
            // Adding progress to that missing statistic throws instead of creating it.
            Assert.Throws<ArgumentException>(() => statistics.AddProgress("LOSSES", 1));
        }

        [Fact]
        public void AchievementUnlocksOnThePlatformOnlyForASignedInPlayer()
        {
            using GameHost host = GameHost.Start();
            // Unity's Local platform starts with no signed-in user, so the first unlock must be
            // refused.
            Social.Active = new Local();
            var achievements = host.Container.Resolve<IAchievementSystem>();
            var unlocked = new List<string>();
            host.Container.Resolve<IMessageBus>().Subscribe<AchievementUnlockedEvent>(e => unlocked.Add(((AchievementUnlockedEvent)e).Id));

            Assert.False(achievements.Unlock("EVOLUTION_1"));
            // The check right after relies on sign-in completing within this call.
            Social.Active.localUser.Authenticate((ok, error) => { });
            Assert.True(achievements.Unlock("EVOLUTION_1"));

            Assert.True(achievements.IsUnlocked("EVOLUTION_1"));
            // Exactly one event: the refused attempt raised none.
            Assert.Equal(new[] { "EVOLUTION_1" }, unlocked);
        }

        [Fact]
        public void MarketEventsMoveItsStatistics()
        {
            using GameHost host = GameHost.Start();
            Assert.True(host.WaitUntil(() => host.MarketEntered, 30f), "the boot never reached the market");
            MarketSystem market = host.Find<GameplaySystem>().MarketSystem;
            // The market's enter task wrote the evolution reached.
            Assert.Equal(market.GetModel().evolution, market.GetStatistic("REACH_EVOLUTION", -1));

            // A billion in money makes both level-ups affordable.
            market.GetModel().money = 1e9;
            market.LevelUpGenerator("FRUIT");
            market.LevelUpGenerator("FRUIT");
            // The first level-up builds the shop (build statistic 1); both count towards the
            // reached level of 2.
            Assert.Equal(1, market.GetStatistic(QuestConstants.GetBuildStatistic("FRUIT"), 0));
            Assert.Equal(2, market.GetStatistic(QuestConstants.GetReachLevelStatistic("FRUIT"), 0));
        }

        [Fact]
        public void AchievementUnlocksWhenTheMarketBuildsAShopForThePlayerSignedInAtBoot()
        {
            using GameHost host = GameHost.Start();   // the Player runs the Android build
            Assert.True(host.WaitUntil(() => host.MarketEntered, 30f), "the boot never reached the market");
            // Unlike the test that sets Social.Active itself, the player is already signed in by
            // the boot.
            Assert.True(Social.Active.localUser.authenticated);
            var unlocked = new List<string>();
            host.Container.Resolve<IMessageBus>().Subscribe<AchievementUnlockedEvent>(e => unlocked.Add(((AchievementUnlockedEvent)e).Id));
            MarketSystem market = host.Find<GameplaySystem>().MarketSystem;

            market.GetModel().money = 1e9;
            market.LevelUpGenerator("FRUIT");
            market.LevelUpGenerator("FRUIT");

            // Two level-ups unlock the FRUIT achievement once, and nothing else.
            Assert.Equal(new[] { "FRUIT" }, unlocked);
            Assert.True(host.Container.Resolve<IAchievementSystem>().IsUnlocked("FRUIT"));
        }
    }
}
