/*
 * Stands in as an analytics provider that sends nothing and instead writes each supported event to
 * the Unity console, while its lifecycle methods do nothing. The public SendEvent tests the
 * runtime type of the event against six event classes in turn and hands it to a private overload
 * that formats a log message and returns true. An event matching none of them is not logged and
 * yields false.
 */
using Zaltanix.Core.Analytics.Events;
using Zaltanix.Core.Game.Analytics.Events;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using UnityEngine;
using UnityEngine.Analytics;
using GameEvent = Zaltanix.Core.Analytics.Events.GameEvent;
using ProgressEvent = Zaltanix.Core.Game.Analytics.Events.ProgressEvent;

namespace Zaltanix.Core.Analytics
{
    public class EditorAnalyticsProvider : IAnalyticsProvider
    {
        public void Initialize() { }
        public void SetUserId(string userId){}
        public void SetCurrencyCode(string currencyCode){}
        public void Pause() { }
        public void Resume() { }

        public bool SendEvent(IEvent analyticsEvent)
        {
            if (analyticsEvent is DesignEvent designEvent)
            {
                // Because designEvent has the static type DesignEvent, overload resolution picks
                // the private DesignEvent overload rather than recursing into this method; the
                // same holds for each branch below.
                return SendEvent(designEvent);
            }
            
            if (analyticsEvent is ResourceEvent resourceEvent)
            {
                return SendEvent(resourceEvent);
            }
            
            if (analyticsEvent is ErrorEvent error)
            {
                return SendEvent(error);
            }
            
            if (analyticsEvent is BusinessEvent business)
            {
                return SendEvent(business);
            }
            
            if (analyticsEvent is ProgressEvent progress)
            {
                return SendEvent(progress);
            }
            
            if (analyticsEvent is MilestoneEvent milestone)
            {
                return SendEvent(milestone);
            }
            return false;
        }

        private bool SendEvent(MilestoneEvent milestoneEvent)
        {
            var eventString = $"{milestoneEvent.id}";
            Debug.Log($"#Analytics# Milestone -> {eventString}");
            return true;
        }

        private bool SendEvent(DesignEvent designEvent)
        {
            // Without categories only the name is shown; with them, the categories rendered by
            // ToReadableString with a "/" separator come before the name, and each parameter and a
            // non-null value follow on lines of their own.
            var debugString = $"#Analytics#Design -> {(designEvent.Categories == null ? designEvent.Name : $"{designEvent.Categories.ToReadableString("/")}/{designEvent.Name}")}";
            if (designEvent.Parameters != null)
            {
                foreach (var keyValuePair in designEvent.Parameters)
                {
                    debugString += $"\n{keyValuePair.Key}:{keyValuePair.Value}";
                }
            }
            if (designEvent.Value != null)
            {
                debugString += "\n"+designEvent.Value;
            }
                
            Debug.Log(debugString);
            return true;
        }

        private bool SendEvent(ResourceEvent resourceEvent)
        {
            // Income is shown as "+" and every other operation type as "-", so an Income of 50
            // Gold in item Shop of type Store logs "+50 Gold in Shop (Store)".
            var operation = resourceEvent.OperationType == ResourceEvent.EType.Income ? "+" : "-";
            
            Debug.Log($"#Analytics#Resource -> {operation}{resourceEvent.ResourceAmount} {resourceEvent.ResourceType} in {resourceEvent.ItemId} ({resourceEvent.ItemType})");
            return true;
        }

        private bool SendEvent(ErrorEvent errorEvent)
        {
            Debug.LogError($"#Analytics#Error -> {errorEvent.Name}: {errorEvent.Message}");
            return true;
        }
        
        private bool SendEvent(BusinessEvent businessEvent)
        {
            Debug.Log($"#Analytics#Business -> Purchased {businessEvent.ItemId} ({businessEvent.ItemType}) for {businessEvent.PriceString} ");
            return true;
        }
        
        private bool SendEvent(ProgressEvent progressEvent)
        {
            var debugString = $"#Analytics#Progress -> {progressEvent.status} - {progressEvent.world}";
            // World is always shown, level and phase only when their flags are set, and N0 groups
            // the score's digits by the current culture, so 12345 logs as 12,345 under en-US.
            if (progressEvent.HasLevel)
            {
                debugString += $"/{progressEvent.level}";   
            }
            if (progressEvent.HasPhase)
            {
                debugString += $"/{progressEvent.phase}";   
            }
            debugString += $" with score {progressEvent.score:N0}";
            Debug.Log(debugString);
            return true;
        }
    }
}
