using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.controllers;
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Quests;
using Zenject;

namespace Zaltanix.IdleMarket.Saves
{
    /// <summary>
    /// Keeps the market on the game server: Save sends the market's fields and each zone as a
    /// GeneratorSaveModel (CallSaveData), also when the game goes to the background or quits;
    /// Load fetches them back (CallLoadData). An empty body means there is no save yet.
    /// </summary>
    public class SaveSystem : MonoBehaviour
    {
        public const string DATA_NAME = "market";

        /// <summary>The market as it is saved.</summary>
        public class MarketSaveModel
        {
            public int evolution;
            public bool readyToEvolve;
            public int timestamp = -1;
            public double money;
            public double moneyPending;
            public int finishVideoPowerUpTimestamp;
            public bool videoPrizeToCollect;
            public double costMultiplier = 1;
            public int videosWatchedForAdCampaign;
            public int customersServed;
            public int shopsBuilded;
            public Dictionary<string, double> statistics = new Dictionary<string, double>();
            public CurrentQuestModel currentQuest = new CurrentQuestModel();
            public Dictionary<string, GeneratorSaveModel> zones = new Dictionary<string, GeneratorSaveModel>();
        }

        [Inject] private CallSaveData.Factory _callSaveDataFactory;
        [Inject] private CallLoadData.Factory _callLoadDataFactory;
        [Inject] private ServerTimeController _serverTimeController;
        /// <summary>
        /// The running market's GameplaySystem (it registers itself when it starts): the save
        /// system outlives the market scene, as its data installer binds it with the project.
        /// </summary>
        public GameplaySystem Gameplay { private get; set; }

        /// <summary>The save Load fetched; null when there is none.</summary>
        public MarketSaveModel LoadedSave { get; private set; }

        public void Save()
        {
            MarketModel model = Gameplay != null ? Gameplay.GetMarketModel() : null;
            if (model == null)
            {
                return;
            }

            model.timestamp = _serverTimeController.GetServerTimestamp();
            CallSaveData call = _callSaveDataFactory.Create();
            call.dataName = DATA_NAME;
            call.dataTime = model.timestamp;
            call.body = JsonConvert.SerializeObject(ToSaveModel(model));
            call.Call(c => Debug.Log("#Save# Market saved."), c => Debug.LogError("#Save# Market save failed " + c.errorCode));
        }

        /// <summary>The game goes to the background: the market is saved with the time the player left.</summary>
        private void OnApplicationPause(bool paused)
        {
            if (paused)
            {
                Save();
            }
        }

        /// <summary>The game quits: the market is saved with the time the player left.</summary>
        private void OnApplicationQuit()
        {
            Save();
        }

        public void Load(Action onDone)
        {
            CallLoadData call = _callLoadDataFactory.Create();
            call.dataName = DATA_NAME;
            call.Call(c =>
            {
                string body = ((CallLoadData)c).body;
                LoadedSave = string.IsNullOrEmpty(body) ? null : JsonConvert.DeserializeObject<MarketSaveModel>(body);
                onDone?.Invoke();
            }, c =>
            {
                Debug.LogError("#Save# Market load failed " + c.errorCode);
                LoadedSave = null;
                onDone?.Invoke();
            });
        }

        public static MarketSaveModel ToSaveModel(MarketModel model)
        {
            var save = new MarketSaveModel
            {
                evolution = model.evolution,
                readyToEvolve = model.readyToEvolve,
                timestamp = model.timestamp,
                money = model.money,
                moneyPending = model.moneyPending,
                finishVideoPowerUpTimestamp = model.finishVideoPowerUpTimestamp,
                videoPrizeToCollect = model.videoPrizeToCollect,
                costMultiplier = model.costMultiplier,
                videosWatchedForAdCampaign = model.videosWatchedForAdCampaign,
                customersServed = model.customersServed,
                shopsBuilded = model.shopsBuilded,
                statistics = new Dictionary<string, double>(model.statistics),
                currentQuest = model.currentQuest,
            };
            foreach (KeyValuePair<string, GeneratorModel> zone in model.zones)
            {
                save.zones[zone.Key] = zone.Value.ToSaveModel();
            }
            return save;
        }
    }
}
