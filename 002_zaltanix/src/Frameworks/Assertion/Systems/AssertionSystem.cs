/*
 * Provides runtime assertions that return their outcome to the caller and, on failure, send an
 * analytics error event. Each check computes a result, then turns it into a pass flag using the
 * error mode. In OnFalse mode a false result fails; in any other mode a true result fails and the
 * expected text gains a "Not " prefix. Failures go to SendAnalyticIfFailed, which exists only in
 * Android or iOS builds. Separately, in debug builds Initialize hooks Unity's log stream so that
 * logged exceptions pop up a notification, and Dispose unhooks it.
 */
using System;
using System.Diagnostics;

using UnityEngine;
using DoozyUI;
using Zenject;

using Zaltanix.Core.Analytics;

namespace Zaltanix.Frameworks.Assertion.Systems
{
    public class AssertionSystem : IAssertionSystem, IInitializable, IDisposable
    {
        /// <summary>
        /// The flags are read at each notification or analytic send rather than copied at
        /// construction.
        /// </summary>
        private readonly AssertionSystemSettings _settings;

        private readonly IAnalyticsProvider _analyticsProvider;

        public AssertionSystem(AssertionSystemSettings setting, IAnalyticsProvider analyticsProvider)
        {
            _settings              = setting;
            _analyticsProvider     = analyticsProvider;
        }

        public void Initialize()
        {
            // Subscription is limited to debug builds. Dispose checks the same flag, so the
            // handler is removed exactly when it was added.
            if (UnityEngine.Debug.isDebugBuild)
            {
                UnityEngine.Application.logMessageReceived += OnUnityLogSent;
            }
        }

        public void Dispose()
        {
            if (UnityEngine.Debug.isDebugBuild)
            {
                UnityEngine.Application.logMessageReceived -= OnUnityLogSent;
            }
        }

        public bool IsEqual(object expected, object received,
            string errorMessage = "Failed Assertion", EErrorMode errorMode = EErrorMode.OnFalse)
        {
            // Value equality, so boxed ints 5 and 5 compare equal.
            bool result = Equals(expected, received);

            // Nulls are spelled out so the analytic message never shows an empty value for them.
            string prettyExpected = expected == null ? "null" : expected.ToString();
            string prettyReceived = received == null ? "null" : received.ToString();
            string prettyErrorDescription = errorMode == EErrorMode.OnFalse ?
                prettyExpected : "Not " + prettyExpected;

            // Because SendAnalyticIfFailed is Conditional, the whole call, including the pass-flag
            // expression, is dropped outside Android and iOS builds. The returned result is
            // unaffected.
            this.SendAnalyticIfFailed(
                errorMode == EErrorMode.OnFalse ? result : !result,
                prettyErrorDescription,
                prettyReceived, errorMessage);

            return result;
        }

        public bool IsEqual(int expected, int received,
            string errorMessage = "Failed Assertion", EErrorMode errorMode = EErrorMode.OnFalse)
        {
            bool result = (expected == received);

            // For example, IsEqual(3, 4) in OnFalse mode fails with Expected "3" and Received "4".
            // In the other mode, IsEqual(3, 3) fails with Expected "Not 3".
            string prettyErrorDescription = errorMode == EErrorMode.OnFalse ?
                expected.ToString() : "Not " + expected;

            this.SendAnalyticIfFailed(
                errorMode == EErrorMode.OnFalse ? result : !result,
                prettyErrorDescription,
                received.ToString(), errorMessage);

            return result;
        }

        public bool IsEqual(float expected, float received,
            string errorMessage = "Failed Assertion", EErrorMode errorMode = EErrorMode.OnFalse)
        {
            // Mathf.Approximately tolerates float rounding, so values that differ only by rounding
            // error compare equal, unlike ==.
            bool result = Mathf.Approximately(expected, received);

            string prettyErrorDescription = errorMode == EErrorMode.OnFalse ?
                expected.ToString() : "Not " + expected;

            this.SendAnalyticIfFailed(
                errorMode == EErrorMode.OnFalse ? result : !result,
                prettyErrorDescription,
                received.ToString(), errorMessage);

            return result;
        }

