/*
 * Analytics event for a video ad state change, named "VIDEO". Zone and ad provider are optional
 * and default to null.
 */
using UnityEngine;

namespace Zaltanix.Core.Analytics
{
    public class VideoAdEvent : IEvent
    {
        public enum VIDEO_AD_EVENT_ACTION
        {
            Printed,
            Cancelled,
            Saw,
            Available,
            NoVideos,
            MaxVideos
        }

        public readonly string Name;
        /// <summary>
        /// Unlike Name, these fields are not readonly and can be changed after construction.
        /// </summary>
        public VIDEO_AD_EVENT_ACTION action;
        public string zone;
        public string adProvider;

        public VideoAdEvent(VIDEO_AD_EVENT_ACTION newAction, string newZone = null, string newAdProvider = null)
        {
            Name = "VIDEO";
            action = newAction;
            zone = newZone;
            adProvider = newAdProvider;
        }
    }
}
