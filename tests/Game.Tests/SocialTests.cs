/*
 * Checks seasons, ranking expiry and inbox message types on a started host, without waiting for
 * the boot to complete. The helpers register a season and its rewards directly in the container's
 * warehouses, and they push a ranking through the JSON system in the same way a server reply fills
 * it. SeasonSystem then picks the current season, its duration and each player's reward from that
 * ranking.
 */
using System;
using System.Linq;
using Player;
using Xunit;
using zaltanix.json;
using zaltanix.ranking;
using Zaltanix.Core.Game.Base.Model.Inbox;
using Zaltanix.Core.Game.Base.Model.Seasons;
using Zaltanix.Core.Game.Base.System;
using Zaltanix.Core.Game.Base.Warehouses;

namespace Game.Tests
{
    public class SocialTests
    {
        /// <summary>
        /// Each reward template gets a reward built by the factory, associated with that template
        /// and registered under the template's id; the season S1 follows, using the "elo" ranking.
        /// </summary>
        private static void AddSeason(GameHost host, string period, params SeasonRewardStaticModel[] rewards)
        {
            var rewardFactory = host.Container.Resolve<SeasonRewardFactory>();
            var rewardsWarehouse = host.Container.Resolve<IWarehouse<ISeasonReward>>();
            foreach (var template in rewards)
            {
                var reward = rewardFactory.Create();
                reward.AssociateWith(template);
                rewardsWarehouse.Register(template.id, reward);
            }

            var season = host.Container.Resolve<SeasonFactory>().Create();
            // period becomes the season's start value, "weekly" or "monthly" in these tests; the
            // reward ids here all begin with the season's prize prefix "S1_".
            season.AssociateWith(new SeasonStaticModel { id = "S1", start = period, prizes_prefix = "S1_", ranking_names = new[] { "elo" }, ignore_week_days = new int[0] });
            var seasons = host.Container.Resolve<IWarehouse<ISeason>>();
            seasons.RegisterAndResolve("S1", season);
        }

        private static void ReceiveRanking(GameHost host, params string[] users)
        {
            // As the server's reply fills it: JSON populated into the ranking controller.
            var items = string.Join(",", users.Select((u, i) => $"{{\"id_user\":\"{u}\",\"ranking_score\":{100 - i}}}"));
            // Scores drop by one per position, so for "a","b" the items are a with 100 and b with
            // 99, and the ranking's order follows the users' order.
            host.Container.Resolve<IJsonSystem>().PopulateObject($"{{\"rankings\":{{\"elo\":{{\"ranking\":[{items}]}}}}}}", host.Container.Resolve<IRankingController>());
        }

        [Fact]
        public void SeasonPicksTheCurrentSeasonAndRewardsByPositionThenByPercent()
        {
            using GameHost host = GameHost.Start();
            AddSeason(host, "weekly",
                new SeasonRewardStaticModel { id = "S1_TOP2", position = 2 },
                new SeasonRewardStaticModel { id = "S1_HALF", percent = 50 });
            // Five ranked players, a to e, in that order.
            ReceiveRanking(host, "a", "b", "c", "d", "e");
            var seasons = host.Container.Resolve<SeasonSystem>();

            Assert.Equal("S1", seasons.GetFirstNotFinishedSeason().Id);
            Assert.Equal(7 * 86400, seasons.CalculateDuration("S1"));
            // b is second, so the position-2 reward is chosen for it.
            Assert.Equal("S1_TOP2", seasons.SelectRewards("b", "S1").Single().Id);
            // c, third of five, still gets the 50 percent reward while d, fourth, gets none, so
            // half of five covers the first three places.
            Assert.Equal("S1_HALF", seasons.SelectReward("c", "elo", "S1").Id);
            Assert.Null(seasons.SelectReward("d", "elo", "S1"));
        }

        [Fact]
        public void MonthlySeasonLastsTheWholeMonthAndALoneRankedPlayerGetsThePercentReward()
        {
            using GameHost host = GameHost.Start();
            AddSeason(host, "monthly", new SeasonRewardStaticModel { id = "S1_TOP10", percent = 10 });
            ReceiveRanking(host, "a");
            var seasons = host.Container.Resolve<SeasonSystem>();

            var now = DateTime.UtcNow;
            // With true as the second argument, the duration is the number of days in the current
            // UTC month times 86400.
            Assert.Equal(DateTime.DaysInMonth(now.Year, now.Month) * 86400, seasons.CalculateDuration("S1", true));
            // Ten percent of a single player is less than one place, yet that lone player still
            // gets the reward.
            Assert.Equal("S1_TOP10", seasons.SelectReward("a", "elo", "S1").Id);
        }

        [Fact]
        public void RankingIsExpiredUntilReceivedAndAgainPastItsExpiry()
        {
            using GameHost host = GameHost.Start();
            var rankings = host.Container.Resolve<IRankingController>();
            Assert.True(rankings.IsRankingExpired("elo"));

            ReceiveRanking(host, "a", "b");
            Assert.False(rankings.IsRankingExpired("elo"));
            // GetRankingItem(1) returns "b", so item indexes start at zero.
            Assert.Equal("b", rankings.GetRanking("elo").GetRankingItem(1).id_user);

            // Waiting for the configured expirationDuration makes the received ranking count as
            // expired again.
            host.Wait(host.Container.Resolve<RankingSettings>().expirationDuration);
            Assert.True(rankings.IsRankingExpired("elo"));
        }

        [Fact]
        public void InboxMessageOfAnUnknownTypeIsNone()
        {
            // The type string is matched to the enum; "gift_box" has no match and maps to NONE,
            // while "rewards" maps to REWARDS.
            var message = new Message { type = "gift_box" };
            Assert.Equal(Message.MessageType.NONE, message.GetType());
            message.type = "rewards";
            Assert.Equal(Message.MessageType.REWARDS, message.GetType());
        }
    }
}