        public bool IsEqual(string expected, string received,
            string errorMessage = "Failed Assertion", EErrorMode errorMode = EErrorMode.OnFalse)
        {
            // String == compares contents, and two nulls are equal. A null expected in OnFalse
            // mode leaves the description null, which prints as empty in the message.
            bool result = (expected == received);

            string prettyErrorDescription = errorMode == EErrorMode.OnFalse ?
                expected : "Not " + expected;

            this.SendAnalyticIfFailed(
                errorMode == EErrorMode.OnFalse ? result : !result,
                prettyErrorDescription,
                received, errorMessage);

            return result;
        }

        public bool IsNotEqual(object expected, object received,
            string errorMessage = "Failed Assertion", EErrorMode errorMode = EErrorMode.OnFalse)
        {
            // Value inequality, so two distinct boxes holding the same value count as equal.
            bool result = !Equals(expected, received);

            // prettyExpected already carries the "Not " prefix, so in OnFalse mode with expected 5
            // the description reads "Not 5".
            string prettyExpected = expected == null ? "Not null" : "Not " + expected.ToString();
            string prettyReceived = received == null ? "null" : received.ToString();

            string prettyErrorDescription = string.Empty;
            if (expected != null)
            {
                prettyErrorDescription = errorMode == EErrorMode.OnFalse ?
                    prettyExpected : "Not " + prettyExpected;
            }
            else
            {
                // With a null expected, the description depends only on the mode: "Not null" in
                // OnFalse mode, "null" otherwise.
                prettyErrorDescription = errorMode == EErrorMode.OnFalse ?
                    "Not null" : "null";
            }

            this.SendAnalyticIfFailed(
                errorMode == EErrorMode.OnFalse ? result : !result,
                prettyErrorDescription,
                prettyReceived, errorMessage);

            return result;
        }

        public bool IsNotEqual(int expected, int received,
            string errorMessage = "Failed Assertion", EErrorMode errorMode = EErrorMode.OnFalse)
        {
            bool result = (expected != received);

            string prettyErrorDescription = errorMode == EErrorMode.OnFalse ?
                expected.ToString() : "Not " + expected;

            this.SendAnalyticIfFailed(
                errorMode == EErrorMode.OnFalse ? result : !result,
                prettyErrorDescription,
                received.ToString(), errorMessage);

            return result;
        }

        public bool IsNotEqual(float expected, float received,
            string errorMessage = "Failed Assertion", EErrorMode errorMode = EErrorMode.OnFalse)
        {
            bool result = !Mathf.Approximately(expected, received);

            string prettyErrorDescription = errorMode == EErrorMode.OnFalse ?
                expected.ToString() : "Not " + expected;

            // This overload adds its own "NOT " prefix, so IsNotEqual(2f, 2f) in OnFalse mode
            // fails with Expected "NOT 2".
            this.SendAnalyticIfFailed(
                errorMode == EErrorMode.OnFalse ? result : !result,
                "NOT " + prettyErrorDescription,
                received.ToString(), errorMessage);

            return result;
        }

        public bool IsNotEqual(string expected, string received,
            string errorMessage = "Failed Assertion", EErrorMode errorMode = EErrorMode.OnFalse)
        {
            bool result = (expected != received);

            string prettyErrorDescription = errorMode == EErrorMode.OnFalse ?
                expected : "Not " + expected;

            this.SendAnalyticIfFailed(
                errorMode == EErrorMode.OnFalse ? result : !result,
                prettyErrorDescription,
                received, errorMessage);

            return result;
        }

