/*
 * Holds a player's account data as public fields that Newtonsoft.Json reads and writes. The two
 * tutorial fields are marked JsonIgnore, so they are left out of the JSON. Nick, elo and the
 * resource amounts are UniRx ReactiveProperty values, so subscribers see changes in place.
 * Resources go through a merging setter instead of being replaced. Id, LastAttackRecieved and
 * ShieldUntil expose the raw string fields read-only.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using Newtonsoft.Json;
using zaltanix.json;
using Zenject;
using Zaltanix.Frameworks.MVC;

namespace zaltanix.corebase.user
{
    public class UserModel : IModel
    {
        #region injections
        [Inject] protected IJsonSystem _jsonSystem;
        #endregion

        public int funnel = -1;
        public string id_user = "";
        [JsonProperty]
        public ReactiveProperty<string> nick = new ReactiveProperty<string>("");
        public string device = "";
        public string data = "";
        protected Dictionary<string, ReactiveProperty<int>> _resources = new Dictionary<string, ReactiveProperty<int>>();
        public ReactiveProperty<int> elo = new ReactiveProperty<int>();
        public Dictionary<string, SocialNetworkData> social_network_data = new Dictionary<string, SocialNetworkData>();
        public string last_attack_recieved = "";
        public string shield_until = "";
        public string clanId;
        public string clanName;
        public IDictionary<string, string> clanVisuals;
        public int clanLeaveDate;
        public int clanExpelDate;
        public string arena_rank = "notRanked";
        public bool isfirstSessionOfDay = false;

        [JsonIgnore]
        public bool isTutorialRunning = false;

        [JsonIgnore]
        public string currentTutorialId;

		public int first_session = 0;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int data_save_time = 0;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int video_reward_time = 0;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int video_reward_steps = 0;

        public int prizes_to_claim = 0;
        public List<int> installed_apps = new List<int>();

        /// <summary>
        /// Assigning merges instead of replacing. An existing key keeps its ReactiveProperty and
        /// only takes the new Value, so subscriptions on it stay live, and an unknown key adds the
        /// incoming instance. Keys missing from the new dictionary stay. E.g. holding a=5 and
        /// assigning a=7,b=2 gives a=7 on the same object plus b=2.
        /// </summary>
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Reuse)]
        public Dictionary<string, ReactiveProperty<int>> resources
        {
            get { return _resources; }
            set
            {
                foreach (var item in value)
                {
                    if (_resources.ContainsKey(item.Key))
                        _resources[item.Key].Value = item.Value.Value;
                    else
                        _resources.Add(item.Key, item.Value);
                }
            }
        }

        /// <summary>
        /// The setters discard the value, so these always mirror the snake_case fields.
        /// </summary>
        public string Id { get { return id_user; } set { } }
        public string LastAttackRecieved { get { return last_attack_recieved; } set { } }
        public string ShieldUntil { get { return shield_until; } set { } }

        public class SocialNetworkData
        {
            public string id;
            public string social_network;
            public string real_name;
            public string email;
            public string extra;
        }

		/// <summary>
		/// True once social_network_data has at least one entry.
		/// </summary>
		public bool IsUserModelLinked
		{
            get { return this.social_network_data.Values.Count > 0;}
		}
    }
}
