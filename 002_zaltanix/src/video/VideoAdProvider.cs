using System;
using UnityEngine;
using Zenject;

namespace zaltanix.video
{
    /// <summary>
    /// Base for the ad network providers. VideoAdSystem drives instances through these members and
    /// receives results only through the callbacks set in SetCallbacks.
    /// </summary>
    public abstract class VideoAdProvider : MonoBehaviour, IVideoAdProvider, IInitializable, IDisposable
    {

        /// <summary>
        /// Sets the user id used by this provider
        /// </summary>
        public abstract string UserId { set; }

        /// <summary>
        /// Defines whether a new ad is ready to be shown or not
        /// </summary>
        public abstract bool IsVideoAvailable { get; protected set; }

        /// <summary>
        /// Initializes the provider
        /// </summary>
        public abstract void Initialize();

        /// <summary>
        /// Disposes of resources if needed
        /// </summary>
        public abstract void Dispose();

        /// <summary>
        /// Loads a new ad and notifies whether is ready to be shown or not
        /// </summary>
        public abstract void PreloadVideo();

        /// <summary>
        /// Plays the available ad as soon as possible
        /// </summary>
        public abstract bool ShowVideo();

        /// <summary>
        /// Shows the offerwall and returns whether it is available
        /// </summary>
        public abstract bool ShowOfferWall();

        public abstract bool IsOfferwallAvailable();

        /// <summary>
        /// Defines the video ad provider being used
        /// </summary>
        public EProvider AdProvider { get; protected set; }


        #region variables
        //A new video is ready to be shown
        protected Action OnVideoReceivedAction;

        //No video ads were found to show
        protected Action OnVideoNotReceivedAction;

        //Video was played and MAY or MAY NOT be rewarded depending on the bool flag
        protected Action<string, bool> OnVideoFinishedAction;

        //Video was closed by player and NOT rewarded
        protected Action OnVideoCanceledAction;

        //Video failed to open
        protected Action OnVideoPlaybackFailed;

        //Offerwall opened
        protected Action OnOfferwallOpened;

        //Offerwall closed
        protected Action OnOfferwallClosed;
        #endregion

        /// <summary>
        /// Each call replaces all seven callbacks. It must run before Initialize so that SDK events
        /// raised during init reach the system.
        /// </summary>
        public void SetCallbacks(Action adReceivedCallback, Action adNotReceivedCallback, Action<string, bool> adFinishedCallback,
        Action adDismissedCallback, Action adFailedToRenderCallback, Action offerwallOpenedCallback, Action offerwallClosedCallback)
        {
            OnVideoReceivedAction = adReceivedCallback;
            OnVideoNotReceivedAction = adNotReceivedCallback;
            OnVideoFinishedAction = adFinishedCallback;
            OnVideoCanceledAction = adDismissedCallback;
            OnVideoPlaybackFailed = adFailedToRenderCallback;
            OnOfferwallOpened = offerwallOpenedCallback;
            OnOfferwallClosed = offerwallClosedCallback;
        }
    }
}
