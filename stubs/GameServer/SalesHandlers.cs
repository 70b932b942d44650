// Stands in for the game server's Sales/Refresh and Sales/Purchase: the player's running sale and incremental sale, drawn from the data bundle's first sale info and in-app and kept per player (a new player is given it), and its purchase.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class GameServer
    {
        /// <summary>True: the server runs no sale and a refresh answers "no sales".</summary>
        public bool NoSales { get; set; }

        private void AddSalesHandlers()
        {
            _handlers["Sales/Refresh"] = r =>
            {
                var bundle = _bundles.TryGetValue(DataBundle, out string content) ? JObject.Parse(content) : new JObject();
                var info = (bundle["salesInfo"] as JObject)?.Properties().FirstOrDefault();
                var inApp = (bundle["inApps"] as JObject)?.Properties().FirstOrDefault();
                if (NoSales || info == null || inApp == null)
                {
                    r.User.Data.Remove("sales");
                    r.User.Data.Remove("incrementalSales");
                    return new JObject { ["noSales"] = true };
                }
                if (r.User.Data["sales"] == null)
                {
                    int end = Now + 24 * 3600;
                    r.User.Data["sales"] = new JObject
                    {
                        [info.Name] = new JObject { ["id"] = info.Name, ["in_app"] = inApp.Name, ["start_time"] = Now, ["end_time"] = end, ["sale_description"] = "" },
                    };
                    // The sale's first card, sold one by one for the gems its in-app grants, dearer by
                    // the sale's multiplier on each purchase.
                    string id = info.Name + "_" + info.Value["card_ids"]?[0];
                    r.User.Data["incrementalSales"] = new JObject
                    {
                        [id] = new JObject
                        {
                            ["id"] = id, ["prize"] = info.Value["card_ids"]?[0], ["type"] = "INCREMENTAL",
                            ["amount"] = info.Value["card_amounts"]?[0] ?? 1, ["limit"] = info.Value["x_value"] ?? 1,
                            ["resource"] = inApp.Value["resource1"], ["base_price"] = inApp.Value["amount1"],
                            ["by_purchase_multiplier"] = info.Value["x_value"] ?? 1, ["times_purchased"] = 0, ["end_time"] = end,
                        },
                    };
                }
                return new JObject
                {
                    ["noSales"] = false,
                    ["dynamicData"] = new JObject { ["sales"] = r.User.Data["sales"].DeepClone(), ["incrementalSales"] = r.User.Data["incrementalSales"].DeepClone() },
                };
            };
            _handlers["Sales/Purchase"] = PurchaseSale;
        }

        /// <summary>A new player is given the server's running sale (as a refresh draws it), which the register reply's data carries.</summary>
        private void DrawSale(User user) => _handlers["Sales/Refresh"](new Request { User = user, Data = new JObject() });

        /// <summary>
        /// A paid sale of the player: its in-app is bought as the store's (its resources, a tid), each
        /// of its cards raises its research by the card's amount, and the sale leaves the player.
        /// </summary>
        private JObject PurchaseSale(Request r)
        {
            string id = (string)r.Data["saleId"] ?? "";
            var sales = r.User.Data["sales"] as JObject;
            var info = BundleSection("salesInfo")?[id];
            if (sales?[id] == null || info == null || (string)sales[id]["in_app"] != (string)r.Data["inApp"])
                return Error(ResultCallError);
            JObject reply = BuyInApp(r);
            if (reply["result"] != null)
                return reply;
            var researches = (JObject)reply["data"]["premiumResearches"];
            var cards = info["card_ids"] as JArray ?? new JArray();
            for (int i = 0; i < cards.Count; i++)
                researches[(string)cards[i]] = LevelResearch(r.User, (string)cards[i], (int?)info["card_amounts"]?[i] ?? 1);
            sales.Remove(id);
            reply["noSales"] = !sales.HasValues;
            reply["prizes"] = new JArray();
            return reply;
        }
    }
}
