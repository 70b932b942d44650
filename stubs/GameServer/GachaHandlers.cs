// Stands in for the game server's gacha spin: the spin (from the data bundle's "spins") names a
// gacha of the definition the server holds (Gachas/gachas.json, in the format the client's
// GachaController.SetDefinition reads), and the prizes are rolled from it as GachaController.Launch
// rolls them: a chest by weight, each of its slots drawn while its qty lasts and its probability
// holds, a prize of the slot's category (one not already won, within 15 tries), a value within
// force_qty, and the force_total spread over the force_total_columns slots. The spin's cost is taken
// and its resource prizes added to the player; a chest opens over its template's time and its
// prizes are rolled from its template's gacha; opened at once, it costs the premium its time left is worth.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class GameServer
    {
        private const int SpinNotFound = 4400;

        private readonly Random _gachaRandom = new Random();

        /// <summary>The gacha definition the server holds.</summary>
        private JObject _gachas;

        private void AddGachaHandlers()
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Gachas", "gachas.json");
            _gachas = File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject();
            _handlers["Gacha/Spin"] = Spin;
            _handlers["Chests/StartOpen"] = StartOpenChest;
            _handlers["Chests/FinishOpen"] = FinishOpenChest;
            _handlers["Chests/OpenInstantly"] = r => OpenChestInstantly(r, false);
            _handlers["Chests/FinishOpenInstantly"] = r => OpenChestInstantly(r, true);
        }

        private JObject Spin(Request r)
        {
            JToken spin;
            lock (_lock)
            {
                _bundles.TryGetValue("gamedata", out string bundle);
                spin = bundle == null ? null : JObject.Parse(bundle)["spins"]?[(string)r.Data["spin"] ?? ""];
            }
            string gacha = (string)spin?["gacha"], resource = (string)spin?["resource"] ?? "";
            int cost = (int?)spin?["amount"] ?? 0;
            if (gacha == null || !(_gachas["gachas"]?[gacha] is JArray)) return Error(SpinNotFound);
            // The spin costs its amount of its resource (refused when the player holds less); its
            // resource prizes are added to the player.
            if (Held(r, resource) < cost) return Error(ResultCallError);
            string prizes = Launch(gacha);
            r.User.Resources[resource] = Held(r, resource) - cost;
            return GivePrizes(r, JArray.Parse(prizes));
        }

        private JObject GivePrizes(Request r, JArray prizes)
        {
            foreach (JToken prize in prizes.Where(p => (string)p["type"] == "RESOURCES"))
                r.User.Resources[(string)prize["json"]] = Held(r, (string)prize["json"]) + (int)prize["value"];
            return new JObject { ["prizes"] = prizes, ["player"] = PlayerReply(r) };
        }

        /// <summary>The player's chest (of its chests or free chests) and the bundle's template of it.</summary>
        private (JObject chest, JToken template) Chest(Request r)
        {
            string id = (string)r.Data["id"] ?? "";
            var chest = (r.User.Data["playerChests"]?[id] ?? r.User.Data["freeChests"]?[id]) as JObject;
            return (chest, chest == null ? null : BundleSection("chests")?[(string)chest["templateId"] ?? ""]);
        }

        /// <summary>
        /// A chest starts opening at the request's time (the client's server-synced clock) and
        /// finishes its template's time_to_open seconds later; the reply carries the chest in the
        /// player's data.
        /// </summary>
        private JObject StartOpenChest(Request r)
        {
            var (chest, template) = Chest(r);
            if (template == null || (bool?)chest["isOpening"] == true) return Error(ResultCallError);
            var start = DateTimeOffset.FromUnixTimeSeconds((int?)r.Data["time"] ?? Now).UtcDateTime;
            chest["isOpening"] = true;
            chest["startOpenTime"] = start;
            chest["finishOpenTime"] = start.AddSeconds((int?)template["time_to_open"] ?? 0);
            string list = ((JProperty)chest.Parent.Parent.Parent).Name, id = ((JProperty)chest.Parent).Name;
            return new JObject { ["data"] = new JObject { [list] = new JObject { [id] = chest.DeepClone() } } };
        }

        /// <summary>An opening chest whose finish time the request's time has reached leaves the player, who gets the prizes of its template's gacha.</summary>
        private JObject FinishOpenChest(Request r)
        {
            var (chest, template) = Chest(r);
            if (template == null || (bool?)chest["isOpening"] != true
                || DateTimeOffset.FromUnixTimeSeconds((int?)r.Data["time"] ?? Now).UtcDateTime < (DateTime)chest["finishOpenTime"])
                return Error(ResultCallError);
            string prizes = Launch((string)template["gacha"] ?? "");
            if (prizes == null) return Error(ResultCallError);
            chest.Parent.Remove();
            return GivePrizes(r, JArray.Parse(prizes));
        }

        /// <summary>
        /// A chest opened at once (one not yet opening, or one opening whose finish time is still
        /// ahead) for the premium resource its time left is worth (the "time" resource's
        /// conversion_to_premium, rounded up, as the client prices it); the player gets its prizes.
        /// </summary>
        private JObject OpenChestInstantly(Request r, bool opening)
        {
            var (chest, template) = Chest(r);
            if (template == null || ((bool?)chest["isOpening"] == true) != opening) return Error(ResultCallError);
            var now = DateTimeOffset.FromUnixTimeSeconds((int?)r.Data["time"] ?? Now).UtcDateTime;
            int seconds = opening ? (int)Math.Floor(((DateTime)chest["finishOpenTime"] - now).TotalSeconds) : (int?)template["time_to_open"] ?? 0;
            if (opening && (now < (DateTime)chest["startOpenTime"] || seconds <= 0)) return Error(ResultCallError);
            var resources = BundleSection("resources");
            string premium = Premium(resources) ?? "";
            int price = PremiumPrice(resources, "time", seconds);
            string prizes = Launch((string)template["gacha"] ?? "");
            if (prizes == null || Held(r, premium) < price) return Error(ResultCallError);
            r.User.Resources[premium] = Held(r, premium) - price;
            chest.Parent.Remove();
            return GivePrizes(r, JArray.Parse(prizes));
        }

        /// <summary>The prizes of one roll of the named gacha (a JSON array), null for an unknown gacha.</summary>
        private string Launch(string gachaName)
        {
            if (!(_gachas["gachas"]?[gachaName] is JArray chests)) return null;
            var result = new List<JObject>();
            int totalWeight = chests.Sum(c => (int)c["weight"]);
            if (totalWeight == 0) return "[]";
            int roll = _gachaRandom.Next(totalWeight), rolled = 0;
            JToken chest = chests.First(c => (rolled += (int)c["weight"]) > roll);
            var slots = new Dictionary<int, List<JObject>>();
            int slot = 1;
            foreach (JToken prize in chest["prizes"])
            {
                slots[slot] = new List<JObject>();
                int qty = (int)prize["qty"];
                double probability = (double?)prize["probability"] ?? 1;
                string[] range = ((string)prize["force_qty"]).Split('-');
                int min = int.Parse(range[0]), max = int.Parse(range[range.Length - 1]);
                JArray pool = (JArray)_gachas["categories"][(string)prize["category"]];
                while (qty > 0 && _gachaRandom.Next(10000) < probability * 10000)
                {
                    JObject won = null;
                    for (int tries = 15; tries > 0; tries--)
                    {
                        JToken pick = pool[_gachaRandom.Next(pool.Count)];
                        string json = (string)pick["json"] ?? "";
                        if (json.StartsWith("%"))
                        {
                            string[] jsons = json.Substring(1).Split(',');
                            json = jsons[_gachaRandom.Next(jsons.Length)];
                        }
                        won = new JObject
                        {
                            ["type"] = pick["type"], ["json"] = json, ["value"] = _gachaRandom.Next(max + 1 - min) + min,
                            ["highlight"] = (bool?)prize["hightlight"] ?? false, ["min"] = min, ["max"] = max,
                        };
                        if (result.All(p => (string)p["type"] != (string)won["type"] || (string)p["json"] != json))
                        {
                            slots[slot].Insert(0, won);
                            break;
                        }
                    }
                    result.Add(won);
                    qty--;
                }
                slot++;
            }
            int forceTotal = (int?)chest["force_total"] ?? 0;
            if (forceTotal > 0)
            {
                int[] columns = chest["force_total_columns"]?.Select(c => (int)c).ToArray() ?? new int[0];
                int leftover = forceTotal - columns.Sum(c => slots[c].Sum(p => (int)p["value"]));
                foreach (JObject p in columns.SelectMany(c => slots[c]))
                {
                    if (leftover == 0) break;
                    int value = (int)p["value"];
                    int moved = leftover < 0 ? Math.Max(value + leftover, (int)p["min"]) : Math.Min(value + leftover, (int)p["max"]);
                    leftover -= moved - value;
                    p["value"] = moved;
                }
            }
            return new JArray(result).ToString(Newtonsoft.Json.Formatting.None);
        }
    }
}
