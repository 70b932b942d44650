/*
 * Answers timing and reward questions about the seasons in the injected season warehouse. Each
 * season's window is rebuilt on every call from its period: the current UTC day, the week from its
 * Monday start, or the calendar month. The start can be pushed forward by the season's
 * PreSeasonDuration to separate the pre-season from the main season. Durations, elapsed and
 * remaining times, and the started, pre-season and finished checks all combine these boundaries
 * with the server timestamp, so no season state is stored here. Rewards come from looking the user
 * up in the season's rankings and taking the first reward whose Elo band, position or percentage
 * the user meets.
 */
using System;
using System.Collections.Generic;
using zaltanix.coreserver.controllers;
using zaltanix.ranking;
using Zaltanix.Core.Game.Base.Model.Seasons;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zenject;

namespace Zaltanix.Core.Game.Base.System
{
    public class SeasonSystem : IInitializable
    {
        /// <summary>
        /// Seasons are looked up by id with Find and enumerated in order by
        /// GetFirstNotFinishedSeason; each season in turn enumerates its own rewards for
        /// SelectReward.
        /// </summary>
        [Inject] private IWarehouse<ISeason> _seasonsWarehouse;
        [Inject] private IRankingController _rankingController;
        /// <summary>
        /// Supplies the current moment for every elapsed and finished check, while the season
        /// boundaries themselves are built from DateTime.UtcNow.
        /// </summary>
        [Inject] private ServerTimeController _serverTimeController;

        public void Initialize()
        {
        }

        /// <summary>
        /// Returns the first season, in the warehouse's enumeration order, for which HasFinished is
        /// false, skipping null entries; null when every season has finished or the warehouse is
        /// empty. A season whose period the switch in HasFinished does not handle counts as not
        /// finished.
        /// </summary>
        public ISeason GetFirstNotFinishedSeason()
        {
            ISeason season = null;
            
            // Get the first season which hasn't finished
            foreach (var seasonWarehouse in _seasonsWarehouse)
            {
                if (seasonWarehouse != null) 
                {
                    if (!HasFinished(seasonWarehouse.Id))
                    {
                        return seasonWarehouse;
                    }
                }
            }

            return season; 
        }

        /// <summary>
        /// Measures the window as end minus start for the current day, week or month. Without
        /// includePreSeason the start is pushed forward by PreSeasonDuration, cutting the
        /// pre-season off the front; with it the window begins at the period start. For example,
        /// with PreSeasonDuration 3600 the result without the flag is 3600 less than with it. An
        /// unknown season returns 0, as does an unhandled period, since both times stay 0.
        /// </summary>
        public int CalculateDuration(string seasonId, bool includePreSeason = false)
        {
            ISeason season = _seasonsWarehouse.Find(seasonId);
            
            if (season == null)
            {
                return 0;
            }
            
            var startTime = 0;
            var endTime = 0;
            // Zero keeps the pre-season inside the measured window; the season's PreSeasonDuration
            // moves the start past it.
            var preSeasonDuration = includePreSeason ? 0 : season.PreSeasonDuration;
            
            switch (season.Period)
            {
                // Season is finished after 24 hours
                case ESeasonPeriod.DAILY:
                    startTime = CalculateStartTimeForDailySeason(preSeasonDuration);
                    endTime = CalculateEndTimeForDailySeason();
                    break;
                
                // Season lasts 7 days, starting on Monday
                case ESeasonPeriod.WEEKLY:
                    startTime = CalculateStartTimeForWeeklySeason(preSeasonDuration);
                    endTime = CalculateEndTimeForWeeklySeason();
                    break;
                
                // Season duration depends on the month of the current date, which could have 28, 29, 30 or 31 days
                case ESeasonPeriod.MONTHLY:
                    startTime = CalculateStartTimeForMonthlySeason(preSeasonDuration);
                    endTime = CalculateEndTimeForMonthlySeason();
                    break;
            }
            
            return endTime - startTime;
        }

