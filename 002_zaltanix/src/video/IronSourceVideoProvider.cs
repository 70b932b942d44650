using Zenject;
using zaltanix.video.events;
using zaltanix.corebase.user;
using Zaltanix.Core.Analytics;
using Zaltanix.Messaging;
using UnityEngine;

namespace zaltanix.video
{
    /// <summary>
    /// Rewarded video and offerwall provider backed by the ironSource SDK. SDK callbacks are turned
    /// into analytics, message bus events and the callbacks that VideoAdSystem supplies.
    /// </summary>
    public class IronSourceVideoProvider : VideoAdProvider
    {
        public override bool IsVideoAvailable
        {
            get
            {
                // The availability callback and the live SDK query are ORed, so a stale true from
                // the callback still counts as available. ShowVideo relies on this check.
                return _isVideoAvailable || IronSource.Agent.isRewardedVideoAvailable();
            }
            protected set
            {
                _isVideoAvailable = value;
            }
        }
        #region variables
        [Inject] private IronSourceSettings _settings;
        [Inject(Id = "localplayer")] private UserModel _userModel;
        [Inject] private IAnalyticsProvider _analyticsProvider;
        [Inject] private IMessageBus _messageBus;
        #endregion

        #region extern variables
        private bool _isVideoAvailable;
        private bool _isVideoRewarded;
        #endregion

        public override string UserId
        {
            set
            {
                IronSource.Agent.setUserId(value);
            }
        }

        public override void PreloadVideo()
        {
            //IronSource rewarded videos are not preloadable
            UnityEngine.Debug.Log("#Video# IronSource preloading video. IronSource does not preload rewarded videos.");
        }

        public override bool ShowVideo()
        {
            if (IsVideoAvailable == false)
            {
                OnError(EError.VideoNotLoaded);
                return false;
            }
            // Reset before every show, because the closed callback reports this flag as the reward
            // result for the ad that just played.
            _isVideoRewarded = false;
            ShowVideoInternal();
            return true;
        }

        private void ShowVideoInternal()
        {
            IronSource.Agent.showRewardedVideo();
        }

        #region initialization
        public override void Initialize()
        {
            UnityEngine.Debug.Log("#Video# IronSource initializing...");
            // Must be set before VideoAdSystem matches providers against the server order, or this
            // provider never matches.
            AdProvider = EProvider.IronSource;

            //Add EVENTS delegate methods
            IronSourceEvents.onRewardedVideoAdStartedEvent += OnRewardedVideoAdStarted;
            // Every handler added here has a matching removal in Dispose. Keep the two lists in
            // step, or events reach a disposed instance or arrive twice.
            IronSourceEvents.onRewardedVideoAdEndedEvent += OnRewardedVideoEnded;
            IronSourceEvents.onRewardedVideoAdShowFailedEvent += OnRewardedVideoAdFailed;
            IronSourceEvents.onRewardedVideoAdOpenedEvent += OnRewardedVideoAdOpened;
            IronSourceEvents.onRewardedVideoAdClosedEvent += OnRewardedVideoAdClosed;
            IronSourceEvents.onRewardedVideoAdRewardedEvent += OnRewardedVideoRewarded;
            IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += OnRewardedVideoAvailabilityChanged;

            IronSourceEvents.onOfferwallClosedEvent += OfferwallClosedEvent;
            IronSourceEvents.onOfferwallOpenedEvent += OfferwallOpenedEvent;

            // Enable callbacks only needed before Init is called - we cannot use the IsInitialized
            // value because it may be called even after an init was called
            IronSourceConfig.Instance.setClientSideCallbacks(true);

            // Runs before init so adapter debugging is on when the SDK starts. It only has an
            // effect in debug builds.
            CheckIntegration();

            //Set userId
            IronSource.Agent.setUserId(_userModel.Id);

            //Initialize IronSource SDK
            IronSource.Agent.init(_settings.gameId);

            //Optional: notify how the current state of network connectivity on the device
            //You can notify the network state before init, it will pass the data after init
            IronSource.Agent.shouldTrackNetworkState(true);

            //gdpr - true: regulation params,false: no regulation params
            IronSource.Agent.setConsent(true);

            UnityEngine.Debug.Log("#Video# IronSource initialization DONE.");
        }
        #endregion

