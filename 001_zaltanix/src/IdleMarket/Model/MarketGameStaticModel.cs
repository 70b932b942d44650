/*
 * Holds game configuration read from JSON: generators, money vans (under the "bonusCars" key),
 * market evolutions, premium researches, sales and boosters. It fixes the generic base model's
 * type arguments for the market game and adds lookups by string id. Missing ids are handled
 * differently by each lookup. Generator and sale lookups return null silently, research logs at
 * info level and returns null, money vans and boosters log an error and return the default value,
 * and evolutions fall back to index 0.
 */
using Zaltanix.Core.Game.Analytics;
using Zaltanix.IdleMarket.Generators;
using zaltanix.corebase;
using zaltanix.resources;
using zaltanix.core.model.character;
using zaltanix.buildings;
using System.Collections.Generic;
using Zaltanix.Core.Game.Arenas;
using Newtonsoft.Json;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Boosters;
using Zaltanix.IdleMarket.Charity;
using Zaltanix.IdleMarket.Converting;
using Zaltanix.IdleMarket.Gambling;
using Zaltanix.IdleMarket.Parking;
using Zaltanix.IdleMarket.Parking.MoneyVans;
using Zaltanix.IdleMarket.UI;
using Zaltanix.IdleMarket.UI.Sales;
using Zaltanix.Core.Worlds.Resources;
using Zaltanix.Core.Game.Quests.Models;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.GPortal.Game.Tournaments;
using Zenject;
using Zaltanix.IdleMarket.SkillTree;
using Zaltanix.IdleMarket.PremiumResearch;
using UnityEngine;

namespace Zaltanix.IdleMarket.Model
{
    public class MarketGameStaticModel : GameStaticModel<
        InAppStaticModel,
        InGameStaticModel,
        ResourceStaticModel,
        CharacterStaticModel,
        LevelingStaticModel,
        ItemStaticModel,
        BuildingStaticModel,
        InventoryStaticModel,
        MarketConfigurationStaticModel,
        GachaSpinStaticModel,
        BundleModel,
        ArenaStaticModel,
        QuestStaticModel,
        QuestGroupStaticModel>
    {
        #region FIELDS

        /// <summary>
        /// The JSON key "generators" maps onto this private field.
        /// </summary>
        [JsonProperty("generators")]
        private Dictionary<string, GeneratorStaticModel> _generatorStaticModels = new Dictionary<string, GeneratorStaticModel>();

        /// <summary>
        /// MoneyVanSystem reads its settings from this dictionary under the id "VANS".
        /// </summary>
        [JsonProperty("bonusCars")]
        private Dictionary<string, MoneyVanStaticModel> _moneyVans = new Dictionary<string, MoneyVanStaticModel>();
        
        /// <summary>
        /// Replaced on each load, so a later login does not append the evolutions again. The list
        /// index is the evolution number.
        /// </summary>
        [JsonProperty("evolutions", ObjectCreationHandling = ObjectCreationHandling.Replace)]
        private List<MarketEvolutionModel> _evolutions = new List<MarketEvolutionModel>();
        
        [JsonProperty("premiumResearches")]
        private Dictionary<string, PremiumResearchStaticModel> _premiumResearches = new Dictionary<string, PremiumResearchStaticModel>();

        /// <summary>
        /// These public fields have no JsonProperty name, so Newtonsoft reads them under their own
        /// names: salesInfo, sales and saleTiers.
        /// </summary>
        public Dictionary<string, SaleInfoStaticModel> salesInfo = new Dictionary<string, SaleInfoStaticModel>();
        public Dictionary<string, SaleStaticModel> sales = new Dictionary<string, SaleStaticModel>();
        public Dictionary<string, SaleTierStaticModel> saleTiers = new Dictionary<string, SaleTierStaticModel>();

        [JsonProperty("boosters")]
        public Dictionary<string, BoosterStaticModel> boosters = new Dictionary<string, BoosterStaticModel>();

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Valid evolution numbers for GetMarketEvolutionFor run from 0 to EvolutionCounts - 1.
        /// </summary>
        public int EvolutionCounts => _evolutions.Count;

        /// <summary>
        /// JsonIgnore keeps these key views out of serialization. Each one is a live view over its
        /// dictionary's keys, not a snapshot.
        /// </summary>
        [JsonIgnore]
        public IEnumerable<string> SalesInfo => salesInfo.Keys;
        [JsonIgnore]
        public IEnumerable<string> Sales => sales.Keys;
        [JsonIgnore]
        public IEnumerable<string> SaleTiers => saleTiers.Keys;

        #endregion

        #region METHODS

        public GeneratorStaticModel GetGeneratorStaticModel(string id)
        {
            // A missing id returns null without logging.
            if (_generatorStaticModels.ContainsKey(id))
                return _generatorStaticModels[id];

            return null;
        }

        /// <summary>
        /// Hands out the backing dictionary itself, so callers see and can change the loaded
        /// configuration.
        /// </summary>
        public Dictionary<string, GeneratorStaticModel> GetCenerators()
        {
            return _generatorStaticModels;
        }

        public MoneyVanStaticModel GetMoneyVan(string id)
        {
            if (!_moneyVans.TryGetValue(id, out var moneyVan))
            {
                Debug.LogError("No money van static model with id " + id);
            }
            return moneyVan;
        }

        public MarketEvolutionModel GetMarketEvolutionFor(int evolution)
        {
            // An evolution number at or past the count logs an error and uses evolution 0. With 3
            // evolutions loaded, asking for 5 returns the entry at index 0.
            if(_evolutions.Count > evolution)
            {
                return _evolutions[evolution];
            }
            else
            {
                Debug.LogError($"No evolution found {evolution} using evolution 0 ");
                return _evolutions[0];
            }
        }

        public int GetResearchesCount()
        {
            return _premiumResearches.Count;
        }

        public List<string> GetResearchesTemplateIds()
        {
            // Copies the keys into a new list, so callers may change the result without affecting
            // the configuration.
            List<string> result = new List<string>();
            result.AddRange(_premiumResearches.Keys);
            return result;
        }

        public PremiumResearchStaticModel GetResearch(string id)
        {
            if (!_premiumResearches.TryGetValue(id, out PremiumResearchStaticModel research))
            {
                // Logs at info level only, unlike the money van and booster lookups.
                Debug.Log("Research static model not found for id " + id);
                return null;
            }

            return research;
        }

        public SaleInfoStaticModel GetSaleInfo(string templateId)
        {
            // The three sale lookups return null for an unknown id without logging.
            salesInfo.TryGetValue(templateId, out var sale);
            return sale;
        }
        
        public SaleStaticModel GetSale(string templateId)
        {
            sales.TryGetValue(templateId, out var sale);
            return sale;
        }
        
        public SaleTierStaticModel GetSaleTier(string templateId)
        {
            saleTiers.TryGetValue(templateId, out var sale);
            return sale;
        }

        public BoosterStaticModel GetBooster(string id)
        {
            if (!boosters.TryGetValue(id, out var booster))
            {
                Debug.LogError($"No booster with id {id} was found in the static mdoel");
            }
            return booster;
        }

        #endregion
    }
}