        public bool IsTrue(bool received, string errorMessage = "Failed Assertion", EErrorMode errorMode = EErrorMode.OnFalse)
        {
            bool result = received;
            // For example, IsTrue(false) in OnFalse mode fails with Expected "true" and Received
            // "False", the capitalised form that bool.ToString produces.
            string prettyErrorDescription = errorMode == EErrorMode.OnFalse ? "true" : "false";

            this.SendAnalyticIfFailed(
                errorMode == EErrorMode.OnFalse ? result : !result,
                prettyErrorDescription,
                received.ToString(), errorMessage);

            return result;
        }

        public bool IsFalse(bool received, string errorMessage = "Failed Assertion", EErrorMode errorMode = EErrorMode.OnFalse)
        {
            // Inverts the input so that the shared mode handling treats false as the passing
            // value.
            bool result = !received;
            string prettyErrorDescription = errorMode == EErrorMode.OnFalse ? "false" : "true";

            this.SendAnalyticIfFailed(
                errorMode == EErrorMode.OnFalse ? result : !result,
                prettyErrorDescription,
                received.ToString(), errorMessage);

            return result;
        }

        private void OnUnityLogSent(string logString, string stackTrace, LogType type)
        {
            // Only exceptions trigger the popup; errors, warnings and plain logs are ignored.
            if (type == LogType.Exception)
            {
                this.ShowNotification("Error", logString + "\nStack: " + stackTrace);
            }
        }

        [Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
        private void ShowNotificationIfFailed(bool result, string expected, string received, string errorMessage = "")
        {
            if (result == false)
            {
                string stack = StackTraceUtility.ExtractStackTrace();
                string message = errorMessage + "\nExpected: " + expected + "\nReceived: " + received + "\nStack: " + stack;
                this.ShowNotification("Failed Assertion", message);
            }
        }

        private void ShowNotification(string title, string message)
        {
            // With ShowPopupOnError off, logged exceptions produce no visible feedback from this
            // class.
            if (_settings.ShowPopupOnError == true)
            {
                UIManager.ShowNotification("ErrorNotification", -1f, true, title, message);

                // Assumes the notification just shown is the UINotification found in the scene. If
                // none exists, obj is null and the next line throws.
                UINotification obj = UnityEngine.Object.FindObjectOfType<UINotification>();
                RectTransform objRect       = obj.GetComponent<RectTransform>();
                RectTransform containerRect = obj.transform.parent.GetComponent<RectTransform>();

                // Zero position, anchors spanning 0 to 1 and a zero sizeDelta stretch the
                // notification to fill its parent rect.
                objRect.anchoredPosition = new Vector2(0, 0);
                objRect.anchorMin = Vector2.zero;
                objRect.anchorMax = Vector2.one;
                objRect.sizeDelta = Vector2.zero;
            }
        }

        [Conditional("UNITY_ANDROID"), Conditional("UNITY_IOS")]
        private void SendAnalyticIfFailed(bool result, string expected, string received,
            string errorMessage = "")
        {
            // Nothing is sent unless the check failed and SendAnalyticOnError is on.
            if (result == false && _settings.SendAnalyticOnError == true)
            {
                string stack = StackTraceUtility.ExtractStackTrace();
                string message = errorMessage + "\nExpected: " + expected + " Received: " + received + "\nStack: " + stack;
                // Every assertion failure is sent under the fixed name ASSERTION_FAILED with Debug
                // severity, so they share one event type and differ only by message.
                ErrorEvent analyticEvent = new ErrorEvent("ASSERTION_FAILED", ErrorEvent.ESeverity.Debug, message);
                _analyticsProvider.SendEvent(analyticEvent);
            }
        }
    }

    /// <summary>
    /// Serializable so Unity can store and edit these flags; both default to on.
    /// </summary>
    [Serializable]
    public class AssertionSystemSettings
    {
        public bool ShowPopupOnError        = true;
        public bool SendAnalyticOnError     = true;
    }
}
