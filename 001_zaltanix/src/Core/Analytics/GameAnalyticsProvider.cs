/*
 * Routes analytics events through the AnalyticsSettings switch and then, by runtime type via
 * successive as-casts, to a handler that derives an identifier for each. Design events get a
 * colon-joined name from their categories and name, and business events get a whole-cent price and
 * a cleaned item name. Resource events get a letters-only resource ID, and video-ad events a
 * colon-separated description string. The regex helpers are public and static, so other code can
 * validate or clean resource IDs without an instance. Every path returns true except progress
 * events, which return false.
 */
using System;
using Zaltanix.Core.Analytics.Events;
using Zaltanix.Core.Game.Analytics.Events;
using Zenject;
using UnityEngine;
using ProgressEvent = Zaltanix.Core.Game.Analytics.Events.ProgressEvent;
using System.Text;
using System.Text.RegularExpressions;

namespace Zaltanix.Core.Analytics
{
    public sealed class GameAnalyticsProvider : IAnalyticsProvider
    {
        #region Private Members
        
        // No special characters allowed in resource IDs
        private static readonly Regex _regex = new Regex(@"^[a-zA-Z]+$");
        /// <summary>
        /// Matches any character that is not an ASCII letter; GenerateValidResourceId deletes each
        /// match.
        /// </summary>
        private static readonly Regex _cleanRegex = new Regex(@"[^a-zA-Z]");

        /// <summary>
        /// Must be injected before SendEvent is called, because it is read first on every call.
        /// </summary>
        [Inject]
        private AnalyticsSettings _analyticsSettings;

        #endregion
        
        #region Public Methods
        
        /// <summary>
        /// Init the analytics subsystem
        /// </summary>
        public void Initialize()
        {
        }

        /// <summary>
        /// Set the current user id
        /// </summary>
        /// <param name="userId"></param>
        public void SetUserId(string userId)
        {
        }
        
        public void SetCurrencyCode(string currencyCode)
        {
          
        }
        
        /// <summary>
        /// Pause analytics subsystem
        /// </summary>
        public void Pause()
        {
           
        }

        /// <summary>
        /// Resume analytics subsystem
        /// </summary>
        public void Resume()
        {
        }

        /// <summary>
        /// Send an analytics event
        /// </summary>
        /// <param name="analyticsEvent"></param>
        /// <returns></returns>
        public bool SendEvent(IEvent analyticsEvent)
        {
            // While analytics are off, every event reports success, including progress events,
            // which otherwise report failure.
            if (!_analyticsSettings.areAnalyticsEnabled)
            {
                return true;
            }

            DesignEvent designEvent;
            // The first successful cast wins, so this order decides which handler receives an
            // object that is an instance of several of these types.
            if ((designEvent = analyticsEvent as DesignEvent) != null)
            {
                return SendDesignEvent(designEvent);
            }

            BusinessEvent businessEvent;
            if ((businessEvent = analyticsEvent as BusinessEvent) != null)
            {
                return SendBusinessEvent(businessEvent);
            }

            ResourceEvent resourceEvent;
            if ((resourceEvent = analyticsEvent as ResourceEvent) != null)
            {
                return SendResourceEvent(resourceEvent);
            }

            ErrorEvent errorEvent;
            if ((errorEvent = analyticsEvent as ErrorEvent) != null)
            {
                // Same shortening rule as the Fabric provider: a 10000-character message ends up
                // 8191 long, and the event object itself is modified.
                if (errorEvent.Message.Length > 8192)
                {
                    errorEvent.Message = errorEvent.Message.Substring(0, 8191);
                }
                return SendErrorEvent(errorEvent);
            }

            VideoAdEvent videoAdEvent;
            if ((videoAdEvent = analyticsEvent as VideoAdEvent) != null)
            {
                return SendVideoAdEvent(videoAdEvent);
            }

            ProgressEvent progressEvent;
            if ((progressEvent = analyticsEvent as ProgressEvent) != null)
            {
                return SendProgressEvent(progressEvent);
            }
            
            MilestoneEvent milestoneEvent;
            if ((milestoneEvent = analyticsEvent as MilestoneEvent) != null)
            {
                return SendMilestoneEvent(milestoneEvent);
            }

            return true;
        }
        
        #endregion
        
        #region Private Methods

        private bool SendErrorEvent(ErrorEvent errorEvent)
        {
            return true;
        }
        
