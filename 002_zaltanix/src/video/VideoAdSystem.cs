/*
 * Chooses among the attached ad providers to preload and show rewarded videos and offerwalls, and
 * enforces a daily viewing cap kept in PlayerPrefs. Initialize must run first. It resets the daily
 * count on a new server day, builds the provider order from config and gives each non-null
 * provider the same private callbacks. PreloadVideo and ShowVideo only start provider work.
 * Results come back through those callbacks, which clear _showingVideo, update counts and
 * analytics, re-enable the inactivity restart and forward the outcome to the pending caller
 * callback.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using zaltanix.corebase;
using Zenject;
using zaltanix.coreserver.controllers;
using zaltanix.kernel;
using Zaltanix.Core.Analytics;
using zaltanix.corebase.user;
using Zaltanix.Messaging;
using Zaltanix.Core.Game.Events;
using Zaltanix.Core.Game.Utils.ExtensionMethods;

namespace zaltanix.video
{
    /// <summary>
    /// Manages the installed video ad providers and controls 
    /// weither a video should be shown or not. 
    /// 
    /// Keep in mind some video providers alse provide an offerwall.
    /// </summary>
    public class VideoAdSystem : MonoBehaviour
    {
        #region variables
        [Inject(Id = "localplayer")] private UserModel _userModel;
        [Inject] IGameStaticModel _gameStaticModel;
        [Inject] ServerTimeController _serverTime;
        [Inject] IAnalyticsProvider _analyticsProvider;
        [Inject] protected RestartManager restartManager;
        [Inject] private IMessageBus _messageBus;
        private const string KEY_WATCHED_VIDEOS = "VIDEO/WATCHED_VIDEOS_TODAY";
        private const string KEY_LAST_WATCHED_VIDEOS_RESET_DATE = "VideoAdSystem_lastWatchedVideosResetDate";


        /// <summary>
        /// Pending callback for the current preload. Both reply handlers invoke it and set it to
        /// null, so it fires at most once.
        /// </summary>
        private Action<bool> _onVideoReceivedAction;
        /// <summary>
        /// Callback for the video being shown. It stays set after being invoked until the next
        /// ShowVideo replaces it.
        /// </summary>
        private Action<bool> _onVideoShownAction;
        private Action _onOferwallOpenedAction;
        private Action _onOferwallClosedAction;
        /// <summary>
        /// Counts provider replies since the last PreloadVideo and is compared with
        /// adProviders.Length to tell when every provider has answered.
        /// </summary>
        private int _adProviderReplies = 0;
        /// <summary>
        /// Ensures each preload round sends at most one Available or NoVideos analytics event.
        /// </summary>
        private bool _adProviderTracked = false;
        private string _context;
        /// <summary>
        /// Set by ShowVideo and cleared by the reply callbacks. It blocks a second ShowVideo
        /// meanwhile.
        /// </summary>
        private bool _showingVideo;
        /// <summary>
        /// Provider ids parsed from config in priority order. This is null until Initialize runs
        /// and empty when nothing in the config parses.
        /// </summary>
        private EProvider[] _adProvidersOrder;
        #endregion

        #region public properties
        /// <summary>
        /// Assigned on the component. Their array order is the fallback when no server order
        /// exists.
        /// </summary>
        public VideoAdProvider[] adProviders;
        #endregion

        public int VideosWatchedToday
        {
            get
            {
                return PlayerPrefs.GetInt(KEY_WATCHED_VIDEOS, 0);
            }
            set
            {
                PlayerPrefs.SetInt(KEY_WATCHED_VIDEOS, value);
            }
        }

        public int TotalVideosWatched
        {
            get
            {
                return PlayerPrefs.GetInt("VIDEO/WATCHED_VIDEOS_TOTAL");
            }
            set
            {
                PlayerPrefs.SetInt("VIDEO/WATCHED_VIDEOS_TOTAL", value);
            }
        }

        /// <summary>
        /// Stored as an int through ToTimestamp and read back through ToDate. On the first read
        /// with no key, it saves the current server time, so Initialize sees no day change.
        /// </summary>
        private DateTime lastWatchedVideosResetDate
        {
            get
            {
                if (!PlayerPrefs.HasKey(KEY_LAST_WATCHED_VIDEOS_RESET_DATE))
                {
                    lastWatchedVideosResetDate = _serverTime.GetServerTime();
                }
                return PlayerPrefs.GetInt(KEY_LAST_WATCHED_VIDEOS_RESET_DATE).ToDate();
            }
            set
            {
                PlayerPrefs.SetInt(KEY_LAST_WATCHED_VIDEOS_RESET_DATE, value.ToTimestamp());
            }
        }

        /// <summary>
        /// Whether the maximum amount of watched videos allowed to watch per day have been reached or not
        /// </summary>
        /// <returns></returns>
        public bool IsMaxWatchedVideosReached()
        {
            // With max_daily_video_ads 3, counts 0 to 2 allow a video and 3 blocks it. A max of 0
            // blocks from the start.
            var config = this._gameStaticModel.GetConfiguration();
            return this.VideosWatchedToday >= config.max_daily_video_ads;
        }

        /// <summary>
        /// Initializes all providers installed in the game. 
        /// </summary>
        public void Initialize()
        {
            UnityEngine.Debug.Log("#Video# Video system initializating...");

            // Year is compared too because day numbers recur. Day 40 of last year against day 40
            // now still resets the count.
            var time = _serverTime.GetServerTime();
            if (lastWatchedVideosResetDate.DayOfYear != time.DayOfYear || lastWatchedVideosResetDate.Year != time.Year)
            {
                lastWatchedVideosResetDate = time;
                VideosWatchedToday = 0;
            }

            var config = _gameStaticModel.GetConfiguration();
            var providersOrderString = config.video_ad_providers_order;

            // Each string goes through ToEnum with MaxServiceId as the fallback, and any
            // MaxServiceId result is dropped. If one of two strings yields the fallback, the order
            // has one entry.
            var providersOrderList = new List<EProvider>(providersOrderString.Length);
            foreach (var providerString in providersOrderString)
            {
                EProvider provider = providerString.ToEnum<EProvider>(EProvider.MaxServiceId);
                if (provider != EProvider.MaxServiceId)
                    providersOrderList.Add(provider);
            }
            _adProvidersOrder = providersOrderList.ToArray();

            // Null slots are skipped. Callbacks are set before each provider's Initialize, so
            // events raised during initialization already reach this class.
            foreach (var provider in adProviders)
            {
                if (provider != null)
                {
                    provider.UserId = _userModel.Id;
                    provider.SetCallbacks(OnVideoReceived,
                        OnVideoNotReceived, OnVideoFinishes, OnVideoCanceled, OnVideoFailed, OnOfferwallOpened, OnOfferwallClosed);

                    provider.Initialize();
                }
            }

            UnityEngine.Debug.Log("#Video# Video system initialization DONE.");
        }


        #region video
        public void PreloadVideo(Action<bool> onVideoReceived = null)
        {
            UnityEngine.Debug.Log("#Video# Preloading video.");

            var config = _gameStaticModel.GetConfiguration();
            // A disabled config or a reached cap answers false at once and leaves any earlier
            // pending callback untouched.
            if (!config.video_ads_enabled)
            {
                UnityEngine.Debug.Log("#Video# Canceling video preload. Video Ads are disabled in the config file.");
                onVideoReceived?.Invoke(false);
                return;
            }

            _adProviderReplies = 0;
            _adProviderTracked = false;

            if (IsMaxWatchedVideosReached())
            {
                UnityEngine.Debug.Log("#Video# Unable to preload videos. Max videos reached.");
                onVideoReceived?.Invoke(false);
                return;
            }
            // Only one preload callback is kept. A second PreloadVideo before any reply replaces
            // the first, and the first is never called.
            _onVideoReceivedAction = onVideoReceived;

            UnityEngine.Debug.Log("#Video# Trying to preload videos for each provider.");
            // Replies arrive through OnVideoReceived or OnVideoNotReceived. The IronSource
            // provider only logs here and reports availability on its own.
            foreach (VideoAdProvider provider in adProviders)
                provider.PreloadVideo();
        }

        /// <summary>
        /// Stores both callbacks first, then stops at the first provider, in server order, whose
        /// ShowOfferWall returns true. Only _adProvidersOrder is searched, so an empty order
        /// returns false.
        /// </summary>
        public bool ShowOfferwall(Action onOfferwallOpened, Action onOfferwallClosed)
        {
            _onOferwallOpenedAction = onOfferwallOpened;
            _onOferwallClosedAction = onOfferwallClosed;
            foreach (var serviceId in _adProvidersOrder)
            {
                foreach (var provider in adProviders)
                {
                    if (provider.AdProvider == serviceId)
                    {
                        if (provider.ShowOfferWall())
                            return true;
                    }
                }
            }
            return false;
        }

        public bool IsOfferwallAvailable()
        {
            foreach (var serviceId in _adProvidersOrder)
            {
                foreach (var provider in adProviders)
                {
                    if (provider.AdProvider == serviceId)
                    {
                        if (provider.IsOfferwallAvailable())
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The checks run in this order: ads enabled, daily cap, then no video already showing. The
        /// first two answer false to the caller, while a call during playback returns without
        /// invoking onVideoShown.
        /// </summary>
        public void ShowVideo(string context, Action<bool> onVideoShown = null)
        {
            UnityEngine.Debug.Log("#Video# Trying to show video");

            var config = _gameStaticModel.GetConfiguration();
            if (!config.video_ads_enabled)
            {
                UnityEngine.Debug.Log("#Video# Canceling visualization. Video Ads are disabled in the config file.");
                onVideoShown?.Invoke(false);
                return;
            }

            if (IsMaxWatchedVideosReached())
            {
                UnityEngine.Debug.Log("#Video# Canceling visualization. Max videos reached as configured in the config file.");
                _analyticsProvider.SendEvent(new VideoAdEvent(VideoAdEvent.VIDEO_AD_EVENT_ACTION.MaxVideos, context));
                onVideoShown?.Invoke(false);
                return;
            }
            _context = context;

            if (_showingVideo)
            {
                UnityEngine.Debug.Log("#Video# Canceling visualization. Already showing a video.");
                return;
            }

            _onVideoShownAction = onVideoShown;
            _showingVideo = true;
            // Stops an inactivity restart while the ad is on screen. It is turned back on when the
            // ad finishes, is canceled or fails.
            DisableRestartByInactivity();
            DoShowVideo(onVideoShown);
        }

        private void EnableRestartByInactivity()
        {
            restartManager.isInactivityCheckDisabled = false;
        }

        private void DisableRestartByInactivity()
        {
            restartManager.isInactivityCheckDisabled = true;
        }

        private void DoShowVideo(Action<bool> onVideoShown = null)
        {
            if (_adProvidersOrder != null && _adProvidersOrder.Length > 0)
            {
                ShowVideoInServerOrder(onVideoShown);
            }
            else
            {
                ShowVideoInDefaultOrder(onVideoShown);
            }
        }

        /// <summary>
        /// Every provider matching each id is tried in turn. The first ShowVideo returning true
        /// publishes VideoPlaybackStartedEvent with the current counts and ends the search. The
        /// IronSource provider reports a refusal through its failure callback, which reaches
        /// OnVideoFailed.
        /// </summary>
        private void ShowVideoInServerOrder(Action<bool> onVideoShown = null)
        {
            UnityEngine.Debug.Log("#Video# Showing video in server order.");
            // Show the first available ad that is REALLY displayed
            foreach (var serviceId in _adProvidersOrder)
            {
                foreach (var provider in adProviders)
                {
                    if (provider.AdProvider == serviceId)
                    {
						if (provider.ShowVideo()) 
                        {
                            _messageBus.Notify(new VideoPlaybackStartedEvent(VideosWatchedToday, TotalVideosWatched));
							return;
						}
                    }
                }
            }
        }

        /// <summary>
        /// Uses the adProviders array order with the same first-success rule.
        /// </summary>
        private void ShowVideoInDefaultOrder(Action<bool> onVideoShown = null)
        {
            UnityEngine.Debug.Log("#Video# Showing video in default order.");
            // Show the first available ad that is REALLY displayed
            foreach (var provider in adProviders)
            {
                if (provider.ShowVideo())
                {
                    _messageBus.Notify(new VideoPlaybackStartedEvent(VideosWatchedToday, TotalVideosWatched));
                    break;
                }
            }
        }

        #region callbacks
        //A new video is ready to be shown
        private void OnVideoReceived()
        {
            UnityEngine.Debug.Log("#Video# Received new video.");
            _showingVideo = false;

            // Counts this reply toward the round, and sends Available only for the round's first
            // success.
            _adProviderReplies++;
            if (!_adProviderTracked)
            {
                _adProviderTracked = true;
                _analyticsProvider.SendEvent(new VideoAdEvent(VideoAdEvent.VIDEO_AD_EVENT_ACTION.Available));
            }

            if (_onVideoReceivedAction != null)
            {
                _onVideoReceivedAction(true);
                _onVideoReceivedAction = null;
            }
        }

        //No video ads were found to show
        private void OnVideoNotReceived()
        {
            UnityEngine.Debug.Log("#Video# Recived NO new video.");
            // With two providers both reporting no video, the second reply makes the count 2,
            // equal to Length, and NoVideos is sent. An earlier success would have set the flag
            // and blocked it.
            _adProviderReplies++;
            if (_adProviderReplies == adProviders.Length && !_adProviderTracked)//We're in the last provider and none of the previous has returned a valid ad
            {
                _adProviderTracked = true;
                _analyticsProvider.SendEvent(new VideoAdEvent(VideoAdEvent.VIDEO_AD_EVENT_ACTION.NoVideos));
            }

            // During playback the refusal goes to the show callback, and otherwise to a pending
            // preload. The preload callback is cleared either way.
            if (_showingVideo)
            {
                _showingVideo = false;
                if (_onVideoShownAction != null)
                {
                    _onVideoShownAction(false);
                }
            }
            else if (_onVideoReceivedAction != null)
            {
                _onVideoReceivedAction(false);
            }

            _onVideoReceivedAction = null;
        }

        //Video was played and MAY or MAY NOT be rewarded depending on the bool flag
        private void OnVideoFinishes(string adProviderId, bool videoWasRewarded)
        {
            UnityEngine.Debug.Log("#Video# Video has finished. Rewarded: " + videoWasRewarded);

            _showingVideo = false;
            _analyticsProvider.SendEvent(new VideoAdEvent(VideoAdEvent.VIDEO_AD_EVENT_ACTION.Saw, _context, adProviderId));
            // The counts rise before PreloadVideo and the finished event, so both see this video.
            // With a cap of 3, finishing the third video makes the follow-up preload stop at the
            // cap.
            VideosWatchedToday++;
            TotalVideosWatched++;

            UnityEngine.Debug.Log("#Video# Preloading the next video after finishing one.");
            // Passing no callback means a preload that passes its checks clears any pending
            // preload callback.
            PreloadVideo();

            // Restores the inactivity check here. Cancel and fail restore it as well.
            EnableRestartByInactivity();
            _messageBus.Notify(new VideoPlaybackFinishedEvent(videoWasRewarded, VideosWatchedToday, TotalVideosWatched));

            // The caller gets the provider's rewarded flag, which can be false for a video that
            // played.
            _onVideoShownAction?.Invoke(videoWasRewarded);
        }


        //Video was closed by player and NOT rewarded
        private void OnVideoCanceled()
        {
            UnityEngine.Debug.Log("#Video# Video has been canceled by the user.");

            // Cancel follows the finish path but leaves the watch counts unchanged and reports
            // false.
            _showingVideo = false;
            _analyticsProvider.SendEvent(new VideoAdEvent(VideoAdEvent.VIDEO_AD_EVENT_ACTION.Cancelled, _context));

            UnityEngine.Debug.Log("#Video# Preloading the next video after canceling one.");
            PreloadVideo();

            EnableRestartByInactivity();

            if (_onVideoShownAction != null)
            {
                _onVideoShownAction(false);
            }
        }


        //Video failed to open
        private void OnVideoFailed()
        {
            UnityEngine.Debug.Log("#Video# Video failed to be shown.");

            _showingVideo = false;

            UnityEngine.Debug.Log("#Video# Preloading the next video after failing to show the previous one.");
            PreloadVideo();

            EnableRestartByInactivity();

            if (_onVideoShownAction != null)
            {
                _onVideoShownAction(false);
            }
        }

        private void OnOfferwallOpened()
        {
            UnityEngine.Debug.Log("#Video# Offerwall opened");

            // The design event carries an empty parameter dictionary and the single category
            // Offerwall.
            var parameters = new Dictionary<string, string>();

            var list = new List<string>() { "Offerwall" };
            var designEvent = new DesignEvent("OfferwallOpened", parameters, list);
            _analyticsProvider.SendEvent(designEvent);

            _onOferwallOpenedAction?.Invoke();
        }

        private void OnOfferwallClosed()
        {
            UnityEngine.Debug.Log("#Video# Offerwall closed");

            var parameters = new Dictionary<string, string>();

            var list = new List<string>() { "Offerwall" };
            var designEvent = new DesignEvent("OfferwallClosed", parameters, list);
            _analyticsProvider.SendEvent(designEvent);

            _onOferwallClosedAction?.Invoke();
        }
        #endregion
        #endregion

        public bool IsVideoAvailable()
        {
            // The cap is checked first, so a reached cap reports no video even when a provider has
            // one ready.
            if (IsMaxWatchedVideosReached())
                return false;
            foreach (var provider in adProviders)
            {
                if (provider.IsVideoAvailable)
                    return true;
            }
            return false;
        }
    }
}
