/*
 * Holds money van spawn and payout settings that Newtonsoft.Json fills from snake_case keys; the
 * min and max wait_time keys land in the spawn-delay arrays.
 */
using Newtonsoft.Json;
using Sirenix.OdinInspector;

namespace Zaltanix.IdleMarket.Parking.MoneyVans
{
    public class MoneyVanStaticModel
    {
        [JsonProperty("cash_probability")]
        public float cashProbability;
        
        /// <summary>
        /// Defines proability to spawn each van.
        /// </summary>
        [JsonProperty("probabilities")]
        public float[] probabilities;

        [JsonProperty("min_amount")]
        public float[] minAmount;

        [JsonProperty("max_amount")]
        public float[] maxAmount;

        [JsonProperty("min_wait_time")]
        public float[] minSpawnDelay;
        
        [JsonProperty("max_wait_time")]
        public float[] maxSpawnDelay;
        
        /// <summary>
        /// A single value read from start_time, unlike the delay arrays above.
        /// </summary>
        [JsonProperty("start_time")]
        public float initialSpawnDelay;
    }
}
