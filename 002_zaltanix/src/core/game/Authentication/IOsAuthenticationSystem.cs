/*
 * Game Center counterpart of the Google Play system. It starts the same Social.Active sign-in,
 * keeps the callbacks for AuthenticateCallback, and reads state and user id live from the
 * platform. The analytics events use the "Game Center" category. It differs in two ways: a failed
 * sign-in leaves the saved "HasBeenAuthenticated" flag unchanged, and SignOff does nothing.
 */
using System;
using System.Collections.Generic;
using Zaltanix.Core.Analytics;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Zenject;

namespace Zaltanix.Core.Game.Authentication
{
	public class IOsAuthenticationSystem : IAuthenticationSystem
	{
		private Action<string> _onAuthenticationSucceed;
		private Action<string> _onAuthenticationError;

		public string SocialNetworkName
		{
			get
			{
				return "GameCenter";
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
		/// Both stored callbacks are invoked directly, so Authenticate needs non-null actions. Only
		/// a success writes the saved flag.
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
				SendAuthenticationFailedAnalytic();
				_onAuthenticationError(info);
			}
		}

		public bool IsAuthenticated()
		{
			return Social.Active.localUser.authenticated;
		}

		public string GetUserId()
		{
			if (!IsAuthenticated())
			{
				return null;
			}
			return Social.Active.localUser.id;
		}

		/// <summary>
		/// Empty body: neither the platform session nor the saved flag is changed.
		/// </summary>
		public void SignOff()
		{

		}
		
		private void SendAutheticationSuccessAnalytic()
		{
			var dictionaryValues = new Dictionary<string, string>();
			var designArr = new[] { "Social", "Game Center", "Authentication" };
			var analyticsEvent = new DesignEvent("Success", dictionaryValues, designArr);
			_analyticsProvider.SendEvent(analyticsEvent);
		}

		private void SendAuthenticationFailedAnalytic()
		{
			var dictionaryValues = new Dictionary<string, string>();
			var designArr = new[] { "Social", "Game Center", "Authentication" };
			var analyticsEvent = new DesignEvent("Fail", dictionaryValues, designArr);
			_analyticsProvider.SendEvent(analyticsEvent);
		}
	}
}
