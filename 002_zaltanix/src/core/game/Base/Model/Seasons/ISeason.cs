/*
 * Describes a season's settings, bound to a SeasonStaticModel through AssociateWith, with its
 * rewards added through AddReward and checked through HasReward. Enumerating a season yields its
 * ISeasonReward items, and GetRankingName and IsWeekDayIgnored answer by ranking position and day
 * index.
 */
using System.Collections.Generic;
using Zaltanix.Frameworks.MVC;

namespace Zaltanix.Core.Game.Base.Model.Seasons
{
    /// <summary>
    /// A season: its timing rules, its rankings and, enumerated, its rewards.
    /// </summary>
    public interface ISeason : IModel, IEnumerable<ISeasonReward>
    {
        ESeasonMode Mode { get; }
        bool ReduceEloOnRestart { get; }
        string PrizesPrefix { get; }
        ESeasonPeriod Period { get; }
        string MessagesLanguageKey { get; }
        bool DeleteRankingOnRestart { get; }
        int RestartBaseElo { get; }
        float RestartEloFactor { get; }
        int RankingsCount { get; }
        int PreSeasonDuration { get; }
        int RewardCount { get; }

        string GetRankingName(int rankingPosition);
        bool IsWeekDayIgnored(int dayIndex);
        void AssociateWith(SeasonStaticModel template);
        void AddReward(ISeasonReward reward);
        bool HasReward(ISeasonReward reward);
    }
}
