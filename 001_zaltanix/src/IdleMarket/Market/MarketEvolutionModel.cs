/*
 * Data record for one market evolution, whose prefab prefix maps from the JSON name prefab_prefix.
 */
using Newtonsoft.Json;

namespace Zaltanix.IdleMarket.Market
{
    public class MarketEvolutionModel
    {
        public int id;
        public double price;
        public double multiplier;
        public string scene;
        [JsonProperty("prefab_prefix")]
        public string prefabPrefix;
    }
}
