/*
 * Season model built in two steps: the constructor creates an empty reward list, and AssociateWith
 * attaches the static template that most properties read through. Mode and Period are parsed once
 * in AssociateWith, so they stay fixed if the template's strings change later. Rewards are added
 * one at a time and enumerated in insertion order.
 */
using System.Collections;
using System.Collections.Generic;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Frameworks.MVC;

namespace Zaltanix.Core.Game.Base.Model.Seasons
{
    public class Season : ISeason
    {
        private readonly List<ISeasonReward> _rewards;
        public SeasonStaticModel Template { get; private set; }

        //Implementations
        public string              Id                 { get { return Template.id; } set { Template.id = value; } }
        public ESeasonMode         Mode               { get; private set; }
        public bool                ReduceEloOnRestart => Template.elo_reduction;
        public string              PrizesPrefix       => Template.prizes_prefix;
        public ESeasonPeriod       Period             { get; private set; }
        public string              MessagesLanguageKey=> Template.language_key;
        public bool                DeleteRankingOnRestart => Template.delete_ranking;
        public int                 RestartBaseElo     => Template.elo_base;
        public float               RestartEloFactor   => Template.elo_reduce;
        public int                 RankingsCount      => Template.ranking_names.Length;
        public int                 PreSeasonDuration  => Template.pre_season_duration;
        public int                 RewardCount        => _rewards.Count;

        public string GetRankingName(int rankingPosition)
        {
            if (rankingPosition < 0)
                return string.Empty;
            if (rankingPosition >= Template.ranking_names.Length)
                return string.Empty;
            return Template.ranking_names[rankingPosition];
        }

        /// <summary>
        /// Linear scan of ignore_week_days: for a list of 0 and 6, day 6 is ignored and day 3 is
        /// not.
        /// </summary>
        public bool IsWeekDayIgnored(int dayIndex)
        {
            foreach (int day in Template.ignore_week_days)
            {
                if (day == dayIndex)
                    return true;
            }

            return false;
        }

        public IEnumerator<ISeasonReward>                GetEnumerator() => _rewards.GetEnumerator();
        IEnumerator     IEnumerable.GetEnumerator() => GetEnumerator();


        public Season()
        {
            _rewards = new List<ISeasonReward>();
        }

        public void AssociateWith(SeasonStaticModel template)
        {
            Template = template;
            // Both strings go through ToEnum, with Synchronous and DAILY as the default arguments.
            Mode = template.mode.ToEnum(ESeasonMode.Synchronous);
            Period = template.start.ToEnum(ESeasonPeriod.DAILY);
        }

        /// <summary>
        /// A null reward is skipped, and the same reward can be added more than once.
        /// </summary>
        public void AddReward(ISeasonReward reward)
        {
            if(reward!=null)
                _rewards.Add(reward);
        }

        /// <summary>
        /// Uses List.Contains, so the match follows the reward's Equals.
        /// </summary>
        public bool HasReward(ISeasonReward reward)
        {
            if (reward == null)
                return false;
            return _rewards.Contains(reward);
        }
    }
}