        /// <summary>
        /// Both windows share the same end and differ only in their start offset, so the difference
        /// equals the season's PreSeasonDuration for handled periods, and 0 minus 0 for an unknown
        /// season.
        /// </summary>
        public int CalculatePreSeasonDuration(string seasonId)
        {
            var totalDuration = CalculateDuration(seasonId, true);
            var seasonDuration = CalculateDuration(seasonId);
            
            return totalDuration - seasonDuration;
        }

        /// <summary>
        /// Server timestamp minus the window start, built the same way as in CalculateDuration.
        /// Without includePreSeason the result is negative while the pre-season is still running,
        /// which HasStarted relies on; an unknown season gives 0.
        /// </summary>
        public int CalculateSecondsElapsed(string seasonId, bool includePreSeason = false)
        {
            ISeason season = _seasonsWarehouse.Find(seasonId);
            
            if (season == null) 
            { 
                return 0;
            }

            var startTime = 0;
            var preSeasonDuration = includePreSeason ? 0 : season.PreSeasonDuration;
            
            switch (season.Period)
            {
                // Season is finished after 24 hours
                case ESeasonPeriod.DAILY:
                    startTime = CalculateStartTimeForDailySeason(preSeasonDuration);
                    break;

                // Season lasts 7 days, starting on Monday
                case ESeasonPeriod.WEEKLY:
                    startTime = CalculateStartTimeForWeeklySeason(preSeasonDuration);
                    break;

                // Season duration depends on the month of the current date, which could have 28, 29, 30 or 31 days
                case ESeasonPeriod.MONTHLY:
                    startTime = CalculateStartTimeForMonthlySeason(preSeasonDuration);
                    break;
            }

            return _serverTimeController.GetServerTimestamp() - startTime;
        }

        /// <summary>
        /// Both terms measure from the same pushed-forward start, which cancels out and leaves the
        /// period end minus the server timestamp; it turns negative after the end, and an unknown
        /// season gives 0.
        /// </summary>
        public int CalculateSecondsRemaining(string seasonId)
        {
            var seasonDuration = CalculateDuration(seasonId);
            var timeElapsed = CalculateSecondsElapsed(seasonId);

            return seasonDuration - timeElapsed;
        }

        /// <summary>
        /// Time left in the pre-season, measured from the period start and clamped at 0 once it is
        /// over. For example, with a pre-season of 3600 and 1000 elapsed it returns 2600, and with
        /// 4000 elapsed it returns 0.
        /// </summary>
        public int CalculatePreSeasonSecondsRemaining(string seasonId)
        {
            var preSeasonDuration = CalculatePreSeasonDuration(seasonId);
            var timeElapsed = CalculateSecondsElapsed(seasonId, true);

            if (timeElapsed > preSeasonDuration)
            {
                return 0;
            }
            
            return preSeasonDuration - timeElapsed;
        }

        /// <summary>
        /// True once the server time reaches the period start plus PreSeasonDuration, that is, when
        /// the main season is running or past; false for an unknown season.
        /// </summary>
        public bool HasStarted(string seasonId)
        {
            ISeason season = _seasonsWarehouse.Find(seasonId);

            if (season == null)
            {
                return false;
            }

            // It's necessary to use the duration without pre-season values
            var timeElapsed = CalculateSecondsElapsed(seasonId);

            return timeElapsed >= 0;
        }

        /// <summary>
        /// True while the time since the period start is under the pre-season length. With
        /// PreSeasonDuration 0 this needs a negative elapsed time, so it is false unless the server
        /// time lies before the period start.
        /// </summary>
        public bool IsPreSeason(string seasonId)
        {
            ISeason season = _seasonsWarehouse.Find(seasonId);
            
            if (season == null)
            {
                return false;
            }
            
            var preSeasonDuration = CalculatePreSeasonDuration(seasonId);
            var timeElapsed = CalculateSecondsElapsed(seasonId, true);

            return timeElapsed < preSeasonDuration;
        }

