/*
 * Serializable quest state whose completed and claimed flags live in UniRx ReactiveProperty fields
 * so other code can react to changes. InitSubscriptions links completion to the message bus. The
 * two Subscribe methods let callers watch either flag.
 */
using System;
using Zaltanix.Kernel;
using Zaltanix.Core.Game.Base.Model.Quests.Events;
using UniRx;

namespace Zaltanix.Core.Game.Base.Model.Quests
{
    [Serializable]
    public class QuestDynamicModel
    {
        private readonly ReactiveProperty<bool> _rxIsCompleted = new ReactiveProperty<bool>();
        private readonly ReactiveProperty<bool> _rxIsClaimed = new ReactiveProperty<bool>();

        public string id;
        public string template_id;
        public int start_time;
        public float[] progress;
        public string[] visual_progress;
        public int[] goal_start_amount;
        public bool[] goal_completed;

        /// <summary>
        /// Set on the first InitSubscriptions call, so later calls add no second bus subscription
        /// and no duplicate events.
        /// </summary>
        protected bool alreadySubscribed;

        public bool is_completed
        {
            get { return _rxIsCompleted.Value; }
            set { _rxIsCompleted.Value = value; }
        }

        public bool is_claimed
        {
            get { return _rxIsClaimed.Value; }
            set { _rxIsClaimed.Value = value; }
        }

        public void InitSubscriptions(IMessageBusGlobalSubscriber _messageBus)
        {
            if (!alreadySubscribed)
            {
                alreadySubscribed = true;

                // A ReactiveProperty sends its current value on subscribe, so an already completed
                // quest publishes EventQuestCompleted at once. Setting true again while already
                // true sends nothing, and changing back to false publishes nothing.
                _rxIsCompleted.Subscribe(newValue =>
                {
                    if (newValue)
                    {
                        _messageBus.Notify<EventQuestCompleted>(new EventQuestCompleted(id));
                    }
                });
            }
        }

        public IDisposable SubscribeToCompletion(Action<bool> onCompletion)
        {
            return _rxIsCompleted.Subscribe(onCompletion);
        }

        public IDisposable SubscribeToClaimed(Action<bool> onClaimed)
        {
            return _rxIsClaimed.Subscribe(onClaimed);
        }
    }
}
