/*
 * Drives the market's single active quest. Init registers quests from the dynamic model into the
 * warehouse, then restores the saved quest or picks a new one. NextQuest walks the active list and
 * StartQuest copies the chosen quest's goal, statistic and prize into the persisted
 * CurrentQuestModel. UpdateQuestProgress turns the market statistic into a progress fraction and
 * display text and raises the completion listener. Claim asks the server to claim the quest, then
 * moves on and pays any money prize. GetCurrentQuestModel copies the computed progress back onto
 * the quest's data.
 */
using zaltanix.corebase;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.Warehouses;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.quests;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Model;
using UnityEngine;
using Action = System.Action;
using Zaltanix.IdleMarket.Utils;
using Zenject;

namespace Zaltanix.IdleMarket.Quests
{
    public class QuestController
    {
        private MarketSystem _marketSystem;

        [Inject]
        private IWarehouse<Quest> _questsWarehouse;

        [Inject]
        private CallFactory _callFactory;

        private MarketGameDynamicModel _gameDynamicModel;

        [Inject]
        private IGameStaticModel _gameStaticModel;

        private MarketModel _marketModel;
        private Action _onQuestCompleted;
        /// <summary>
        /// The warehouse quest object, kept alongside the saved state in _marketModel.currentQuest.
        /// It is null when no quest is active.
        /// </summary>
        private Quest _currentQuestModel;

        public void Init(MarketSystem marketSystem, MarketGameDynamicModel marketGameDynamicModel)
        {
            _gameDynamicModel = marketGameDynamicModel;
            _marketSystem = marketSystem;
            _marketModel = _marketSystem.GetModel();
            // Registering first lets the Find calls below and in NextQuest see every quest the
            // dynamic model knows.
            RefreshQuests();

            if (_marketModel.currentQuest.currentQuestId == CurrentQuestModel.NO_QUEST)
            {
                NextQuest();
            }
            else
            {
                _currentQuestModel = _questsWarehouse.Find(_marketModel.currentQuest.currentQuestId);
                // Runs before the checks below. It returns at once when the lookup failed, and
                // sets progress to 1 for a claimed quest.
                UpdateQuestProgress();

                if (_currentQuestModel != null && _currentQuestModel.IsClaimed)
                {
                    NextQuest();
                }
                else if (_currentQuestModel == null)
                {
                    NextQuest();
                }
            }
        }
        public Quest GetCurrentQuestModel()
        {
            if (_currentQuestModel == null)
            {
                return null;
            }
            // The returned quest therefore carries the latest progress and text computed here, not
            // whatever its data held before.
            LinkProgressFromLocalQuest(_currentQuestModel);
            return _currentQuestModel;
        }

        public void SetListener(Action onCompletedListener)
        {
            // Uses += so each call adds another listener. Nothing removes them.
            _onQuestCompleted += onCompletedListener;
        }

        public void Claim(System.Action<CallQuestsClaim> OnOk, System.Action<CallQuestsClaim> OnCancel)
        {
            var call = _callFactory.Create<CallQuestsClaim>();
            call.QuestGroup = QuestConstants.GAME_QUEST_GROUP;
            call.QuestId = _marketModel.currentQuest.currentQuestId;
            call.Call((rq) =>
            {
                // The claimed quest's prize, read before the next quest replaces it.
                double moneyPrize = _marketModel.currentQuest.moneyPrize;
                // Marking the quest claimed makes NextQuest skip it in the active list.
                if (_currentQuestModel != null) _currentQuestModel.IsClaimed = true;
                NextQuest();
                OnOk?.Invoke((CallQuestsClaim)rq);

                if (moneyPrize > 0)
                {
                    // Paid after OnOk has run, using the prize saved before NextQuest reset
                    // moneyPrize for the new quest.
                    _marketSystem.AddMoneyAmount(moneyPrize);
                }
            },
            (rq) =>
            {
                // A refused claim still moves to the next unclaimed, uncompleted quest. The
                // current one stays in the list if it is not claimed.
                NextQuest();
                OnCancel?.Invoke((CallQuestsClaim)rq);
            });
        }

        public void NextQuest()
        {
            RefreshQuests();
            var activeList = _gameDynamicModel.GetQuestGroup(QuestConstants.GAME_QUEST_GROUP).quests;

            foreach (var id in activeList)
            {
                var quest = _questsWarehouse.Find(id);

                // A quest whose template is missing was never registered and is passed over.
                if (quest != null && !quest.IsCompleted && !quest.IsClaimed)
                {
                    StartQuest(quest);
                    UpdateQuestProgress();
                    return;
                }
            }

            // No eligible quest is left. The saved fields in _marketModel.currentQuest keep their
            // last values.
            _currentQuestModel = null;

        }

        public bool IsCurrentQuestCompleted()
        {
            if (_currentQuestModel == null)
            {
                return false;
            }
            var model = _marketModel.currentQuest;
            // Compares the raw statistic with the objective. For DISPOSABLE quests the objective
            // already includes the start counter.
            double counter = _marketSystem.GetStatistic(model.statistic, 0);

            return counter >= model.objective;
        }

