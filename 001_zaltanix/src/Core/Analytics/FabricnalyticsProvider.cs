/*
 * Receives analytics events and dispatches each one by its runtime type to a private handler. When
 * analytics are turned off in the injected AnalyticsSettings, it returns success immediately
 * instead. The handlers copy event fields into string-keyed property maps, shortening long text,
 * and report true. The lifecycle and identity methods have empty bodies. SendEvent's only
 * dependency is therefore _analyticsSettings, which Zenject must inject before the first call.
 */
using System.Collections.Generic;
using Zaltanix.Core.Analytics.Events;
using Zenject;

namespace Zaltanix.Core.Analytics
{
    public sealed class FabricnalyticsProvider : IAnalyticsProvider
    {
        /// <summary>
        /// Read at the start of every SendEvent call; when the flag is off, every event becomes an
        /// immediate success.
        /// </summary>
        [Inject]
        private AnalyticsSettings _analyticsSettings;

        #region Public Methods

        /// <summary>
        /// Init the analytics subsystem
        /// </summary>
        public void Initialize()
        {
            
        }

        /// <summary>
        /// The provider must pause its activity and return to the initialized state
        /// </summary>
        public void Pause()
        {
           
        }

        /// <summary>
        /// The provider must to resume its activity
        /// </summary>
        public void Resume()
        {
    
        }

        /// <summary>
        /// Send an event 
        /// </summary>
        /// <param name="analyticsEvent"></param>
        /// <returns></returns>
        public bool SendEvent(IEvent analyticsEvent)
        {
            // A disabled provider still reports true, so callers cannot tell a skipped event from
            // a handled one.
            if (!_analyticsSettings.areAnalyticsEnabled)
            {
                return true;
            }

            // The checks run in this order and the first matching type wins. An event of none of
            // these types falls through to the final return true.
            if (analyticsEvent is ErrorEvent)
            {
               
                ErrorEvent errorEvent = analyticsEvent as ErrorEvent;
                // Messages longer than 8192 characters are cut to their first 8191. For example, a
                // 10000-character message ends up 8191 long, while one of exactly 8192 is left
                // unchanged. The event object itself is changed, so the caller sees the shortened
                // message afterwards.
                if (errorEvent.Message.Length > 8192)
                {
                    errorEvent.Message = errorEvent.Message.Substring(0, 8191);
                }
                return SendErrorEvent(errorEvent);
            }

            if (analyticsEvent is VideoAdEvent)
            {
                VideoAdEvent videoAdEvent = analyticsEvent as VideoAdEvent;
                return SendVideoAdEvent(videoAdEvent);
            }

            if (analyticsEvent is BusinessEvent)
            {
                return SendBusinessEvent(analyticsEvent as BusinessEvent);
            }
            
            
            if (analyticsEvent is DesignEvent)
            {
                DesignEvent designEvent = analyticsEvent as DesignEvent;
                return SendDesignEvent(designEvent);
            }
            
            if (analyticsEvent is ResourceEvent)
            {
                return SendResourceEvent(analyticsEvent as ResourceEvent);
            }
            
             
            if (analyticsEvent is LevelAchievedEvent)
            {
                return SendLevelAchievedEvent(analyticsEvent as LevelAchievedEvent);
            }

            if (analyticsEvent is CompleteRegistrationEvent)
            {
                return SendCompleteRegistrationEvent(analyticsEvent as CompleteRegistrationEvent);
            }
            
             
            if (analyticsEvent is TutorialCompletionEvent)
            {
                return SendTutorialCompletionEventEvent(analyticsEvent as TutorialCompletionEvent);
            }
            
             
            if (analyticsEvent is CheckoutInitiatedEvent)
            {
                SendCheckoutInitiatedEvent(analyticsEvent as CheckoutInitiatedEvent);
            }
            
             
            if (analyticsEvent is RateEvent)
            {
                return SendRateEvent(analyticsEvent as RateEvent);
            }
            
             
            if (analyticsEvent is AchievementUnlockedEvent)
            {
                return SendAchievementUnlockedEvent(analyticsEvent as AchievementUnlockedEvent);
            }
            
            // Unrecognised event types count as success.
            return true;
        }

        public void SetCurrencyCode(string currencyCode)
        {
        }

        /// <summary>
        /// Set the current user id
        /// </summary>
        /// <param name="userId"></param>
        public void SetUserId(string userId)
        {
        }
        
        #endregion
        
        #region Private Methods
        
