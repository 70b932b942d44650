/*
 * Puts Unity's Social.Active local-user sign-in behind IAuthenticationSystem, and records each
 * outcome in a saved "HasBeenAuthenticated" flag and a design analytics event. Authenticate keeps
 * the two callbacks in fields and starts the platform sign-in. AuthenticateCallback later sends
 * the result to one of them. Sign-in state and user id are read live from the platform, while
 * SignOff only clears the saved flag.
 */
using System;
using System.Collections.Generic;
using Zaltanix.Core.Analytics;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Zenject;

namespace Zaltanix.Core.Game.Authentication
{
	public class AndroidAuthenticationSystem : IAuthenticationSystem
	{
		private Action<string> _onAuthenticationSucceed;
		private Action<string> _onAuthenticationError;

		public string SocialNetworkName
		{
			get
			{
				return "GooglePlay";
			}
		}

		[Inject]
		private IAnalyticsProvider _analyticsProvider;

		public void Authenticate(Action<string> onSucceed, Action<string> onError)
		{
			_onAuthenticationSucceed = onSucceed;
			_onAuthenticationError = onError;
			Social.Active.localUser.Authenticate(AuthenticateCallback);
		}

		/// <summary>
		/// Both stored callbacks are invoked without a null check, so Authenticate must have been
		/// given non-null actions. A failure also resets the saved flag to false.
		/// </summary>
		private void AuthenticateCallback(bool isSucceed, string info)
		{
			if (isSucceed)
			{
				PlayerPrefsX.SetBool("HasBeenAuthenticated", true);
				SendAutheticationSuccessAnalytic();
				_onAuthenticationSucceed(Social.Active.localUser.id);
			}
			else
			{
				PlayerPrefsX.SetBool("HasBeenAuthenticated", false);
				SendAuthenticationFailedAnalytic();
				_onAuthenticationError(info);
			}
		}


		public bool IsAuthenticated()
		{
			return Social.Active.localUser.authenticated;
		}

		/// <summary>
		/// Returns null while the platform reports no signed-in user.
		/// </summary>
		public string GetUserId()
		{
			if (!IsAuthenticated())
			{
				return null;
			}
			return Social.Active.localUser.id;
		}

		public void SignOff()
		{
			PlayerPrefsX.SetBool("HasBeenAuthenticated", false);
		}

		private void SendAutheticationSuccessAnalytic()
		{
			var dictionaryValues = new Dictionary<string, string>();
			var designArr = new[] { "Social", "Google Play Game Services", "Authentication" };
			var analyticsEvent = new DesignEvent("Success", dictionaryValues, designArr);
			_analyticsProvider.SendEvent(analyticsEvent);
		}

		private void SendAuthenticationFailedAnalytic()
		{
			var dictionaryValues = new Dictionary<string, string>();
			var designArr = new[] { "Social", "Google Play Game Services", "Authentication" };
			var analyticsEvent = new DesignEvent("Fail", dictionaryValues, designArr);
			_analyticsProvider.SendEvent(analyticsEvent);
		}
	}
}
