/*
 * Simulates sign-in for editor runs. Authenticate succeeds only when _forceEditorSocial is set: it
 * saves the flag and reports a fixed user id. Otherwise it passes a fixed message to the error
 * callback. Each callback is skipped when null.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Zaltanix.Core.Game.Authentication
{
	public class EditorAuthenticationSystem : IAuthenticationSystem
	{
		private bool _forceEditorSocial;
		private Action<string> _onAuthenticationSucceed;
		private Action<string> _onAuthenticationError;
		private bool _authenticated;

		public string SocialNetworkName
		{
			get
			{
				return "Editor";
			}
		}

		public void Authenticate(Action<string> OnSucceed, Action<string> OnError)
		{
			_onAuthenticationSucceed = OnSucceed;
			_onAuthenticationError = OnError;

			// IsAuthenticated also requires the force flag, so after SignOff clears this,
			// GetUserId returns null until Authenticate runs again.
			_authenticated = _forceEditorSocial;
			if (_forceEditorSocial)
			{
				PlayerPrefsX.SetBool("HasBeenAuthenticated", true);
				if (_onAuthenticationSucceed != null)
				{
					_onAuthenticationSucceed(GetUserId());
				}

			}
			else if (_onAuthenticationError != null)
			{
				_onAuthenticationError("Force user social is false, so authentication error");
			}
		}

		private string _forcedEditorSocialUserId = "forcedSocialUserId000001";

		public bool IsAuthenticated()
		{
			if (_forceEditorSocial)
			{
				return _authenticated;
			}
			return false;
		}

		public string GetUserId()
		{
			if (!IsAuthenticated())
			{
				return null;
			}
			if (_forceEditorSocial)
			{
				return _forcedEditorSocialUserId;
			}
			return null;
		}

		public void SignOff()
		{
			_authenticated = false;
		}
	}
}
