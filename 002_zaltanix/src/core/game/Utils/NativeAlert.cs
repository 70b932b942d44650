/*
 * Static helpers that build alert text from localization keys and pass it to ShowAlert. The
 * disconnection alert uses the one-button overload with a retry label. The quit alert uses the
 * two-button overload with accept and cancel labels.
 */
using System;
using UnityEngine;

namespace Zaltanix.Core.Game.Utils
{
	public class NativeAlert
	{
		
		public static void ShowDisconnectionAlert(Action<string> buttonCallback)
		{
			// Each string comes from Language.Get with its key and the "UI" argument, and the
			// callback is handed on unchanged.
			string alertTitle = Language.Get("UI_DISCONNECTION_ALERT_TITLE", "UI");
			string alertMessage = Language.Get("UI_DISCONNECTION_ALERT_MESSAGE", "UI");
			string retryString = Language.Get("UI_DISCONNECTION_ALERT_RETRY_BUTTON", "UI");
			ShowAlert(alertTitle, alertMessage, retryString, buttonCallback);
		}

		public static void ShowQuitAlert(Action<string> buttonCallback)
		{
			string alertTitle = Language.Get("UI_QUIT_ALERT_TITLE", "UI");
			string alertMessage = Language.Get("UI_QUIT_ALERT_MESSAGE", "UI");
			string acceptString = Language.Get("UI_QUIT_ALERT_POSITIVE_BUTTON", "UI");
			string cancelString = Language.Get("UI_QUIT_ALERT_NEGATIVE_BUTTON", "UI");
			ShowAlert(alertTitle, alertMessage, acceptString, cancelString, buttonCallback);
		}

		public static void ShowAlert(string alertTitle, string alertMessage, string alertButton, Action<string> buttonCallback)
		{
			Debug.LogWarning("ShowAlert");
		}

		public static void ShowAlert(string alertTitle, string alertMessage, string acceptButton, string cancelButton,
			Action<string> buttonCallback)
		{
			Debug.LogWarning("ShowAlert");
		}

		public static void ClearAlertCallback(Action<string> buttonCallback)
		{
		}
	}
}