        private void OfferwallOpenedEvent()
        {
            OnOfferwallOpened?.Invoke();
        }

        private void OfferwallClosedEvent()
        {
            UnityEngine.Debug.Log("#video# native offerwall closed");
            OnOfferwallClosed?.Invoke();
        }

        #region dispose
        public override void Dispose()
        {
			UnityEngine.Debug.Log("#Video# Disposing of IronSource...");
			
            IronSourceEvents.onRewardedVideoAdStartedEvent -= OnRewardedVideoAdStarted;
            IronSourceEvents.onRewardedVideoAdEndedEvent -= OnRewardedVideoEnded;
            IronSourceEvents.onRewardedVideoAdShowFailedEvent -= OnRewardedVideoAdFailed;
            IronSourceEvents.onRewardedVideoAdOpenedEvent -= OnRewardedVideoAdOpened;
            IronSourceEvents.onRewardedVideoAdClosedEvent -= OnRewardedVideoAdClosed;
            IronSourceEvents.onRewardedVideoAdRewardedEvent -= OnRewardedVideoRewarded;
            IronSourceEvents.onRewardedVideoAvailabilityChangedEvent -= OnRewardedVideoAvailabilityChanged;

            IronSourceEvents.onOfferwallClosedEvent -= OfferwallClosedEvent;
            IronSourceEvents.onOfferwallOpenedEvent -= OfferwallOpenedEvent;

            UnityEngine.Debug.Log("#Video# Disposing of IronSource DONE.");
			
        }
        #endregion

        #region debug
        public void CheckIntegration()
        {
            if (Debug.isDebugBuild)
            {
                UnityEngine.Debug.Log("#Video# Checking IronSource integration...");
                IronSource.Agent.setAdaptersDebug(true);
                IronSource.Agent.validateIntegration();
                UnityEngine.Debug.Log("#Video# Checking IronSource integration DONE.");
            }
        }
        #endregion

        #region offerwall
        /**
            * This method is required to show an offerwall
            * There are two options: 
            * 1. If offerwall is availabe it will show the offerwall 
            * 2. If offerwall is not availabe it will load the offerwall
            * and show it once offerwall is available
            */
        public override bool ShowOfferWall()
        {
            // The SDK may load the offerwall now and show it later, so the result is whether it
            // was available right after the request, not whether it opened.
            IronSource.Agent.showOfferwall();
            return IronSource.Agent.isOfferwallAvailable();
        }

        public override bool IsOfferwallAvailable()
        {
            return IronSource.Agent.isOfferwallAvailable();
        }
        #endregion

        /// <summary>
        /// Unity message. The SDK needs pause and resume forwarded to it.
        /// </summary>
        private void OnApplicationPause(bool isPaused)
        {
			UnityEngine.Debug.Log("#Video# Communicating IronSource application paused: " + isPaused);
            IronSource.Agent.onApplicationPause(isPaused);
        }

        #region rewarded video.callbacks
        //Invoked when the rewarded video starts playing.
        void OnRewardedVideoAdStarted()
        {
            var analyticsParameters = new string[3] { "Video", "IronSource", "Rewarded Video" };
            var designEvent = new DesignEvent("Started", null, analyticsParameters);
            _analyticsProvider.SendEvent(designEvent);

            _messageBus.Notify(new StartedVideo(analyticsParameters[0]));
            UnityEngine.Debug.Log("#Video# IronSource Rewarded video started playback.");
        }

        //Invoked when the rewarded video finishes playing.
        private void OnRewardedVideoEnded()
        {
            var analyticsParameters = new string[3] { "Video", "IronSource", "Rewarded Video" };
            var designEvent = new DesignEvent("Ended", null, analyticsParameters);
            _analyticsProvider.SendEvent(designEvent);

            _messageBus.Notify(new EndedVideo());
            UnityEngine.Debug.Log("#Video# IronSource Rewarded video finished playback.");
        }