        /// <summary>
        /// Joins categories and name with colons, so categories A and B with name DESIGN give
        /// "A:B:DESIGN". The optional Value is read only when it is present.
        /// </summary>
        private bool SendDesignEvent(DesignEvent designEvent)
        {
            string eventID = GenerateDesignEventName(designEvent);
            if (designEvent.Value.HasValue)
            {
                float value = designEvent.Value.Value;
            }
            else
            {
            }

            return true;
        }

        private bool SendBusinessEvent(BusinessEvent businessEvent)
        {
			// Converts the price to whole cents by flooring, so 1.5 becomes 150 and 100.0 becomes
			// 10000.
			int cents = Mathf.FloorToInt(businessEvent.Price * 100);

			// Spaces are removed before ampersands are replaced, so "Gems & Coins" becomes
			// "Gems&Coins" and then "GemsAndCoins".
			string itemName = businessEvent.ItemId.Replace(@" ", string.Empty);
			itemName = itemName.Replace(@"&", "And");
			
            return true;
        }
        
        private bool SendResourceEvent(ResourceEvent resourceEvent)
        {
            // Cuts the resource type down to letters, so "Gold_Coins 2" becomes "GoldCoins".
            string resourceID = GenerateValidResourceId(resourceEvent.ResourceType);
            return true;
        }
        
        private bool SendVideoAdEvent(VideoAdEvent videoAdEvent)
        {
            // Builds the form action[:provider]:zone-or-Statistics:name, with the action appended
            // as its enum name. An Available event with provider P in zone Z named N gives
            // "Available:P:Z:N", while a Saw event named N gives "Saw:Statistics:N".
            StringBuilder designString = new StringBuilder();
            designString.Append(videoAdEvent.action);

            VideoAdEvent.VIDEO_AD_EVENT_ACTION action = videoAdEvent.action;
            if (action == VideoAdEvent.VIDEO_AD_EVENT_ACTION.Available)
            {
                designString.Append(":").Append(videoAdEvent.adProvider);
            }

            // Saw, NoVideos and Cancelled replace the zone with the fixed word Statistics. Every
            // other action, including Available, appends the zone.
            if (action == VideoAdEvent.VIDEO_AD_EVENT_ACTION.Saw
                || action == VideoAdEvent.VIDEO_AD_EVENT_ACTION.NoVideos
                || action == VideoAdEvent.VIDEO_AD_EVENT_ACTION.Cancelled)
            {
                designString.Append(":").Append("Statistics");
            }
            else
            {
                designString.Append(":").Append(videoAdEvent.zone);
            }

            designString.Append(":");
            designString.Append(videoAdEvent.Name);
            return true;
        }

        /// <summary>
        /// This is the only handler that reports failure.
        /// </summary>
        private bool SendProgressEvent(ProgressEvent progressEvent)
        {
            return false;
        }

        private bool SendMilestoneEvent(MilestoneEvent milestoneEvent)
        {
            return true;
        }
        
        private string GenerateDesignEventName(DesignEvent designEvent)
        {
            StringBuilder designString = new StringBuilder();
            // A null category list yields just the name. Each category is followed by a colon, so
            // the name always comes last with no separator after it.
            if (designEvent.Categories != null)
            {
                foreach (string category in designEvent.Categories)
                {
                    designString.Append(category);
                    designString.Append(":");
                }
            }

            designString.Append(designEvent.Name);
            return designString.ToString();
        }
        
        /// <summary>
        /// Uses the same colon-joined scheme as GenerateDesignEventName, applied to the milestone's
        /// lowercase categories and name fields.
        /// </summary>
        private static string GenerateMilestoneEventName(MilestoneEvent milestoneEvent)
        {
            StringBuilder designString = new StringBuilder();
            if (milestoneEvent.categories != null)
            {
                foreach (string category in milestoneEvent.categories)
                {
                    designString.Append(category);
                    designString.Append(":");
                }
            }

            designString.Append(milestoneEvent.name);
            return designString.ToString();
        }
        
        /// <summary>
        /// Returns whether the provided resource ID is valid
        /// </summary>
        public static bool IsValidResourceId(string resourceId)
        {
            // True when the ID is made of ASCII letters only.
            return _regex.IsMatch(resourceId);
        }

        /// <summary>
        /// Generates a valid resource ID from the provided string
        /// </summary>
        /// <param name="resourceId"></param>
        /// <returns></returns>
        public static string GenerateValidResourceId(string resourceId)
        {
            // Deletes every non-letter, so the result passes IsValidResourceId unless nothing is
            // left. For example, "123" becomes an empty string, which the letters-only pattern
            // rejects because it needs at least one letter.
            return _cleanRegex.Replace(resourceId, "");
        }
        
        #endregion
    }
}
