// Stand-in for the game's server: the cross-promotion campaigns a new player is offered (with their videos, served over GET Media/NAME), and the impressions and clicks the widgets register.
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class GameServer
    {
        /// <summary>The promoted games' media files, by name.</summary>
        private readonly Dictionary<string, byte[]> _media = new Dictionary<string, byte[]>
        {
            { "supermarket2.mp4", Encoding.ASCII.GetBytes("\0\0\0\u0018ftypmp42") },
        };

        /// <summary>Impressions and clicks registered, per campaign.</summary>
        public Dictionary<string, int> Impressions { get; } = new Dictionary<string, int>();
        public Dictionary<string, int> Clicks { get; } = new Dictionary<string, int>();

        private void AddPromotionHandlers()
        {
            _handlers["Zensabex/RegisterImpression"] = r => Count(r, Impressions);
            _handlers["Zensabex/RegisterClick"] = r => Count(r, Clicks);
        }

        /// <summary>The campaigns a new player's data offers: one promoted game with its video.</summary>
        private JObject NewPlayerCampaigns()
        {
            return new JObject
            {
                ["SUPERMARKET_2"] = new JObject
                {
                    ["show"] = true, ["game_id"] = 2, ["reward"] = 10, ["image"] = "",
                    ["video"] = Url + "Media/supermarket2.mp4", ["game_name"] = "Supermarket 2",
                    ["store_android"] = "market://details?id=supermarket2", ["store_ios"] = "",
                },
            };
        }

        /// <summary>A campaign the player's data doesn't offer is refused.</summary>
        private JObject Count(Request r, Dictionary<string, int> counts)
        {
            string campaign = (string)r.Data["campaignId"] ?? "";
            if (r.User.Data["zensabex"]?[campaign] == null)
                return Error(ResultCallError);
            counts[campaign] = (counts.TryGetValue(campaign, out int n) ? n : 0) + 1;
            return Ok(r);
        }
    }
}
