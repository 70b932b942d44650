// Stands in for the game server's gacha spin: the spin (from the data bundle's "spins") names a
// gacha of the definition the server holds (Gachas/gachas.json, in the format the client's
// GachaController.SetDefinition reads), and the prizes are rolled from it as GachaController.Launch
// rolls them: a chest by weight, each of its slots drawn while its qty lasts and its probability
// holds, a prize of the slot's category (one not already won, within 15 tries), a value within
// force_qty, and the force_total spread over the force_total_columns slots.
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
        }

        private JObject Spin(Request r)
        {
            string gacha;
            lock (_lock)
            {
                _bundles.TryGetValue("gamedata", out string bundle);
                gacha = (string)(bundle == null ? null : JObject.Parse(bundle)["spins"]?[(string)r.Data["spin"] ?? ""]?["gacha"]);
            }
            string prizes = gacha == null ? null : Launch(gacha);
            if (prizes == null) return Error(SpinNotFound);
            return new JObject { ["prizes"] = JArray.Parse(prizes) };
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