        /// <summary>
        /// Stores the severity as its enum name next to the already-shortened message, then reports
        /// success.
        /// </summary>
        private bool SendErrorEvent(ErrorEvent errorEvent)
        {
            // Create the dictionary
            Dictionary<string, object> properties = new Dictionary< string, object>()
            {
                {"severity", errorEvent.Severity.ToString()  },
                {"message", errorEvent.Message}
            };
            
            return true;
        }
        
        /// <summary>
        /// The ad action is stored as its enum name, next to the zone and the provider string.
        /// </summary>
        private bool SendVideoAdEvent(VideoAdEvent videoAdEvent)
        {
            Dictionary<string, object> properties = new Dictionary<string, object>()
            {
                {"action", videoAdEvent.action.ToString()  },
                {"zone", videoAdEvent.zone},
                {"ad provider", videoAdEvent.adProvider}
            };
            
            return true;
        }
        
        
        /// <summary>
        /// Reports success without reading any field of the business event; the level, registration
        /// and tutorial handlers below do the same.
        /// </summary>
        private bool SendBusinessEvent(BusinessEvent businessEvent)
        {
            return true;
        }
        
        
        /// <summary>
        /// Builds properties from the event's string parameters, dropping null values and cutting
        /// longer strings to 100 characters. For example, parameters {"a": a 150-character string,
        /// "b": null} with Value 10 yield {"a": its first 100 characters, "value": 10}.
        /// </summary>
        private bool SendDesignEvent(DesignEvent designEvent)
        {
         
            string mainCategory = designEvent.Name;
            float? value = designEvent.Value;
            Dictionary<string, object> properties = new Dictionary<string, object>();
            if (designEvent.Parameters != null)
            {
                foreach (string key in designEvent.Parameters.Keys)
                {
                    // A null value is skipped entirely rather than stored, so its key never
                    // appears in the map.
                    if (designEvent.Parameters[key] != null)
                    {
                        string s = designEvent.Parameters[key];
                        if (s.Length > 100)
                        {
                            s = s.Substring(0, 100);
                        }
                        properties.Add(key, s);
                    }
                }

                // Value is added under "value" only when Parameters exists and has no key of that
                // name, so a caller-supplied "value" parameter takes precedence. When Parameters
                // is null, no value is recorded at all.
                if (properties != null && !properties.ContainsKey("value"))
                {
                    properties.Add("value", designEvent.Value);
                }
            }
            
            if (properties != null )
            {
            }
            
            return true;
        }
        
        /// <summary>
        /// The operation type becomes its enum name under "flow"; the resource type, amount and
        /// item fields are copied as they are.
        /// </summary>
        private bool SendResourceEvent(ResourceEvent resourceEvent)
        {
            Dictionary<string, object> properties = new Dictionary<string, object>()
            {
                {"flow", resourceEvent.OperationType.ToString()  },
                {"type", resourceEvent.ResourceType},
                {"amount", resourceEvent.ResourceAmount},
                {"item type", resourceEvent.ItemType},
                {"item id", resourceEvent.ItemId},
            };
            return true;
        }
        
        private bool SendLevelAchievedEvent(LevelAchievedEvent levelAchievedEvent)
        {
            return true;
        }

        private bool SendCompleteRegistrationEvent(CompleteRegistrationEvent completeRegistrationEvent)
        {
            return true;
        }
        
        private bool SendTutorialCompletionEventEvent(TutorialCompletionEvent tutorialCompletionEvent)
        {
            return true;
        }
        
        private bool SendCheckoutInitiatedEvent(CheckoutInitiatedEvent checkoutInitiatedEvent)
        {
            // The payment-info flag is stored as the integer 1 or 0 rather than as a boolean.
            Dictionary<string, object> properties = new Dictionary<string, object>()
            {
                {"content type", checkoutInitiatedEvent.itemType  },
                {"item id", checkoutInitiatedEvent.itemId},
                {"payment info available", checkoutInitiatedEvent.isPaymentInfoAvailable ? 1 : 0}
            };
       
            return true;
        }
        
        private bool SendRateEvent(RateEvent rateEvent)
        {
            // Only the maximum rating value is recorded for a rate event.
            Dictionary<string, object> properties = new Dictionary<string, object>()
            {
                {"max rating value", rateEvent.maxRatingValue},
            };
            
            return true;
        }

        
        private bool SendAchievementUnlockedEvent(AchievementUnlockedEvent achievementUnlockedEvent)
        {
            // Only the achievement description is recorded.
            Dictionary<string, object> properties = new Dictionary<string, object>()
            {
                {"description", achievementUnlockedEvent.description}
            };
            
            return true;
        }
        
        #endregion
    }
}
