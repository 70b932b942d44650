/*
 * Static season template read by Season. Season parses the mode and start strings into enums,
 * indexes ranking_names and scans ignore_week_days.
 */
namespace Zaltanix.Core.Game.Base.Model.Seasons
{
    public class SeasonStaticModel
    {
        public string id;
        public string mode;// synchronous | period
        public bool elo_reduction;
        public string prizes_prefix;
        public string[] ranking_names;
        public string start;
        public int[] ignore_week_days;
        public string language_key;
        public bool delete_ranking;
        public int elo_base;
        public float elo_reduce;
        public int pre_season_duration; 
    }
}
