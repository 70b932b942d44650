/*
 * Tracks the local player's quests: judges their availability and completion and claims them.
 * After each successful call on the global bus, every quest in the dynamic model inits its bus
 * subscriptions. Unless a game setting forbids it, quest and group ids not yet in a warehouse are
 * then built from static templates and registered, and references are resolved. Server quests
 * report their own completion flag; others compare each goal's measured value, less a LOCAL
 * starting value, with its target. Claiming grants rewards locally, sends the claim, reports
 * analytics on success, and deletes the quest.
 */
using System;
using System.Collections.Generic;
using zaltanix.coreserver.controllers;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.System;
using UnityEngine;
using Zaltanix.Core.Game.Base.Warehouses;
using zaltanix.ranking;
using Zaltanix.Core.Game.Arenas;
using Zaltanix.Core.Analytics;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.quests;
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.buildings;
using zaltanix.core.model.character;
using Zaltanix.Frameworks.Statistics;
using Zenject;

namespace Zaltanix.Core.Game.Base.Systems
{
    public class QuestsSystem
    {
        [Inject] private IWarehouse<Arena> _arenasWarehouse;
        [Inject] private IWarehouse<Quest> _questsWarehouse;
        [Inject] private IWarehouse<QuestGroup> _questsGroupWarehouse;
        /// <summary>
        /// Progress entries are looked up by id in the progress checks, and by the resource id plus
        /// _COLLECTED in the resource collection checks.
        /// </summary>
        [Inject] private IWarehouse<Zaltanix.Core.Game.Base.Model.Progress.Progress> _progressWarehouse;
        [Inject] private IWarehouse<Building> _buildingsWarehouse;
        [Inject] private IWarehouse<Character> _charactersWarehouse;
        [Inject] private IWarehouse<Item> _itemsWarehouse;

        [Inject] private ServerTimeController _serverTimeController;
        [Inject] private UserController _userController;
        [Inject] private StatisticsSystem _statisticsSystem;

        [Inject] private CallFactory _callFactory;
        [Inject] private Quest.Factory _questFactory;
        [Inject] private QuestGroup.Factory _questGroupFactory;

        /// <summary>
        /// The local player's dynamic model is the source of the quest and group ids and data that
        /// the warehouses are built from, and claimed quests are removed from it.
        /// </summary>
        [Inject(Id = "localplayer")] private IGameDynamicModel _gameDynamicModel;
        [Inject] private IGameStaticModel _gameStaticModel;
        /// <summary>
        /// Its DISABLE_REBUILD_WAREHOUSES_IN_QUESTS flag stops OnCallSuccess from adding new quests
        /// and groups to the warehouses.
        /// </summary>
        [Inject] private GameSettings _gameSettings;

        [Inject] private Zaltanix.Kernel.IMessageBusGlobalSubscriber _messageBus;
        [Inject] private Zaltanix.Core.Analytics.IAnalyticsProvider _analyticsProvider;

        /// <summary>
        /// Zenject calls this [Inject] method after injection, so from then on every OnCallBaseOk
        /// published on the global bus runs OnCallSuccess.
        /// </summary>
        [Inject]
        public void Initialize()
        {
            _messageBus.SubscribeToGlobalBus<OnCallBaseOk>(OnCallSuccess);
        }