        public void UpdateQuestProgress()
        {
            if (_currentQuestModel == null)
            {
                return;
            }
            var model = _marketModel.currentQuest;

            if (_currentQuestModel.IsClaimed)
            {
                model.progress = 1;
                double visualProgres = model.VisualObjective;
                FormatVisualProgress(visualProgres, visualProgres);
                return;
            }

            double counter = _marketSystem.GetStatistic(model.statistic, 0);

            if (counter >= model.objective)
            {
                // Fires the listener only when progress moves to 1, so repeated updates of a
                // finished quest don't raise it again.
                if (model.progress != 1)
                {
                    _onQuestCompleted?.Invoke();
                }

                model.progress = 1;
                double visualProgress = model.VisualObjective;

                FormatVisualProgress(visualProgress, visualProgress);
                return;
            }

            if (model.context == Quest.EContext.ONGOING)
            {
                // Absolute progress. For example, counter 30 and objective 120 give 0.25 and the
                // text "30 /120 " plus units.
                model.progress = (counter / model.objective);
                FormatVisualProgress(counter, model.VisualObjective);
            }
            else
            {
                // Counts only the gain since the quest started. For example, startCounter 50,
                // objective 150 and counter 80 give 30/100, so 0.3.
                double visualElerated = counter - model.startCounter;
                double visualObjective = model.objective - model.startCounter;

                model.progress = visualElerated / visualObjective;
                FormatVisualProgress(visualElerated, visualObjective);

                // A statistic that dropped below its start value is clamped to 0, and one past the
                // objective is clamped to 1. The text is rewritten to match.
                if (model.progress < 0)
                {
                    model.progress = 0;
                    FormatVisualProgress(0, model.VisualObjective);
                }
                if (model.progress > 1)
                {
                    model.progress = 1;
                    FormatVisualProgress(model.VisualObjective, model.VisualObjective);
                }
            }
        }

        public void FormatVisualProgress(double current, double total)
        {
            string prefix;
            string suffix;
            // Values under one million use the short form without decimals, larger ones the short
            // form with decimals. Each value gets its own unit, and the text is built as "current
            // unit/total unit".
            var currentValue = current < 1000000 ? current.ToShortNoDecimalsUnit(out prefix) : current.ToShortUnit(out prefix);
            var totalValue = total < 1000000 ? total.ToShortNoDecimalsUnit(out suffix) : total.ToShortUnit(out suffix);
            _marketModel.currentQuest.visualProgress = currentValue + " " + prefix + "/" + totalValue + " " + suffix;
        }

        void StartQuest(Quest q)
        {
            _currentQuestModel = q;
            _marketModel.currentQuest.currentQuestId = q.Id;
            // Only the first goal and the first reward are read. Later entries are ignored.
            _marketModel.currentQuest.context = q.GoalContext[0];
            var stat = q.GetParameter(0);
            var target = q.GetTargetValueDouble(0);

            // The prize counts as money only when the reward resource is "gold". Any other reward
            // leaves moneyPrize at 0.
            if (q.GetResourceRewardId(0) == QuestConstants.MONEY_RESOURCE)
            {
                _marketModel.currentQuest.moneyPrize = q.GetResourceRewardAmount(0);
            }
            else
            {
                _marketModel.currentQuest.moneyPrize = 0;
            }

            _marketModel.currentQuest.statistic = stat;

            if (q.GoalContext[0] == Quest.EContext.DISPOSABLE)
            {
                // Shifts the objective by the current statistic. For example, stat 40 and target
                // 10 give objective 50, so only new gains count.
                _marketModel.currentQuest.startCounter = _marketSystem.GetStatistic(stat, 0);
                _marketModel.currentQuest.objective = target + _marketModel.currentQuest.startCounter;
            }
            else
            {
                _marketModel.currentQuest.startCounter = 0;
                _marketModel.currentQuest.objective = target;
            }
        }

        void RefreshQuests()
        {
            foreach (var kvp in _gameDynamicModel.GetQuests())
            {
                // Quests already registered are skipped, so repeated calls add only new entries.
                if (_questsWarehouse.Find(kvp.Key) == null)
                {
                    var questStaticModel = _gameStaticModel.GetQuest(kvp.Value.template_id);
                    // A dynamic quest whose template is missing from the static model is not
                    // registered.
                    if (questStaticModel != null)
                    {
                        var dynamicModel = kvp.Value;
                        var quest = new Quest(questStaticModel, dynamicModel);
                        _questsWarehouse.Register(kvp.Key, quest);
                    }

                }
            }
        }

        void LinkProgressFromLocalQuest(Quest quest)
        {
            if (quest != null && quest.Data != null && _marketModel != null && _marketModel.currentQuest != null)
            {
                // Writes into slot 0 only, narrowing the progress to float.
                quest.Data.progress[0] = (float)_marketModel.currentQuest.progress;
                quest.Data.visual_progress[0] = _marketModel.currentQuest.visualProgress;
            }
        }
    }
}
