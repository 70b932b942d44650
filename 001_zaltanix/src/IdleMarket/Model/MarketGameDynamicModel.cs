/*
 * Extends the saved player model with two dictionaries keyed by string id: premium research
 * progress and zensabex progress. When loading, the property setters do not assign the incoming
 * dictionary. They pass it, together with the existing field dictionary, to the json system's
 * PopulateDictionary, so each field keeps the same dictionary object it was created with.
 */
using Zaltanix.Core.Game.Analytics;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Game;
using Zaltanix.GPortal.Game.Tournaments;
using Newtonsoft.Json;
using System.Collections.Generic;
using Zaltanix.IdleMarket.Charity;
using Zaltanix.IdleMarket.Converting;
using Zaltanix.IdleMarket.Gambling;
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.UI.Sales;
using Zaltanix.Core.Game.Worlds.Models;
using Zaltanix.Core.Game.Quests.Models;
using Zaltanix.Core.Models;
using zaltanix.core.model;
using zaltanix.corebase;
using Zaltanix.GPortal.Extensions;
using Zaltanix.GPortal.Orchestrator.Models.Dynamic;
using Zaltanix.IdleMarket.Boosters;
using Zaltanix.IdleMarket.Calls;
using Zaltanix.IdleMarket.Fever.Models;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Events;
using Zaltanix.IdleMarket.PremiumResearch;
using Zaltanix.IdleMarket.Saves;
using Zenject;
using Zaltanix.IdleMarket.SkillTree;
using Zaltanix.IdleMarket.Rewards;
using Zaltanix.Zensabex;

namespace Zaltanix.IdleMarket.Model
{
    /// <summary>
    /// Player state that is saved and loaded, adding premium research and zensabex progress to the
    /// base model.
    /// </summary>
    public class MarketGameDynamicModel : GameDynamicModel
    {
        #region FIELDS

        protected Dictionary<string, PremiumResearchDynamicModel> _premiumResearches = new Dictionary<string, PremiumResearchDynamicModel>();
        public Dictionary<string, ZensabexGameDynamicModel> _zensabex = new Dictionary<string, ZensabexGameDynamicModel>();

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Reuse tells Newtonsoft to read into the existing dictionary through the getter.
        /// NullValueHandling.Ignore skips a null value in the JSON for this property.
        /// </summary>
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Reuse, NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<string, PremiumResearchDynamicModel> premiumResearches
        {
            get
            {
                return _premiumResearches;
            }
            set
            {
                _jsonSystem.PopulateDictionary(_premiumResearches, value);
            }
        }
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Reuse, NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<string, ZensabexGameDynamicModel> zensabex
        {
            get
            {
                return _zensabex;
            }
            set
            {
                _jsonSystem.PopulateDictionary(_zensabex, value);
            }
        }

        #endregion

        #region METHODS

        public PremiumResearchDynamicModel GetPremiumResearch(string id)
        {
            // An unknown id yields null instead of throwing.
            _premiumResearches.TryGetValue(id, out var research);
            return research;
        }
        
        /// <summary>
        /// Returns the base class's quest dictionary itself, so edits through it change the
        /// player's state directly.
        /// </summary>
        public Dictionary<string, QuestDynamicModel> GetQuests()
        {
            return _quests;
        }

        #endregion
    }
}
