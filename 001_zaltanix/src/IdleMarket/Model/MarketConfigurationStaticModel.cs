using zaltanix.corebase;
using Newtonsoft.Json;

namespace Zaltanix.IdleMarket.Model
{
    /// <summary>
    /// The market's configuration from the data bundle's "config" entry, adding the market's
    /// limits and speeds to the base configuration.
    /// </summary>
    public class MarketConfigurationStaticModel : ConfigurationStaticModel
    {
        /// <summary>
        /// Shared by every market object through the type; the data bundle sets them.
        /// </summary>
        [JsonProperty]
        public static int maxCashiers;

        [JsonProperty]
        public static float maxTimeInWaitingZone;

        public float clientSpeed;

        public bool isZensaBexEnabled;
    }
}
