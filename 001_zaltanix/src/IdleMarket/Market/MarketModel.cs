/*
 * Holds the changing state of one market: money, zones and their controllers keyed by id, people,
 * queues, the current quest, multipliers and counters. The production totals are recomputed on
 * each read by summing shop zones. The next and previous selling-point lookups walk the zones in
 * dictionary order to find neighbouring shops. Parking is the zone stored under the key PARKING in
 * both dictionaries.
 */
using System.Collections.Generic;
using System.Linq;
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.People;
using Zaltanix.IdleMarket.Quests;
using Zaltanix.IdleMarket.Parking;

namespace Zaltanix.IdleMarket.Market
{
    public class MarketModel
    {
        public Dictionary<string, double> statistics = new Dictionary<string, double>();
        public Dictionary<string, GeneratorModel> zones = new Dictionary<string, GeneratorModel>();
        public Dictionary<string, GeneratorControllerBase> generatorControllers = new Dictionary<string, GeneratorControllerBase>();
        public CurrentQuestModel currentQuest = new CurrentQuestModel();
        public int marketType = 1;
        public int evolution;
        public bool readyToEvolve;
        public int timestamp;
        public double money;
        public double moneyPending;
        public Dictionary<int, PeopleModel> people = new Dictionary<int, PeopleModel>();
        public List<int> queueNextZone = new List<int>();
        public List<int> queueCheckout = new List<int>();
        /// <summary>
        /// Reading throws KeyNotFoundException when no PARKING zone exists. Setting adds or
        /// replaces that entry.
        /// </summary>
        public GeneratorModel parkingModel { get { return zones["PARKING"];} set { zones["PARKING"] = value; }}
        /// <summary>
        /// The cast throws if the PARKING controller is missing or is not a ParkingController.
        /// </summary>
        public ParkingController parkingController => (ParkingController)generatorControllers["PARKING"];
        public int finishVideoPowerUpTimestamp;
        public bool videoPrizeToCollect;
        public double costMultiplier = 1;
        public double evolutionMultiplier = 1;
        public int videosWatchedForAdCampaign;
        public int customersServed;
        public float elapsedTime = 0;
        public int peopleCounter;
        public int InParkingCounter;
        public int shopsBuilded = 0;
        /// <summary>
        /// Only zones with isShop set are counted. Non-shop zones such as parking add nothing.
        /// </summary>
        public double TotalProductionPerMinute
        {
            get
            {
                var amount = 0.0;
                foreach (var generatorModel in zones.Values)
                {
                    if (generatorModel.isShop)
                    {
                        amount += generatorModel.TotalProductionPerMinute;
                    }
                }
                return amount;
            }
        }
        /// <summary>
        /// For example, 120 per minute gives 2 per second.
        /// </summary>
        public double TotalProductionPerSecond => TotalProductionPerMinute / 60;

        public bool HasNextSellingPoint(GeneratorModel current)
        {
            return FindNextBuiltSellingPoint(current) != null;
        }
        /// <summary>
        /// The backward lookup does not check IsBuilt itself, so the check is made here.
        /// </summary>
        public bool HasPreviousSellingPoint(GeneratorModel current)
        {
            var previous = FindPreviousBuiltSellingPoint(current);
            return previous != null && previous.IsBuilt;
        }

        /// <summary>
        /// Returns the first shop after current in enumeration order. Returns null if that shop is
        /// not built, if current is the last shop, or if current is not found. Unbuilt shops are
        /// not skipped. .NET does not specify Dictionary enumeration order.
        /// </summary>
        public GeneratorModel FindNextBuiltSellingPoint(GeneratorModel current)
        {
            var found = false;
            foreach (var generatorModel in zones.Values)
            {
                if (generatorModel.isShop)
                {
                    if (found)
                    {
                        if (!generatorModel.IsBuilt)
                        {
                            return null;
                        }
                        return generatorModel;
                    }
                    if (generatorModel == current)
                    {
                        found = true;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Reverse walks the values back to front and returns the shop just before current, whether
        /// or not it is built.
        /// </summary>
        public GeneratorModel FindPreviousBuiltSellingPoint(GeneratorModel current)
        {
            var found = false;
            foreach (var generatorModel in zones.Values.Reverse())
            {
                if (generatorModel.isShop)
                {
                    if (found)
                    {
                        return generatorModel;
                    }
                    if (generatorModel == current)
                    {
                        found = true;
                    }
                }
            }
            return null;
        }
    }
}