        /// <summary>
        /// Grants the rewards and marks the quest claimed locally before the server answers, then
        /// sends the claim for this group and quest id. Success reports analytics and then calls
        /// onOk; failure only forwards to onFail, so the local changes stay in place. The quest is
        /// deleted right after Call is made, without waiting for either callback, which still reach
        /// the captured quest object.
        /// </summary>
        public void Claim(
            QuestGroup group,
            Quest quest,
            Action<CallQuestsClaim> onOk,
            Action<CallQuestsClaim> onFail)
        {
            quest.IsClaimed = true;

            // Each reward index pairs a resource id with an amount, added to the user's resources
            // immediately.
            for(int i = 0; i < quest.RewardsCount; i++)
                _userController.AddResourceAmount (quest.GetResourceRewardId (i), quest.GetResourceRewardAmount (i));

            CallQuestsClaim callQuestsClaim = _callFactory.Create<CallQuestsClaim>();
            callQuestsClaim.QuestGroup = group.Id;
            callQuestsClaim.QuestId = quest.Id;
            callQuestsClaim.Call(call =>
            {
                // One design event under the path Quests, Claimed, named by the quest template id,
                // then one resource addition event per reward, with the same ids and amounts
                // granted above.
                var designContextualization = new Dictionary<string, string>();
                var designPath = new[] {"Quests", "Claimed"};
                var designEvent = new DesignEvent(quest.Template.id, designContextualization, designPath);
                _analyticsProvider.SendEvent(designEvent);

                for(int i = 0; i < quest.RewardsCount; i++)
                {
                    var itemId = quest.GetResourceRewardId(i);
                    var itemAmount = quest.GetResourceRewardAmount(i);
                    var resourceEvent = new ResourceEvent(ResourceEvent.EType.Addition, "Quest", quest.Template.id, itemAmount, itemId);
                    _analyticsProvider.SendEvent(resourceEvent);
                }

                onOk?.Invoke((CallQuestsClaim)call);
            }, call =>
            {
                onFail?.Invoke((CallQuestsClaim)call);
            });

            DeleteClaimedQuest(group, quest);
        }

        /// <summary>
        /// Sends a refresh call and casts the result back to CallQuestsRefresh for the callbacks,
        /// either of which may be null.
        /// </summary>
        public void Refresh(
            Action<CallQuestsRefresh> onOk,
            Action<CallQuestsRefresh> onFail)
        {
            CallQuestsRefresh callQuestsRefresh = _callFactory.Create<CallQuestsRefresh>();
            callQuestsRefresh.Call(call => onOk?.Invoke((CallQuestsRefresh)call), call => onFail?.Invoke((CallQuestsRefresh)call));
        }

        /// <summary>
        /// If the id stayed in the dynamic model's Quests, the next AddNewQuestsToWarehouses would
        /// find it missing from the warehouse and register a fresh quest from it.
        /// </summary>
        protected void DeleteClaimedQuest(QuestGroup group, Quest quest)
        {
            group.Quests.Remove(quest.Id);
            _questsWarehouse.Unregister(quest.Id);

            _gameDynamicModel.RemoveQuest(quest.Id);
        }

        /// <summary>
        /// Runs for every successful call on the global bus, and the event itself is not read.
        /// Subscriptions are set up for each model quest first, and then ids that are new to the
        /// warehouses are added.
        /// </summary>
        protected void OnCallSuccess(Zaltanix.Messaging.IMessageBusEvent eventData)
        {
            // Init server dependant quests, which collect the data from the models
            foreach (string questID in _gameDynamicModel.Quests)
            {
                _gameDynamicModel.GetQuest(questID).InitSubscriptions(_messageBus);
            }

            if (!_gameSettings.DISABLE_REBUILD_WAREHOUSES_IN_QUESTS)
            {
                AddNewQuestsToWarehouses();
            }
        }

        private void CheckRxSubscriptions()
        {
        }

        /// <summary>
        /// Quests are consolidated before groups, and ResolveAllReferences runs only after both
        /// loops, so it sees every quest and group registered in this pass. Ids already in a
        /// warehouse keep their existing objects.
        /// </summary>
        private void AddNewQuestsToWarehouses()
        {
            foreach (string questID in _gameDynamicModel.Quests)
            {
                ConsolidateQuestInWarehouses(questID);
            }

            foreach (string questGroupID in _gameDynamicModel.QuestsGroups)
            {
                ConsolidateQuestGroupInWarehouses(questGroupID);
            }

            _questsWarehouse.ResolveAllReferences();
            _questsGroupWarehouse.ResolveAllReferences();
        }

        /// <summary>
        /// Returns the warehouse quest for a model id. When the warehouse has none, it builds one
        /// with the factory from the template named by template_id and registers it under id.
        /// Missing model data or a missing template logs an error and returns null. An existing
        /// quest is returned as is and is not rebuilt from newer data, so repeated calls give the
        /// same instance.
        /// </summary>
        public Quest ConsolidateQuestInWarehouses(string id)
        {
            var questData = _gameDynamicModel.GetQuest(id);
            if (questData == null)
            {
                Debug.LogError("No quest data found in game dynamic model with id " + id + " and user id " + _gameStaticModel.LocalUserId);
                return null;
            }

            var template = _gameStaticModel.GetQuest(questData.template_id);
            if (template == null)
            {
                Debug.LogError("No template with id " + questData.template_id + " found for quest " + id + " and user id " + _gameStaticModel.LocalUserId);
                return null;
            }

            var quest = _questsWarehouse.Find(questData.id);
            if (quest == null)
            {
                quest = _questFactory.Create(template, questData);
                _questsWarehouse.Register(id, quest);
            }

            return quest;
        }

