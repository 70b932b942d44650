/*
 * Static season reward data: position, percentage, elo range, rank, gacha id, and resource and
 * item arrays, each paired with an amounts array by index.
 */
namespace Zaltanix.Core.Game.Base.Model.Seasons
{
    public class SeasonRewardStaticModel
    {
        public string id;
        public int percent;
        public int position;
        public int min_elo;
        public int max_elo;
        public string[] resources;
        public int[] amounts;
        public string[] items;
        public int[] item_amounts;
        public string gacha;
        public string rank;
    }
}
