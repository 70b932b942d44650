using Newtonsoft.Json;

namespace Zaltanix.IdleMarket.Generators
{
    /// <summary>
    /// One zone of the market as the "generators" data describes it: a shop, a checkout desk or the
    /// parking. Prices and production grow by their factor for each level above 1.
    /// </summary>
    public class GeneratorStaticModel
    {
        public string id;
        /// <summary>Pool prefab name of the zone's controller.</summary>
        public string controller;
        /// <summary>"none", or the id of the zone that must be built first.</summary>
        public string requirement = "none";
        [JsonProperty("is_shop")] public bool isShop;
        [JsonProperty("is_checkout")] public bool isCheckout;
        /// <summary>The bit that marks a customer's visit of this shop.</summary>
        [JsonProperty("bit_id")] public int bitId;

        /// <summary>The level the zone has on a new game (the parking and the first desk start built).</summary>
        [JsonProperty("start_level")] public int startLevel;
        [JsonProperty("max_level")] public int maxLevel = 1;
        /// <summary>Price of level 1 (building the zone).</summary>
        [JsonProperty("build_cost")] public double buildCost;
        /// <summary>Price of level 2; each further level costs costGrowth times the one before.</summary>
        [JsonProperty("base_cost")] public double baseCost;
        [JsonProperty("cost_growth")] public double costGrowth = 1;

        /// <summary>At level 1: money per sale (shops), customers per minute (checkouts) or cars
        /// per minute (parking).</summary>
        [JsonProperty("base_production")] public double baseProduction;
        [JsonProperty("production_growth")] public double productionGrowth = 1;
        /// <summary>Seconds an employee takes to serve one customer.</summary>
        [JsonProperty("time_to_produce")] public double timeToProduce = 1;
        /// <summary>The first level of each product, ascending (entry 0 is level 0 or 1).</summary>
        [JsonProperty("product_levels")] public int[] productLevels = new int[0];

        /// <summary>Price of each employee bought, in order.</summary>
        [JsonProperty("employee_costs")] public double[] employeeCosts = new double[0];
        [JsonProperty("max_queue")] public int maxQueue = 4;

        /// <summary>Price of each research level, in order; its length is the max research level.</summary>
        [JsonProperty("research_costs")] public double[] researchCosts = new double[0];
        /// <summary>Production bonus per research level (0.1 = +10%).</summary>
        [JsonProperty("research_bonus")] public double researchBonus;
        [JsonProperty("research_name")] public string researchNameKey;
        [JsonProperty("research_description")] public string researchDescriptionKey;
        [JsonProperty("research_missing")] public string researchMissingBuildingKey;
        [JsonProperty("research_icon")] public string researchIconName;
        [JsonProperty("research_bonus_icon")] public string researchBonusIconName;
    }
}
