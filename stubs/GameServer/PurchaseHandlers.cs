// Stand-in for the game's server: the store purchases, the premium research level-ups, the in-game offers and the premium conversions, computed from the request and the data bundle.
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
            _handlers["InApp/InGame"] = BuyInGame;
            _handlers["User/ConvertResource"] = ConvertResource;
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
        /// the bundle) are added to the player, each premium research sold by this in-app gains a
        /// level, and a transaction id is kept for TestTid.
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
            var researches = new JObject();
            foreach (var research in BundleSection("premiumResearches")?.Properties() ?? Enumerable.Empty<JProperty>())
                if ((bool?)research.Value["is_in_app"] == true && (string)research.Value["in_app"] == (string)r.Data["inApp"])
                    researches[research.Name] = LevelResearch(r.User, research.Name, 1);
            var tid = System.Guid.NewGuid().ToString("N");
            r.User.Tids.Add(tid);
            return new JObject { ["tid"] = tid, ["player"] = PlayerReply(r), ["data"] = new JObject { ["premiumResearches"] = researches } };
        }

        /// <summary>Raises a premium research the player owns (or not yet) by levels, up to its max level; returns its entry.</summary>
        private JToken LevelResearch(User user, string id, int levels)
        {
            if (!(user.Data["premiumResearches"] is JObject owned))
                user.Data["premiumResearches"] = owned = new JObject();
            int max = (int?)BundleSection("premiumResearches")?[id]?["max_level"] ?? 0;
            owned[id] = new JObject { ["templateId"] = id, ["level"] = System.Math.Min(max, ((int?)owned[id]?["level"] ?? 0) + levels) };
            return owned[id].DeepClone();
        }

        private int Held(Request r, string resource) => (int?)r.User.Resources[resource] ?? 0;

        /// <summary>The data's premium resource (null when it has none).</summary>
        private static string Premium(JObject resources) => resources?.Properties().FirstOrDefault(p => (bool?)p.Value["premium"] == true)?.Name;

        /// <summary>An amount of a resource in the premium resource: its conversion_to_premium, rounded up, as the client prices it.</summary>
        private static int PremiumPrice(JObject resources, string resource, int amount) => (int)System.Math.Ceiling(amount * ((double?)resources?[resource]?["conversion_to_premium"] ?? 0));

        /// <summary>An in-game offer of the bundle's inGames: its amount of resource is exchanged for its amount_result of result_resource; refused when the player holds too little.</summary>
        private JObject BuyInGame(Request r)
        {
            var offer = BundleSection("inGames")?[(string)r.Data["inGame"] ?? ""];
            string paid = (string)offer?["resource"], got = (string)offer?["result_resource"];
            int amount = (int?)offer?["amount"] ?? 0;
            if (offer == null || string.IsNullOrEmpty(paid) || string.IsNullOrEmpty(got) || Held(r, paid) < amount)
                return Error(ResultCallError);
            r.User.Resources[paid] = Held(r, paid) - amount;
            r.User.Resources[got] = Held(r, got) + ((int?)offer["amount_result"] ?? 0);
            return new JObject { ["player"] = PlayerReply(r) };
        }

        /// <summary>An amount of a resource bought with the premium resource, at the resource's conversion_to_premium (rounded up), as the client prices it.</summary>
        private JObject ConvertResource(Request r)
        {
            string resource = (string)r.Data["resource"] ?? "";
            int amount = (int?)r.Data["amount"] ?? 0;
            var resources = BundleSection("resources");
            string premium = Premium(resources);
            if (amount <= 0 || premium == null || resources[resource] == null)
                return Error(ResultCallError);
            int price = PremiumPrice(resources, resource, amount);
            if (Held(r, premium) < price)
                return Error(ResultCallError);
            r.User.Resources[premium] = Held(r, premium) - price;
            r.User.Resources[resource] = Held(r, resource) + amount;
            return new JObject { ["player"] = PlayerReply(r) };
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