        //Note: the events below are not available for all supported rewarded ad networks.
        //Check which events are available per ad network you choose to include in your build.
        //We recommend only using events which register to ALL ad networks you include in your build.
        void OnRewardedVideoRewarded(IronSourcePlacement placement)
        {
            var analyticsParameters = new string[3] { "Video", "IronSource", "Rewarded Video" };
            var designEvent = new DesignEvent("Rewarded", null, analyticsParameters);
            _analyticsProvider.SendEvent(designEvent);

            _messageBus.Notify(new RewardedVideo());
            UnityEngine.Debug.Log("#Video# IronSource Rewarded video rewarded");
            _isVideoRewarded = true;
        }

        //Invoked when the rewarded video ad view has opened.
        void OnRewardedVideoAdOpened()
        {
            var analyticsParameters = new string[3] { "Video", "IronSource", "Rewarded Video" };
            var designEvent = new DesignEvent("Opened", null, analyticsParameters);
            _analyticsProvider.SendEvent(designEvent);

            // Sends StartedVideo with "Rewarded Video", while the started callback sends "Video",
            // so listeners can tell the two apart.
            _messageBus.Notify(new StartedVideo(analyticsParameters[2]));
            UnityEngine.Debug.Log("#Video# IronSource Rewarded video opened and obtained app focus.");
        }

        //Invoked when the rewarded video ad is closed.
        void OnRewardedVideoAdClosed()
        {
            var analyticsParameters = new string[3] { "Video", "IronSource", "Rewarded Video" };
            var designEvent = new DesignEvent("Closed", null, analyticsParameters);
            _messageBus.Notify(new ClosedVideo(analyticsParameters[2]));
            _analyticsProvider.SendEvent(designEvent);

            UnityEngine.Debug.Log("#Video# IronSource Rewarded video closed and game obtained app focus.");

            // The reward flag is read on close. If the rewarded callback arrives after close, this
            // reports false.
            OnVideoFinishedAction?.Invoke(AdProvider.ToString(), _isVideoRewarded);
        }

        //Invoked when the rewarded video availability changes.
        void OnRewardedVideoAvailabilityChanged(bool available)
        {
            //Change the in-app 'Traffic Driver' state according to availability.
            _isVideoAvailable = available;

            if (available)
            {
                // The category here is "Videos", not "Video". Analytics dashboards see it under
                // that name.
                var analyticsParameters = new string[3] { "Videos", "IronSource", "Rewarded Video" };
                var designEvent = new DesignEvent("Received", null, analyticsParameters);
                _analyticsProvider.SendEvent(designEvent);

                UnityEngine.Debug.Log("#Video# IronSource new rewarded video available.");

                OnVideoReceivedAction?.Invoke();
            }
            else
            {
                UnityEngine.Debug.Log("#Video# IronSource NO rewarded video received.");

                OnVideoNotReceivedAction?.Invoke();
            }
        }


        #endregion

        #region errors
        //Invoked when the Rewarded Video failed to show
        //@param description - string - contains information about the failure.
        void OnRewardedVideoAdFailed(IronSourceError error)
        {
            // The SDK error code is cast straight to EError. A code with no matching member still
            // converts and prints as its number.
            OnError(ConvertToError(error.getErrorCode()));
        }

        /// <summary>
        /// Also used when ShowVideo finds no ad. Both paths end in OnVideoPlaybackFailed, which
        /// leads VideoAdSystem to preload again.
        /// </summary>
        private void OnError(EError error)
        {
            var analyticsParameters = new string[4] { "Video", "IronSource", "Rewarded Video", "Failed" };
            var designEvent = new DesignEvent(error.ToString(), null, analyticsParameters);
            _messageBus.Notify(new FailedVideo());
            _analyticsProvider.SendEvent(designEvent);

            UnityEngine.Debug.Log("#Video# IronSource Rewarded video failed with error " + error);
            OnVideoPlaybackFailed?.Invoke();
        }

        private static EError ConvertToError(int errorCode)
        {
            return (EError)errorCode;
        }
        #endregion
    }
}
