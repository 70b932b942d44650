/*
 * Season reward that reads every value from a static template attached with AssociateWith, which
 * must happen before any member is read. Resources pair with amounts, and items with item amounts,
 * by index, but each array is bounded separately.
 */
using Zaltanix.Frameworks.MVC;


namespace Zaltanix.Core.Game.Base.Model.Seasons
{
    public class SeasonReward : ISeasonReward
    {
        public SeasonRewardStaticModel Template { get; private set; }

        /// <summary>
        /// Setting Id writes into the template object itself.
        /// </summary>
        public string   Id             { get { return Template.id; } set { Template.id = value; } }
        public int      Percentage     => Template.percent;
        public int      Position       => Template.position;
        public int      MinElo         => Template.min_elo;
        public int      MaxElo         => Template.max_elo;
        public string   Rank           => Template.rank;
        public string   GachaId        => Template.gacha;

        public void AssociateWith(SeasonRewardStaticModel template)
        {
            Template = template;
        }

        /// <summary>
        /// An out-of-range index gives none: with resources of length 3, index 3 returns none.
        /// </summary>
        public string GetResourceName(int index)
        {
            if (index < 0)
                return "none";
            if (index >= Template.resources.Length)
                return "none";
            return Template.resources[index];
        }

        public int GetResourceAmount(int index)
        {
            if (index < 0)
                return 0;
            if (index >= Template.amounts.Length)
                return 0;
            return Template.amounts[index];
        }

        /// <summary>
        /// Item lookups return string.Empty rather than none for a missing index, and the amount
        /// lookups return 0.
        /// </summary>
        public string GetItemName(int index)
        {
            if (index < 0)
                return string.Empty;
            if (index >= Template.items.Length)
                return string.Empty;
            return Template.items[index];
        }

        public int GetItemAmount(int index)
        {
            if (index < 0)
                return 0;
            if (index >= Template.item_amounts.Length)
                return 0;
            return Template.item_amounts[index];
        }
    }

}
