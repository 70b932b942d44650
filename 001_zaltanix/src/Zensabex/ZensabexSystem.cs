/*
 * Matches campaign records from the player's dynamic model to on-screen widgets and loads their
 * visuals. EnableSystem keeps the campaigns that pass ShouldShowAdd and gives each to the next
 * free widget. It records a ZensabexData entry in zensabexData under the campaign key, then starts
 * the widget's URL video or downloads its image in a coroutine. Once the visual is handed over,
 * the caller's callback receives the widget index. Widgets later pass their campaign key back to
 * register impressions and clicks with the server and to open the store link. EnableSystem does
 * its work only once until DisableSystem clears the shared map and the flag.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using Zaltanix.IdleMarket.Controller;
using Zaltanix.IdleMarket.Model;
using zaltanix.ui;
using zaltanix.utils;
using zaltanix.corebase.analytics;
using zaltanix.corebase.user;
using Zaltanix.Core.Analytics;
using Zaltanix.IdleMarket.Service;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Networking;
using Zenject;
using Zaltanix.IdleMarket.Analytics.Events;
using Zaltanix.IdleMarket.Analytics.ABTesting;
using Zaltanix.Core.Analytics.Events;


namespace Zaltanix.Zensabex
{
	public class ZensabexSystem : MonoBehaviour
	{
		public static LanguageCode defaultLanguage = LanguageCode.EN;
		/// <summary>
		/// Set only after a successful EnableSystem pass and cleared only by DisableSystem.
		/// </summary>
		private bool _isInitialized = false;
		[Inject]
		private DiContainer _zenject;

		[Inject(Id = "localplayer")]
		public MarketGameDynamicModel gameDynamicModel { get; private set; }
		[Inject]
		public MarketGameStaticModel staticModel { get; private set; }
		[Inject(Id = "localplayer")]
		protected UserModel _userModel;
		public Texture2D defaultBanner;
		public Texture2D defaultImage;

		private const string KEY_TEST_AB = "TEST_AB_ZENSABEX";

		/// <summary>
		/// Maps each campaign key to its widget binding. It is null before the first EnableSystem
		/// and after DisableSystem, so lookups at those times fail.
		/// </summary>
		private Dictionary<string, ZensabexData> zensabexData;



		#region TEST AB INIT
		private void InitTestAB()
		{

		}
		
		private bool HasBeenTestABInitlialized()
		{
			return true;
			
		}


		private bool IsTestABDisablingZensabex()
		{
			return false;
		}
		#endregion


		#region TEST IS SHOWN
		/// <summary>
		/// A campaign is shown only if all of these hold: the feature flag is on, the A/B check
		/// does not disable it, the installed-app list exists, show is set, and game_id is absent
		/// from installed_apps. For example, installed_apps [3, 7] hides a campaign with game_id 7.
		/// </summary>
		private bool ShouldShowAdd(ZensabexGameDynamicModel model)
		{
			if (!(staticModel.GetConfiguration() as MarketConfigurationStaticModel).isZensaBexEnabled)
			{
				return false;
			}

			if (IsTestABDisablingZensabex())
			{
				return false;
			}

			if (_userModel.installed_apps == null)
			{
				return false;
			}

			if (!model.show)
			{
				return false;
			}

			for (int i = 0; i < _userModel.installed_apps.Count; ++i)
			{
				if (_userModel.installed_apps[i] == model.game_id)
				{
					return false;
				}
			}

			return true;

		}



		#endregion

		public bool HaveReward()
		{
			return _userModel.prizes_to_claim > 0;
		}


		#region PUBLIC INTERFACE

		/// <summary>
		/// Esta funcion va a buscar los datos de las campañas en los datos que bajamos del server
		/// y se los pasa a las vistas cuando estas tienen que actualizarse.
		/// </summary>
		public void EnableSystem(List<ZensabexWidget> widgets, Action<int> finishImageLoadCallback = null)
		{
			// All three conditions must hold. If any fails, nothing changes and _isInitialized
			// stays false, so a later call can try again.
			if ((staticModel.GetConfiguration() as MarketConfigurationStaticModel).isZensaBexEnabled && gameDynamicModel.zensabex != null && !_isInitialized)
			{
				InitTestAB();
				zensabexData = new Dictionary<string, ZensabexData>();
				int counter = 0;

				foreach (KeyValuePair<string, ZensabexGameDynamicModel> pair in gameDynamicModel.zensabex)
				{
					// counter advances only for shown campaigns, so widgets fill without gaps.
					// With two widgets and three campaigns where the first is hidden, the second
					// and third go to widgets 0 and 1, and the loop then stops.
					if (counter >= widgets.Count)
					{
						break;
					}

					ZensabexGameDynamicModel model = pair.Value;
					string key = pair.Key;

					if (model != null)
					{
						Debug.Log("#ZensaBex# Trying to start widget for add " + key);
						if(ShouldShowAdd(model))
						{
							Debug.Log("#ZensaBex# Add " + key + " should be shown.");
							// The entry is stored before SetVideo or DownloadImage runs, because
							// both look the key up in zensabexData.
							if (zensabexData.ContainsKey(key))
							{
								zensabexData[key] = new ZensabexData(counter, finishImageLoadCallback, false, widgets[counter], model, key);
							}
							else
							{
								zensabexData.Add(key, new ZensabexData(counter, finishImageLoadCallback, false, widgets[counter], model, key));
							}

							// The widget keeps the campaign key so its Show and click handlers can
							// report back to this system.
							widgets[counter].SetWidget(key);
							counter++;

							if (model.HasVideo())
							{
								SetVideo(key);
							}
							else
							{
								StartCoroutine(DownloadImage(key));
							}
						}
						else
						{
							Debug.Log("#ZensaBex# Add " + key + " should not show.");
						}
						
					}
				}

				_isInitialized = true;
			}
		}

		/// <summary>
		/// Clearing the map and the flag lets the next EnableSystem rebuild the bindings. A
		/// download already running keeps its own reference to its entry.
		/// </summary>
		public void DisableSystem()
		{	
			zensabexData = null;
			_isInitialized = false;
		}

		#endregion PUBLIC INTERFACE

		#region PLATFORM SPECIFIC


		/// <summary>
		/// Starts preparing the video on the widget, then immediately marks the entry finished and
		/// invokes the callback with the widget index. The widget is therefore shown while the
		/// player is still preparing; playback starts later in the widget's prepare handler.
		/// </summary>
		private void SetVideo(string key)
		{
			Debug.Log("#ZensaBex# Trying to set video for " + key);
			ZensabexData data = zensabexData[key];

			if (data != null && data.model.HasVideo())
			{
				Debug.Log("#ZensaBex# Video for " + key + " set successfully.");
				data.zensabexWidget.PlayVideo(data.model.video, data.model.game_name);
				data.routineFinished = true;
				data.callback?.Invoke(data.index);
			}
			else
			{
				Debug.LogError("#ZensaBex# Failed to set video for " + key);
			}
		}

		private IEnumerator DownloadImage(string key)
		{
			Debug.Log("#ZensaBex# Downloading image for " + key);
			var routineInfo = zensabexData[key];
			if (routineInfo != null)
			{
				var request = UnityWebRequestTexture.GetTexture(routineInfo.model.image);
				yield return request.SendWebRequest();
				// On a network or HTTP error the coroutine stops without setting routineFinished
				// or calling the callback, so the widgets controller never shows that widget.
				if (request.isNetworkError || request.isHttpError)
				{
					Debug.LogError("#ZensaBex# Failed to download image for " + key + " with error " + request.error);
					yield break;
				}
				else
				{
					Debug.Log("#ZensaBex# Image for " + key + " downloaded correctly.");
				}
				
				// The texture is kept in iconTexture and handed to the widget, which switches to
				// image mode. Only after that is the callback invoked.
				routineInfo.zensabexWidget.ShowStaticImage(routineInfo.iconTexture = ((DownloadHandlerTexture)request.downloadHandler).texture);

				routineInfo.routineFinished = true;
				routineInfo.callback?.Invoke(routineInfo.index);
			}
		}


		/// <summary>
		/// Opens the campaign's store_android link. Nothing happens when the link is null or empty,
		/// and OnWidgetInstall runs only after a link was opened.
		/// </summary>
		public void LaunchMarketForGameID(string campaignID)
		{
			ZensabexData data = GetZensabexData(campaignID);
			if (data != null)
			{
				
				var url = "";
				url = data.model.store_android;


				if (!String.IsNullOrEmpty(url))
				{
					Application.OpenURL(url);
					OnWidgetInstall(campaignID);
				}
			}

		}

		#endregion PLATFORM SPECIFIC

		public ZensabexData GetZensabexData(string key)
		{
			// The key must already be in zensabexData, because Dictionary's indexer throws
			// KeyNotFoundException for an unknown key. null is returned only when the stored entry
			// itself is null.
			ZensabexData data = zensabexData[key];
			if (data != null)
			{
				return data;
			}
			return null;
		}

		#region PARAMETERS

		#endregion PARAMETERS

		#region SERVER CALLS
		public void OnWidgetEnable(string campaignID)
		{
			// Setting campaignID adds the campaignId parameter to a call whose session parameter
			// and command were set by its injection method. Both result callbacks are empty, so
			// the outcome is not observed here; OnWidgetClick works the same way.
			var call = _zenject.Resolve<CallZensabexRegisterImpression>();
			call.campaignID = campaignID;
			call.Call(a => {}, a => {});
		}

		public void OnWidgetClick(string campaignID)
		{
			var call = _zenject.Resolve<CallZensabexRegisterClick>();
			call.campaignID = campaignID;
			call.Call(a => {}, a => {});
		}

		public void OnWidgetInstall(string campaignID)
		{
		}




		#endregion SERVER CALLS

		#region TEST

		/// <summary>
		/// This method has the structure of the data returned by the call/server
		/// </summary>
		/// <returns></returns>
		private Dictionary<string, ZensabexGameDynamicModel> TestZensabex()
		{
			// A single sample campaign in the shape EnableSystem reads from
			// gameDynamicModel.zensabex, keyed by campaign name.
			Dictionary<string, ZensabexGameDynamicModel> dictionary = new Dictionary<string, ZensabexGameDynamicModel>();
			ZensabexGameDynamicModel ad1 = new ZensabexGameDynamicModel();
			ad1.game_id = 0;
			ad1.image = "https://demo.phpgang.com/crop-images/demo_files/pool.jpg";
			ad1.reward = 14;
			ad1.store_android = "fasfasfs";
			ad1.store_ios = "asfasfa";

			dictionary.Add("airport1", ad1);
			return dictionary;
		}

		#endregion TEST

		#region DATA STRUCTURES
		/// <summary>
		/// A per-campaign binding created by EnableSystem. It holds the widget index passed to the
		/// callback, the widget showing the campaign, the source model, and the texture once an
		/// image has downloaded.
		/// </summary>
		public class ZensabexData
		{
			public int index;
			public Action<int> callback;
			public bool routineFinished;
			public ZensabexWidget zensabexWidget;
			public Texture2D iconTexture;
			public string campaignID;
			public ZensabexGameDynamicModel model;


			public ZensabexData(int indexWidget, Action<int> call, bool finished, ZensabexWidget zensabexWidget, ZensabexGameDynamicModel codiModel, string campaign)
			{
				this.index = indexWidget;
				this.callback = call;
				this.routineFinished = finished;
				this.zensabexWidget = zensabexWidget;
				this.model = codiModel;
				this.campaignID = campaign;
			}

			/// <summary>
			/// Both text accessors return empty strings.
			/// </summary>
			public string GetTitle()
			{
				return "";
			}

			public string GetDescription()
			{
				return "";
			}
		}
		#endregion DATA STRUCTURES

	}
}
