namespace Zaltanix.IdleMarket.PremiumResearch
{
    /// <summary>
    /// Template of a premium research, read from the "premiumResearches" section: what it changes
    /// (type, and the shop for the per-shop ones), how much each level adds, its levels and prices,
    /// and whether it is bought in the store (in_app) or with resources.
    /// </summary>
    public class PremiumResearchStaticModel
    {
        public enum eResearchType
        {
            FAMILY_MULT,
            CLIENTS_SPEED,
            SHOP_SPEED_MULT,
            CASHIER_SPEED_MULT,
            SALARY_COST_MULT,
            CASHIER_COST_MULT,
            EVOLUTION_MULT,
            MAX_VIDEO_POWER_UP,
            SHOP_COST_MULT,
            VIP_REWARD_BONUS_MULT,
            GENERAL_MANAGER,
            QUALITY_SEAL,
            MONEY_VAN_MULT,
        }

        public string id;
        public eResearchType type;
        public string shop;
        public float bonus_per_level;
        public int max_level;

        /// <summary>
        /// Prices per resource, then per level: prices[0][level] is the price of the next level.
        /// </summary>
        public float[][] prices;

        public bool is_in_app;
        public string in_app;
        public string icon;
    }
}
