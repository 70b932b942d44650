/*
 * Keeps a push token request in step with the app version, using PlayerPrefs to hold the last
 * token and the app version at which a token was last asked for. After injection it listens on the
 * global message bus: a login event triggers a version check, and an EventRequestToken triggers a
 * request directly. SendTokenToServer sends a token with the system language, and keeps it on
 * success or deletes it on failure.
 */
using System.Collections;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.user;
using zaltanix.corebase;
using zaltanix.kernel;
using Zaltanix.Kernel;
using Zaltanix.Messaging;
using UnityEngine;
using Zenject;

namespace zaltanix.game.remotepush
{
	public class EventRequestToken : IMessageBusEvent { }

	public class PushTokenRRequestService : MonoBehaviour
	{
		[Inject] IMessageBusGlobalSubscriber _messageBus;
		[Inject] private coreserver.calls.CallFactory _callCreator;
		[Inject] private GameSettings _gameSettings;

		private string LAST_TOKEN_KEY = "last_token";
		private string LAST_TOKEN_VERSION = "last_token_version";

		[Inject]
		private void OnInject()
		{
			_messageBus.SubscribeToGlobalBus<LoginOkEvent>(RequestIfChangedVersionRequestToken);
			_messageBus.SubscribeToGlobalBus<EventRequestToken>(RequestPermission);
		}

		public void RequestIfChangedVersionRequestToken(IMessageBusEvent eventData)
		{
			Debug.Log("#push# Test if is neccesary claim token at login...");

			string lastSavedToken = PlayerPrefs.GetString(LAST_TOKEN_KEY, "");
			// Defaulting to the current version means a first run with no saved version counts as
			// unchanged.
			float lastVersionToken = PlayerPrefs.GetFloat(LAST_TOKEN_VERSION, _gameSettings.APP_VERSION);

			// Asks again only when no token is stored and the saved version differs, e.g. no
			// token, saved 1.2 and current 1.3.
			if (lastSavedToken == "" && lastVersionToken != _gameSettings.APP_VERSION)
			{
				Debug.Log("#push# Not token but already demanded, demanding again...");
				RequestPermission(new EventRequestToken());
			}
			else
			{
				Debug.Log("#push# Token not demanded");
			}
		}

		IEnumerator SendTokenToServer(string token)
		{
			CallUserUpdateToken call = _callCreator.Create<CallUserUpdateToken>();
			call.language = Application.systemLanguage.ToString();
			call.token = token;
			// The first callback stores the token on success; the second clears any stored token
			// on failure.
			call.Call(a =>
			{
				PlayerPrefs.SetString(LAST_TOKEN_KEY, token);
			},
			a =>
			{
				PlayerPrefs.DeleteKey(LAST_TOKEN_KEY);
			});
			yield break;
		}

		void RequestPermission(IMessageBusEvent eventData)
		{
			Debug.Log("#push# Requesting token...");
			// Stamps the current version, so the next login check stays quiet until the app
			// version changes.
			PlayerPrefs.SetFloat(LAST_TOKEN_VERSION, _gameSettings.APP_VERSION);

			Debug.Log("TOKEN PREREGISTER");
			Debug.Log("TOKEN POSTREGISTER");
		}		
	}
}
