/*
 * Fans analytics calls out to two injected providers, the game provider and the editor provider,
 * and subscribes to the message bus so that returning from background resumes analytics.
 * Initialize, SetUserId, SetCurrencyCode, Pause and Resume are forwarded to both providers, while
 * SendEvent routes events only to the game provider. Milestone events pass through a guard that
 * uses a flag stored on the event object itself to refuse a second send. Initialize must run after
 * injection, since it uses the injected providers and message bus.
 */
using System.Linq;
using Zaltanix.Analytics.Settings;
using Zaltanix.Core.Analytics.Events;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Messaging;
using Game.Scripts.Events;
using UnityEngine;
using Zenject;

namespace Zaltanix.Core.Analytics
{
    public class AnalyticsController : IAnalyticsProvider
    {
        [Inject] private EditorAnalyticsProvider _editorAnalyticsProvider;
        [Inject] private AnalyticsSettings _analyticsSettings;
        [Inject] public GameAnalyticsProvider GameAnalytics  { get; private set; }
        [Inject] protected IMessageBus MessageBus { get; private set; }
        
        public virtual void Initialize()
        {
            GameAnalytics.Initialize();
            _editorAnalyticsProvider.Initialize();
            
            // The handler calls the virtual Resume, so a subclass override of Resume also runs
            // when the game returns from background.
            MessageBus.Subscribe<GameReturnsFromBackgroundEvent>(OnGameReturnsFromBackground);
            MessageBus.Subscribe<GameGoesToBackgroundEvent>(OnGameGoesToBackground);
        }

        public void SetUserId(string userId) 
        {
            GameAnalytics.SetUserId(userId);
            _editorAnalyticsProvider.SetUserId(userId);
        }

        public void SetCurrencyCode(string currencyCode)
        {
            GameAnalytics.SetCurrencyCode(currencyCode);
            _editorAnalyticsProvider.SetCurrencyCode(currencyCode);
        }

        public void Pause()
        {
            Debug.Log("#Analytics# Pausing analytics while the game is on the background.");
            GameAnalytics.Pause();
            _editorAnalyticsProvider.Pause();
        }

        public virtual void Resume()
        {
            Debug.Log("#Analytics# Resuming analytics after coming from background.");
            GameAnalytics.Resume();
            _editorAnalyticsProvider.Resume();
        }
        
        public virtual bool SendEvent(IEvent analyticsEvent)
        {
            bool success = true;
            
            // Milestones are split off so the duplicate check applies; every other event type goes
            // straight to the game provider.
            if (analyticsEvent is MilestoneEvent milestoneEvent)
            {
                success = TrySendMilestoneEvent(milestoneEvent);
            }
            else
            {
                success = GameAnalytics.SendEvent(analyticsEvent);
            }
                
            return success;
        }

        private bool TrySendMilestoneEvent(MilestoneEvent milestoneEvent)
        {
            // The flag lives on the event instance, so reusing one MilestoneEvent object blocks a
            // repeat, while a fresh instance with the same id is not blocked here.
            if (milestoneEvent.HasBeenSentBefore)
            {
                Debug.LogWarning($"#Analytics# Milestones analytic {milestoneEvent.id} has been sent before. Ignoring send operation.");
                return false;
            }

            var success = true;
            success = GameAnalytics.SendEvent(milestoneEvent) && success;
            milestoneEvent.HasBeenSentBefore = true;
            return true;
        }

        public bool SendEventToFacebook(IEvent analyticsEvent)
        {
            return true;
        }
        
        public bool SendEventToAppsFlyer(IEvent analyticsEvent)
        {
            return true;
        }
        
        private void OnGameReturnsFromBackground(IMessageBusEvent eventData)
        {
            Resume();
        }

        private void OnGameGoesToBackground(IMessageBusEvent eventData)
        {
        }
    }
}
