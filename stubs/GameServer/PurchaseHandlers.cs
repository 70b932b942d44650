// Stand-in for the game's server: the store purchases and the premium research level-ups, computed from the request and the data bundle.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class GameServer
    {
        private void AddPurchaseHandlers()
        {
            _handlers["InApp/Buy"] = BuyInApp;
            _handlers["InApp/LevelUpPremium"] = LevelUpPremium;
        }

        private JObject BundleSection(string section)
        {
            return _bundles.TryGetValue(DataBundle, out string data) ? JObject.Parse(data)[section] as JObject : null;
        }

        private static JObject PlayerReply(Request r)
        {
            return new JObject { ["id_user"] = r.User.Id, ["resources"] = r.User.Resources };
        }

        /// <summary>
        /// A store purchase with its receipt: the in-app's resources (resource1..3, amount1..3 of
        /// the bundle) are added to the player, and a transaction id is kept for TestTid.
        /// </summary>
        private JObject BuyInApp(Request r)
        {
            var inApp = BundleSection("inApps")?[(string)r.Data["inApp"] ?? ""] as JObject;
            if (inApp == null || string.IsNullOrEmpty((string)r.Data["receipt"]))
                return Error(ResultCallError);
            for (int i = 1; i <= 3; i++)
            {
                string resource = (string)inApp["resource" + i];
                if (string.IsNullOrEmpty(resource) || resource == "-")
                    continue;
                r.User.Resources[resource] = ((int?)r.User.Resources[resource] ?? 0) + ((int?)inApp["amount" + i] ?? 0);
            }
            var tid = System.Guid.NewGuid().ToString("N");
            r.User.Tids.Add(tid);
            return new JObject { ["tid"] = tid, ["player"] = PlayerReply(r) };
        }

        /// <summary>
        /// A premium research's next level bought with the premium resource: refused at its max
        /// level or when the player holds less than prices[0][level].
        /// </summary>
        private JObject LevelUpPremium(Request r)
        {
            string id = (string)r.Data["templateId"] ?? "";
            var research = BundleSection("premiumResearches")?[id] as JObject;
            if (research == null || (bool?)research["is_in_app"] == true)
                return Error(ResultCallError);
            string premium = BundleSection("resources")?.Properties().FirstOrDefault(p => (bool?)p.Value["premium"] == true)?.Name ?? "gems";
            if (!(r.User.Data["premiumResearches"] is JObject owned))
                r.User.Data["premiumResearches"] = owned = new JObject();
            int level = (int?)owned[id]?["level"] ?? 0;
            var prices = research["prices"]?[0] as JArray;
            if (prices == null || level >= ((int?)research["max_level"] ?? 0) || level >= prices.Count)
                return Error(ResultCallError);
            int price = (int)(float)prices[level];
            int held = (int?)r.User.Resources[premium] ?? 0;
            if (held < price)
                return Error(ResultCallError);
            r.User.Resources[premium] = held - price;
            owned[id] = new JObject { ["templateId"] = id, ["level"] = level + 1 };
            return new JObject
            {
                ["data"] = new JObject { ["premiumResearches"] = new JObject { [id] = owned[id].DeepClone() } },
                ["player"] = PlayerReply(r),
            };
        }
    }
}