        /// <summary>
        /// Compares the server timestamp with the end of the current day, week or month; the
        /// pre-season offset plays no part because it only moves the start. Unknown seasons and
        /// unhandled periods report false.
        /// </summary>
        public bool HasFinished(string seasonId)
        {
            ISeason season = _seasonsWarehouse.Find(seasonId);
            
            if (season == null) 
            { 
                return false; 
            }
            
            switch (season.Period)
            {
                // Season is finished after 24 hours
                case ESeasonPeriod.DAILY:
                    return HasFinishedDailySeason();
		            
                // Season lasts 7 days, starting on Monday
                case ESeasonPeriod.WEEKLY:
                    return HasFinishedWeeklySeason();

                // Season duration depends on the month of the current date, which could have 28, 29, 30 or 31 days
                case ESeasonPeriod.MONTHLY:
                    return HasFinishedMonthlySeason();
            }

            return false;
        }

        /// <summary>
        /// Lazily yields one entry per ranking index whose name is not null or empty, in index
        /// order; each entry is SelectReward's result and may be null when no reward matches. Being
        /// an iterator, the season lookup happens when enumeration starts, and a missing season
        /// yields nothing.
        /// </summary>
        public IEnumerable<ISeasonReward> SelectRewards(string userId, string seasonId)
        {
            ISeason season = _seasonsWarehouse.Find(seasonId);
            
            if (season == null)
            {
                yield break;
            }
            
            for (int i = 0; i < season.RankingsCount; i++)
            {
                string rankingName = season.GetRankingName(i);

                if (!String.IsNullOrEmpty(rankingName))
                {
                    yield return SelectReward(userId, rankingName, seasonId);
                }
            }
        }

