/*
 * Keeps loaded rankings by id, with the time each was last set. Json.NET replaces rankings through
 * the setter, which merges the incoming entries and stamps their time. IsRankingExpired compares
 * that time with RankingSettings.expirationDuration, and RefreshRanking reports its server call's
 * outcome through one of two callbacks.
 */
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.user;
using zaltanix.json;
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace zaltanix.ranking
{
    public class RankingController<TRanking> : IRankingController where TRanking : IRankingModel
    {
        [Inject]
        private IJsonSystem _jsonSystem;

        [Inject]
        private RankingSettings _rankingSettings;

        [Inject]
        private CallFactory _callFactory;

        /// <summary>
        /// Replace makes Json.NET build a new dictionary and pass it to the setter, instead of
        /// filling the one the getter returns, so the merge below runs.
        /// </summary>
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, TRanking> rankings
        {
            get
            {
                return _ranking;
            }
            set
            {
                // Ids in the new value replace their old entries and get a fresh time; ids missing
                // from it keep both their entry and their time.
                foreach(string id in value.Keys)
                {
                    _ranking.Remove(id);
                    _lastRankingRefresh[id] = Time.realtimeSinceStartup;
                }

                _jsonSystem.PopulateDictionary(_ranking, value);
            }
        }

        private Dictionary<string, TRanking> _ranking = new Dictionary<string, TRanking>();

        private Dictionary<string, float> _lastRankingRefresh = new Dictionary<string, float>();

        public IRankingModel GetRanking(string rankingId)
        {
            TRanking ranking;
            rankings.TryGetValue(rankingId, out ranking);
            return ranking;
        }

        public bool IsRankingExpired(string rankingId)
        {
            // A ranking never set counts as expired. With expirationDuration 1800 and a set at 100
            // seconds after startup, it is expired from 1900 on.
            if(!_lastRankingRefresh.ContainsKey(rankingId)
                || Time.realtimeSinceStartup - _lastRankingRefresh[rankingId] >= _rankingSettings.expirationDuration)
            {
                return true;
            }

            return false;
        }

        public void RefreshRanking(string rankingId, OnRefreshRanking successCallback, OnRefreshRanking errorCallback)
        {
            var callRefreshRanking = _callFactory.Create<CallRefreshRanking>();
            callRefreshRanking.Call(delegate (CallBase call)
            {
                successCallback?.Invoke();
            },
            delegate (CallBase call)
            {
                errorCallback?.Invoke();
            });
        }
    }
}
