/*
 * Holds the quest group name, the reward resource id that counts as money, and the statistic names
 * that quests track. Zone-based statistic names are built by joining a fixed prefix and the zone
 * string.
 */
namespace Zaltanix.IdleMarket.Quests
{
    public class QuestConstants
    {
        public const string GAME_QUEST_GROUP = "MARKET_QUESTS";
        public const string MONEY_RESOURCE = "gold";
        public const string BUILD_PREFIX = "BUILD_";
        public const string REACHLEVEL_PREFIX = "REACHLEVEL_";
        public const string REACHPARKING_LEVEL = "REACHPARKING_LEVEL";
        public const string ATTENDED_CUSTOMERS_PREFIX = "ATTENDEDCUSTOMERS_";
        public const string TRUCKS_COLLECTED = "TRUCKS_COLLECTED";
        public const string REACH_EVOLUTION = "REACH_EVOLUTION";
        public const string REACH_MONEY = "REACH_MONEY";

        /// <summary>
        /// Plain concatenation with no separator or validation, so a zone "A" gives "BUILD_A" and a
        /// null or empty zone gives the bare prefix.
        /// </summary>
        public static string GetBuildStatistic(string zone)
        {
            return BUILD_PREFIX + zone;
        }

        public static string GetReachLevelStatistic(string zone)
        {
            return REACHLEVEL_PREFIX + zone;
        }

        public static string GetAttendedCustomerStatistic(string zone)
        {
            return ATTENDED_CUSTOMERS_PREFIX + zone;
        }
    }
}