        /// <summary>
        /// Returns the first reward, in the season's own enumeration order, that the user qualifies
        /// for in the named ranking; null when the season or ranking is missing or nothing matches.
        /// </summary>
        public ISeasonReward SelectReward(string userId, string rankingId, string seasonId)
        {
            ISeason season = _seasonsWarehouse.Find(seasonId);
            
            if (season == null)
            {
                return null;
            }
            
            IRankingModel ranking = _rankingController.GetRanking(rankingId);
            
            if (ranking == null)
            {
                return null;
            }

            foreach (var reward in season)
            {
                // The kind of reward is inferred from the values which have been set, which must be mutually exclusive.
                // For example:
                // - When position is set, then percentage will be zero
                // - When percentage is set, then position will be zero
                var isEloReward = reward.MinElo > 0 || reward.MaxElo > 0;
                var isGlobalReward = reward.Position > 0;
                var isLocalReward = reward.Percentage > 0;
                
                // Kinds are tried in the order Elo, position, percentage, so if more than one is
                // set only the first applies; a reward with none of them set is skipped.
                if (isEloReward)
                {
                    if (IsValidRewardByElo(userId, ranking, reward))
                    {
                        return reward;
                    }
                }
                else if (isGlobalReward)
                {
                    if (IsValidRewardByPosition(userId, ranking, reward))
                    {
                        return reward;
                    }
                }
                else if (isLocalReward)
                {
                    if (IsValidRewardByPercentage(userId, ranking, reward))
                    {
                        return reward;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Finds the user's zero-based index and accepts when the one-based rank is within
        /// Position. For example, with Position 3 the indexes 0, 1 and 2 qualify and index 3 does
        /// not; a user absent from the ranking gets false.
        /// </summary>
        private static bool IsValidRewardByPosition(string userId, IRankingModel ranking, ISeasonReward reward)
        {
            for (var i = 0; i < ranking.GetRankingCount(); i++)
            {
                var user = ranking.GetRankingItem(i);

                if (user.id_user != userId)
                {
                    continue;
                }

                var isReachedPosition = i <= reward.Position - 1;
                
                if (isReachedPosition)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Accepts when the user's percentile is at most Percentage; a user absent from the ranking
        /// gets false.
        /// </summary>
        private static bool IsValidRewardByPercentage(string userId, IRankingModel ranking, ISeasonReward reward)
        {
            for (var i = 0; i < ranking.GetRankingCount(); i++)
            {
                var user = ranking.GetRankingItem(i);
                if (user.id_user != userId)
                {
                    continue;
                }

                // Index as a percentile from 0 (top) to 100 (last). For example, index 5 of 11
                // entries gives 50. A single-entry ranking's only player is at 0.
                var p = ranking.GetRankingCount() > 1 ? (float) i / (ranking.GetRankingCount() - 1) * 100f : 0f;
                // For example, with Percentage 10 in an 11-entry ranking, index 1 gives 10 and
                // qualifies, while index 2 gives 20 and does not.
                if (p <= reward.Percentage)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Accepts when the user's ranking_score lies in the half-open band from MinElo up to but
        /// not including MaxElo. For example, with 1000 and 1500 a score of 1499 qualifies and 1500
        /// does not.
        /// </summary>
        private static bool IsValidRewardByElo(string userId, IRankingModel ranking, ISeasonReward reward)
        {
            for (var i = 0; i < ranking.GetRankingCount(); i++)
            {
                var user = ranking.GetRankingItem(i);

                if (user.id_user != userId)
                {
                    continue;
                }

                var isReachedElo = user.ranking_score >= reward.MinElo && user.ranking_score < reward.MaxElo;
                
                if (isReachedElo)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Each finished check compares the server timestamp with the period end, and reaching the
        /// end exactly counts as finished.
        /// </summary>
        private bool HasFinishedDailySeason()
        {
            var timestamp = _serverTimeController.GetServerTimestamp();
            var endTime = CalculateEndTimeForDailySeason();

            return timestamp >= endTime;
        }
        
        private bool HasFinishedWeeklySeason()
        {
            var timestamp = _serverTimeController.GetServerTimestamp();
            var endTime = CalculateEndTimeForWeeklySeason();

            return timestamp >= endTime;
        }

        private bool HasFinishedMonthlySeason()
        {
            var timestamp = _serverTimeController.GetServerTimestamp();
            var endTime = CalculateEndTimeForMonthlySeason();

            return timestamp >= endTime;
        }

        /// <summary>
        /// Midnight of the current UTC date, plus the optional offset that CalculateDuration and
        /// CalculateSecondsElapsed use to skip the pre-season.
        /// </summary>
        private static int CalculateStartTimeForDailySeason(int preSeasonDuration = 0)
        {
            return new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, DateTime.UtcNow.Day, 0, 0, 0).ToTimestamp() + preSeasonDuration;
        }

        /// <summary>
        /// Starts from midnight of the current UTC date and moves to the week start that
        /// StartOfWeek gives for Monday, plus the same optional offset.
        /// </summary>
        private static int CalculateStartTimeForWeeklySeason(int preSeasonDuration = 0)
        {
            return new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, DateTime.UtcNow.Day, 0, 0, 0).StartOfWeek(DayOfWeek.Monday).ToTimestamp() + preSeasonDuration;
        }
        
        /// <summary>
        /// The three-argument DateTime constructor puts the start at 00:00 on the first day of the
        /// current UTC month.
        /// </summary>
        private static int CalculateStartTimeForMonthlySeason(int preSeasonDuration = 0)
        {
            return new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, 1).ToTimestamp() + preSeasonDuration;
        }
        
        /// <summary>
        /// The day ends at the next midnight, one day after its start; no pre-season offset ever
        /// applies to an end.
        /// </summary>
        private static int CalculateEndTimeForDailySeason()
        {
            var startTime = new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, DateTime.UtcNow.Day, 0, 0, 0);
            return startTime.AddDays(1).ToTimestamp();
        }
        
        /// <summary>
        /// Uses the same Monday week start as CalculateStartTimeForWeeklySeason, so a weekly window
        /// spans exactly seven days.
        /// </summary>
        private static int CalculateEndTimeForWeeklySeason()
        {
            var startTime = new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, DateTime.UtcNow.Day, 0, 0, 0).StartOfWeek(DayOfWeek.Monday);
            return startTime.AddDays(7.0f).ToTimestamp();
        }
        
        private static int CalculateEndTimeForMonthlySeason()
        {
            var startTime = new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, 1);
            // Ends at 00:00 on the first day of the next month. For example, a March season ends
            // on 1 April at 00:00.
            return startTime.AddMonths(1).ToTimestamp();
        }
    }
}