        /// <summary>
        /// Follows the same steps as ConsolidateQuestInWarehouses, for quest groups with their own
        /// templates, factory and warehouse.
        /// </summary>
        public QuestGroup ConsolidateQuestGroupInWarehouses(string id)
        {
            var questGroupData = _gameDynamicModel.GetQuestGroup(id);
            if (questGroupData == null)
            {
                Debug.LogError("No quest group data found in game dynamic model with id " + id + " and user id " + _gameStaticModel.LocalUserId);
                return null;
            }

            var template = _gameStaticModel.GetQuestGroup(questGroupData.template_id);
            if (template == null)
            {
                Debug.LogError("No template with id " + questGroupData.template_id + " found for quest group " + id + " and user id " + _gameStaticModel.LocalUserId);
                return null;
            }

            var questGroup = _questsGroupWarehouse.Find(questGroupData.id);
            if (questGroup == null)
            {
                questGroup = _questGroupFactory.Create(template, questGroupData);
                _questsGroupWarehouse.Register(id, questGroup);
            }

            return questGroup;
        }

        /// <summary>
        /// Server quests report the IsCompleted flag. Other quests need every goal to pass, so a
        /// quest with no goals is complete, and one with a none or unknown goal never is. LOCAL
        /// goals measure growth from the stored initial value, while all other contexts pass 0 and
        /// compare the absolute value. For example, a LOCAL building goal with initial 3 and target
        /// 2 passes once the level count reaches 5.
        /// </summary>
        public bool CheckQuestCompletion(Quest quest)
        {
            if (quest.GetIsServerQuest())
            {
                return quest.IsCompleted;
            }
            else
            {
                for (int i = 0; i < quest.GoalCheck.Length; i++)
                {
                    int initialValue = quest.GetContext(i) == Quest.EContext.LOCAL ? quest.GetInitialValue(i) : 0;

                    if (!CheckGoal(quest.GetCheckType(i), quest.GetParameter(i), initialValue, quest.GetTargetValue(i)))
                        return false;
                }

                return true;
            }       
        }

