/*
 * Displays one campaign, either as a static texture or as a looping video streamed from a URL, by
 * switching between two child objects. Initialize resets state and attaches the VideoPlayer
 * handlers; this must happen before PlayVideo so that the prepare handler can start playback.
 * HasRequiredVisuals becomes true once an image is shown or a video is prepared, and false on an
 * error, Initialize or Dispose. Show activates the object and reports an impression for the stored
 * campaign key. A click reports the click and opens the store link through ZensabexSystem.
 */
using System;
using Zaltanix.IdleMarket.Model;
using zaltanix.ui;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Zenject;


namespace Zaltanix.Zensabex
{
	public class ZensabexWidget : MonoBehaviour, IDisposable
	{
		// VIEW COMPONENTS ===============================================
		[SerializeField]
		private RawImage _image;
		[SerializeField]
		private VideoPlayer _videoPlayer;
		[SerializeField]
		private TextMeshProUGUI _videoName;
		[SerializeField]
		private GameObject _videoObject;
		[SerializeField]
		private GameObject _rawObject;
		
		[Inject]
		private ZensabexSystem _zensabexSystem;
		[Inject]
		private MenuProvider _menuProvider; 
		
		private string _campaignID;
		/// <summary>
		/// Records whether the handlers are attached, so they are never added twice.
		/// </summary>
		private bool _isSubscribedToEvents;

		public bool HasRequiredVisuals { get; private set; }
		public bool IsShowingVideo { get; private set; }

		/// <summary>
		/// This is simply the negation of IsShowingVideo, so it is also true before any content has
		/// been set.
		/// </summary>
		public bool IsShowingStaticImage
		{
			get => !IsShowingVideo;
		}


		public void Initialize()
		{
			IsShowingVideo = false;
			HasRequiredVisuals = false;
			SubscribeToEvents();
			Debug.Log("#ZensaBex# Widget " + this.name + " initialized.");
		}

		// EVENTS ========================================================
		void SubscribeToEvents()
		{
			// Detaching first keeps a repeated Initialize from attaching the handlers twice, which
			// would call Play twice per prepare.
			if (_isSubscribedToEvents)
			{
				UnSubscribeToEvents();
			}

			_videoPlayer.prepareCompleted += OnVideoIsReady;
			_videoPlayer.errorReceived += OnErrorRecived;
			_isSubscribedToEvents = true;
		}

		void UnSubscribeToEvents()
		{
			if (_isSubscribedToEvents)
			{
				_videoPlayer.prepareCompleted -= OnVideoIsReady;
				_videoPlayer.errorReceived -= OnErrorRecived;
				_isSubscribedToEvents = false;
			}
			
			
		}

		/// <summary>
		/// Only clears HasRequiredVisuals; the video handlers stay attached and IsShowingVideo
		/// keeps its value.
		/// </summary>
		public void Dispose()
		{
			HasRequiredVisuals = false;
			Debug.Log("#ZensaBex# Widget " + this.name + " disposed.");
		}


		public void Show()
		{
			// Reports whatever key SetWidget last stored, which is null before SetWidget has run.
			this.gameObject.SetActive(true);

			if (_zensabexSystem != null)
			{
				_zensabexSystem.OnWidgetEnable(_campaignID);
			}
		}

		public void Hide()
		{
			this.gameObject.SetActive(false);

		}

		/// <summary>
		/// Does not activate the widget itself; visibility comes only from Show.
		/// </summary>
		public void ShowStaticImage(Texture2D texture)
		{
			Debug.Log("#ZensaBex# Showing image for ad widget.");
			_videoObject.SetActive(false);
			_rawObject.SetActive(true);
			_image.texture = texture;
			IsShowingVideo = false;
			HasRequiredVisuals = true;
		}


		public void PlayVideo(string path, string gameName)
		{
			Debug.Log("#ZensaBex# Preparing video for ad widget, URL = " + path);
			// Stopping first ends any previous clip before the URL is replaced. Prepare is
			// asynchronous, and playback starts in OnVideoIsReady.
			_videoPlayer.Stop();
			IsShowingVideo = true;
			_videoObject.SetActive(true);
			_rawObject.SetActive(false);
			_videoName.text = gameName;
			_videoPlayer.renderMode = VideoRenderMode.RenderTexture;
			_videoPlayer.source = VideoSource.Url;
			_videoPlayer.url = path;
			_videoPlayer.isLooping = true;
			_videoPlayer.Prepare();
		}

		public void ResumeVideo()
		{
			_videoPlayer.Play();
		}
		// CALLBACK ======================================================
		private void OnVideoIsReady(VideoPlayer player)
		{
			Debug.Log("#ZensaBex# Video is ready. Playing it!");
			HasRequiredVisuals = true;
			player.Play();
		}

		/// <summary>
		/// A failed video hides the widget, and it stays hidden until Show is called again.
		/// </summary>
		private void OnErrorRecived(VideoPlayer player, string errorMessage)
		{
			Debug.Log("#ZensaBex# Error loading video. Message => " + errorMessage);
			HasRequiredVisuals = false;
			Hide();
		}

		// PUBLIC ========================================================
		public void SetWidget(string campaign)
		{
			_campaignID = campaign;
		}


		public void OnWidgetClick()
		{
			if (_zensabexSystem != null)
			{
				_zensabexSystem.OnWidgetClick(_campaignID);
			}
			
			_zensabexSystem.LaunchMarketForGameID(_campaignID);
		}

	}
}
