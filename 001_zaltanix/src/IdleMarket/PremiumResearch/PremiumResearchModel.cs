/*
 * Holds research data at two levels: PremiumResearchDynamicModel stores a player's template id and
 * level, and PremiumResearchRuntimeModel holds the effects that applicators write. Runtime fields
 * start neutral, with multipliers at 1 and unlocks at 0 or false. The per-shop getters return 1
 * for any shop that has no entry yet.
 */
using System.Collections.Generic;

namespace Zaltanix.IdleMarket.PremiumResearch
{
    public class PremiumResearchDynamicModel
    {
        public string templateId;
        public int level;
    }

    public class PremiumResearchRuntimeModel
    {
        /// <summary>
        /// Keyed by shop id, filled only by applicators, and read through GetCostMultiplier and
        /// GetSpeedMultiplier.
        /// </summary>
        internal Dictionary<string, double> shopCostMultiplier = new Dictionary<string, double>();
        internal Dictionary<string, double> shopSpeedMultiplier = new Dictionary<string, double>();
        public float rewardVipMultiplier = 1;
        public float moneyVanMultiplier = 1;

        public double GetCostMultiplier(string shop)
        {
            if (shopCostMultiplier.TryGetValue(shop, out var multiplier))
            {
                return multiplier;
            }

            return 1;
        }

        public double GetSpeedMultiplier(string shop)
        {
            if (shopSpeedMultiplier.TryGetValue(shop, out var multiplier))
            {
                return multiplier;
            }

            return 1;
        }

        public float peopleSpeedMultiplier = 1;

        public float probailityTwoPeopleInside = 0;
        public double cashierSpeedMutliplier = 1;
        public float cashierCostMultiplier = 1;
        public float salaryReduction = 1;
        public float evolutionMultiplier = 1;
        public int maxVideoPowerUp = 0;
        public bool generalManagerAvaiable = false;
        public bool qualitySeal = false;
    }
}