        /// <summary>
        /// Quests already flagged IsCompleted are skipped, and the first other quest that fails
        /// CheckQuestCompletion makes the group incomplete; an empty group counts as complete.
        /// </summary>
        public bool CheckQuestsCompletion(QuestGroup questGroup)
        {
            foreach (KeyValuePair<string, Quest> kvp in questGroup.Quests)
            {
                if (!IsQuestCompleted(kvp.Value))
                {
                    if (!CheckQuestCompletion(kvp.Value))
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Only groups available at the current server time are checked, so unavailable groups
        /// never block the result, and with none available it returns true.
        /// </summary>
        public bool CheckQuestsCompletion()
        {
            foreach (var questGroup in _questsGroupWarehouse)
            {
                if (IsGroupAvailable(questGroup))
                {
                    if (!CheckQuestsCompletion(questGroup))
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Both bounds are inclusive: with StartTime 100 and EndTime 200, the timestamps 100 and
        /// 200 both count as available, while 99 and 201 do not.
        /// </summary>
        public bool IsGroupAvailable(QuestGroup group)
        {
            // If the start time is in the future
            int serverTimestamp = _serverTimeController.GetServerTimestamp();
            
            if (serverTimestamp < group.StartTime)
                return false;
            
            if (serverTimestamp > group.EndTime)
                return false;
            
            return true;
        }

        /// <summary>
        /// Completion plays no part here, so a completed but unclaimed quest in a live group stays
        /// available once its own StartTime has passed.
        /// </summary>
        public bool IsQuestAvailable(QuestGroup group, Quest quest)
        {
            // First of all, the whole group must be available
            if (!IsGroupAvailable(group))
                return false;

            // If the start time is in the future
            if (_serverTimeController.GetServerTimestamp() < quest.StartTime)
                return false;

            // If the quest has been already claimed, it won't be available
            if (quest.IsClaimed)
                return false;
            
            return true;
        }

        public bool IsQuestCompleted(Quest quest)
        {
            return quest.IsCompleted;
        }

        /// <summary>
        /// Returns the value a goal is judged on, minus initialValue for LOCAL context, so it can
        /// be negative. Building and character levels report the highest Level plus 1 among entries
        /// with the template id, so level 0 counts as 1 and no match counts as 0. For example, a
        /// building at Level 4 gives 5, and with LOCAL initial 3 the result is 2. Check types
        /// without a case here, CHECK_QUEST_COMPLETED among them, measure 0.
        /// </summary>
        public int GetCurrentProgress(string checkType, Quest.EContext context, string parameter, int initialValue)
        {
            int currentValue = 0;

            switch (checkType)
            {
                case "none":
                    currentValue = 0;
                    break;

                case "CHECK_BUILDING_LEVEL":
                    foreach(Building building in _buildingsWarehouse)
                    {
                        if(building.Template.id == parameter && building.Level + 1 > currentValue)
                            currentValue = building.Level + 1;
                    }
                    break;

                case "CHECK_CHARACTER_LEVEL":
                   foreach(Character character in _charactersWarehouse)
                    {
                        if(character.Template.id == parameter && character.Level + 1 > currentValue)
                            currentValue = character.Level + 1;
                    }
                    break;

                case "CHECK_ITEM_QUANTITY":
                    foreach(Item item in _itemsWarehouse)
                    {
                        if(item.TemplateId == parameter)
                            currentValue = currentValue + 1;
                    }
                    break;                    

                case "CHECK_PROGRESS_AMOUNT":
                    // Find's result is used directly, so the parameter must name a registered
                    // progress entry.
                    currentValue = _progressWarehouse.Find(parameter).Data.currentLevel;
                    break;

                case "CHECK_STATISTIC":
                    currentValue = _statisticsSystem.GetProgressValue(parameter);
                    break;

                case "CHECK_RESOURCE_AMOUNT":
                    currentValue = _userController.GetResourceAmount(parameter);
                    break;

                case "CHECK_RESOURCE_COLLECTION_AMOUNT":
                    // Collection totals are kept as a progress entry whose id is the resource id
                    // followed by _COLLECTED.
                    currentValue = _progressWarehouse.Find(parameter + "_COLLECTED").Data.currentLevel;
                    break;

                case "CHECK_ARENA_LEVEL":
                    {
                        // Takes the index, in the static model's arena order, of the arena whose
                        // band from MinElo up to but not including MaxElo holds the player's Elo.
                        // If bands overlap, the last one wins, and an Elo in no band leaves 0, the
                        // same as the first arena.
                        int value = _userController.GetElo();
                        int index = 0;
                        foreach (var arenaData in _gameStaticModel.Arenas)
                        {
                            var arena = _arenasWarehouse.Find(arenaData);
                            if (arena.MinElo <= value && value < arena.MaxElo)
                            {
                                currentValue = index;
                            }
                            index++;
                        }
                        break;
                    }
            }

            if (context == Quest.EContext.LOCAL)
                currentValue -= initialValue;

            return currentValue;
        }

        /// <summary>
        /// Sends each goal type to a check that measures the same quantity as GetCurrentProgress
        /// and compares it through CheckValue. CHECK_QUEST_COMPLETED instead ignores the numbers
        /// and reads another quest's flag. none and unknown types never pass.
        /// </summary>
        private bool CheckGoal(string checkType, string parameter, int initialValue, int targetValue)
        {
            switch (checkType)
            {
                case "none": return false;

                case "CHECK_BUILDING_LEVEL": return CheckBuildingLevel(parameter, initialValue, targetValue);
                case "CHECK_CHARACTER_LEVEL": return CheckCharacterLevel(parameter, initialValue, targetValue);
                case "CHECK_ITEM_QUANTITY": return CheckItemQuantity(parameter, initialValue, targetValue);
                case "CHECK_PROGRESS_AMOUNT": return CheckProgress(parameter, initialValue, targetValue);
                case "CHECK_QUEST_COMPLETED": return CheckQuest(parameter);
                case "CHECK_RESOURCE_AMOUNT": return CheckResource(parameter, initialValue, targetValue);
                case "CHECK_RESOURCE_COLLECTION_AMOUNT": return CheckResourceCollection(parameter, initialValue, targetValue);
                case "CHECK_STATISTIC": return CheckStatistic(parameter, initialValue, targetValue);
                case "CHECK_ARENA_LEVEL": return CheckArenaLevel(initialValue, targetValue);

                default:
                    {
                        return false;
                    }
            }
        }

        /// <summary>
        /// Uses the same arena index as GetCurrentProgress, counted from 0, so a target of 2 with
        /// initial 0 needs the third arena in static order or a later one.
        /// </summary>
        private bool CheckArenaLevel(int initialValue, int targetValue)
        {
            int currentValue = 0;

            int value = _userController.GetElo();
            int index = 0;
            foreach (var arenaData in _gameStaticModel.Arenas)
            {
                var arena = _arenasWarehouse.Find(arenaData);
                if (arena.MinElo <= value && value < arena.MaxElo)
                {
                    currentValue = index;
                }
                index++;
            }
            return CheckValue(initialValue, currentValue, targetValue);
        }

        private bool CheckResource(string parameter, int initialValue, int targetValue)
        {
            int currentValue = _userController.GetResourceAmount(parameter);

            return CheckValue(initialValue, currentValue, targetValue);
        }

        private bool CheckResourceCollection(string parameter, int initialValue, int targetValue)
        {
            int currentValue = _progressWarehouse.Find(parameter + "_COLLECTED").Data.currentLevel;

            return CheckValue(initialValue, currentValue, targetValue);
        }

        private bool CheckProgress(string parameter, int initialValue, int targetValue)
        {
            int currentValue = _progressWarehouse.Find(parameter).Data.currentLevel;

            return CheckValue(initialValue, currentValue, targetValue);
        }

        /// <summary>
        /// Passes when the quest whose id is parameter is flagged completed; that quest must be in
        /// the warehouse, since Find's result is used directly.
        /// </summary>
        private bool CheckQuest(string parameter)
        {
            return _questsWarehouse.Find(parameter).IsCompleted;
        }

        /// <summary>
        /// Level plus 1 means a building at level 0 already counts as 1, and with several buildings
        /// of the template only the highest counts.
        /// </summary>
        private bool CheckBuildingLevel(string parameter, int initialValue, int targetValue)
        {
            int currentValue = 0;

            foreach (Building building in _buildingsWarehouse)
            {
                if (building.Template.id == parameter && building.Level + 1 > currentValue)
                    currentValue = building.Level + 1;
            }

            return CheckValue(initialValue, currentValue, targetValue);
        }

        private bool CheckCharacterLevel(string parameter, int initialValue, int targetValue)
        {
            int currentValue = 0;

            foreach (Character character in _charactersWarehouse)
            {
                if (character.Template.id == parameter && character.Level + 1 > currentValue)
                    currentValue = character.Level + 1;
            }

            return CheckValue(initialValue, currentValue, targetValue);
        }

        /// <summary>
        /// Adds 1 for each item in the warehouse whose TemplateId matches the parameter.
        /// </summary>
        private bool CheckItemQuantity(string parameter, int initialValue, int targetValue)
        {
            int currentValue = 0;

            foreach (Item item in _itemsWarehouse)
            {
                if (item.TemplateId == parameter)
                    currentValue = currentValue + 1;
            }
            return CheckValue(initialValue, currentValue, targetValue);
        }

        /// <summary>
        /// Reads the statistics system's progress value for the parameter id, as GetCurrentProgress
        /// does.
        /// </summary>
        private bool CheckStatistic(string parameter, int initialValue, int targetValue)
        {
            int currentValue = _statisticsSystem.GetProgressValue(parameter);

            return CheckValue(initialValue, currentValue, targetValue);
        }

        /// <summary>
        /// The growth since the quest started (initial 0 outside LOCAL goals) against the target,
        /// as GetCurrentProgress reports it.
        /// </summary>
        private bool CheckValue(int initialValue, int currentValue, int targetValue)
        {
            // For example, initial 3, current 5 and target 2 give a growth of 2, which meets the
            // target, while target 3 would not.
            return (currentValue - initialValue) >= targetValue;
        }
    }
}
