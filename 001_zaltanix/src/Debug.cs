using System;
using UnityEngine;
using Object = UnityEngine.Object;

#pragma warning disable

/// <summary>
/// In the global namespace this class wins over the imported UnityEngine.Debug, so unqualified
/// Debug calls in scripts land here; that is why this file qualifies UnityEngine.Debug in full.
/// </summary>
public class Debug
{
    public static bool isDebugBuild
    {
        // True in the editor and in builds made with the Development Build option.
        get { return UnityEngine.Debug.isDebugBuild; }
    }

    /// <summary>
    /// Disables the logs.
    /// </summary>
    public static void DisableLogs()
    {
        // This switches off the shared unityLogger, which also silences direct UnityEngine.Debug
        // calls anywhere until EnableLogs runs.
        UnityEngine.Debug.unityLogger.logEnabled = false;
    }

    /// <summary>
    /// Enables the logs.
    /// </summary>
    public static void EnableLogs()
    {
        UnityEngine.Debug.unityLogger.logEnabled = true;
    }

    /// <summary>
    /// Logs message to the Unity Console (using <see cref="UnityEngine.Debug.Log(object)"/>)
    /// </summary>
    /// <param name="message">String or object to be converted to string representation for display.</param>

    [System.Diagnostics.Conditional("DEVELOPMENT_BUILD"), System.Diagnostics.Conditional("UNITY_EDITOR")]
    static void InternalLog(object message)
    {
        // The Conditional attributes remove every call to this and the other Internal methods,
        // argument evaluation included, unless the calling code defines DEVELOPMENT_BUILD or
        // UNITY_EDITOR.
        UnityEngine.Debug.Log(message);
    }

    /// <summary>
    /// Logs message to the Unity Console (using <see cref="UnityEngine.Debug.Log(object, Object)"/>).
    /// </summary>
    /// <param name="message">String or object to be converted to string representation for display.</param>
    /// <param name="sender">Object to which the message applies.</param>

    [System.Diagnostics.Conditional("DEVELOPMENT_BUILD"), System.Diagnostics.Conditional("UNITY_EDITOR")]
    static void InternalLog(object message, UnityEngine.Object sender)
    {
        UnityEngine.Debug.Log(message, sender);
    }

    /// <summary>
    /// Logs message to the Unity Console (using <see cref="UnityEngine.Debug.LogFormat(string, object[])"/>).
    /// </summary>
    /// <param name="message">String or object to be converted to string representation for display.</param>

    [System.Diagnostics.Conditional("DEVELOPMENT_BUILD"), System.Diagnostics.Conditional("UNITY_EDITOR")]
    static void InternalLogFormat(string message)
    {
        // The message is read as a format string with no arguments, so literal braces must be
        // written doubled.
        UnityEngine.Debug.LogFormat(message);
    }

    /// <summary>
    /// Logs message to the Unity Console (using <see cref="UnityEngine.Debug.LogFormat(string, object[])"/>).
    /// </summary>
    /// <param name="message">String or object to be converted to string representation for display.</param>
    /// <param name="sender">Object to which the message applies.</param>

    [System.Diagnostics.Conditional("DEVELOPMENT_BUILD"), System.Diagnostics.Conditional("UNITY_EDITOR")]
    static void InternalLogFormat(string message, UnityEngine.Object sender)
    {
        // This binds to LogFormat(string, params object[]), so sender fills placeholder {0} and is
        // not attached as the console context object; the warning and error Format methods bind
        // the same way.
        UnityEngine.Debug.LogFormat(message, sender);
    }

    /// <summary>
    /// Logs message to the Unity Console (using <see cref="UnityEngine.Debug.LogWarning(object)"/>.
    /// </summary>
    /// <param name="message">String or object to be converted to string representation for display.</param>

    [System.Diagnostics.Conditional("DEVELOPMENT_BUILD"), System.Diagnostics.Conditional("UNITY_EDITOR")]
    static void InternalLogWarning(object message)
    {
        UnityEngine.Debug.LogWarning(message);
    }

    /// <summary>
    /// Logs message to the Unity Console (using <see cref="UnityEngine.Debug.LogWarning(object, Object)"/>).
    /// </summary>
    /// <param name="message">String or object to be converted to string representation for display.</param>
    /// <param name="sender">Object to which the message applies.</param>

    [System.Diagnostics.Conditional("DEVELOPMENT_BUILD"), System.Diagnostics.Conditional("UNITY_EDITOR")]
    static void InternalLogWarning(object message, UnityEngine.Object sender)
    {
        UnityEngine.Debug.LogWarning(message, sender);
    }

    /// <summary>
    /// Logs warning message to the Unity Console (using <see cref="UnityEngine.Debug.LogWarningFormat(string, object[])"/>).
    /// </summary>
    /// <param name="message">String or object to be converted to string representation for display.</param>

    [System.Diagnostics.Conditional("DEVELOPMENT_BUILD"), System.Diagnostics.Conditional("UNITY_EDITOR")]
    static void InternalLogWarningFormat(string message)
    {
        UnityEngine.Debug.LogWarningFormat(message);
    }

    /// <summary>
    /// Logs warning message to the Unity Console (using <see cref="UnityEngine.Debug.LogWarningFormat(string, object[])"/>).
    /// </summary>
    /// <param name="sender">Object to which the message applies.</param>
    /// <param name="message">String or object to be converted to string representation for display.</param>

    [System.Diagnostics.Conditional("DEVELOPMENT_BUILD"), System.Diagnostics.Conditional("UNITY_EDITOR")]
    static void InternalLogWarningFormat(string message, UnityEngine.Object sender)
    {
        UnityEngine.Debug.LogWarningFormat(message, sender);
    }

    /// <summary>
    /// Logs message to the Unity Console (using <see cref="UnityEngine.Debug.LogError(object)"/>).
    /// </summary>
    /// <param name="message">String or object to be converted to string representation for display.</param>

    [System.Diagnostics.Conditional("DEVELOPMENT_BUILD"), System.Diagnostics.Conditional("UNITY_EDITOR")]
    static void InternalLogError(string message)
    {
        UnityEngine.Debug.LogError(message);
    }

    /// <summary>
    /// Logs error message to the Unity Console (using <see cref="UnityEngine.Debug.LogError(object, Object)"/>).
    /// </summary>
    /// <param name="message">String or object to be converted to string representation for display.</param>
    /// <param name="sender">Object to which the message applies.</param>

    [System.Diagnostics.Conditional("DEVELOPMENT_BUILD"), System.Diagnostics.Conditional("UNITY_EDITOR")]
    static void InternalLogError(string message, UnityEngine.Object sender)
    {
        UnityEngine.Debug.LogError(message, sender);
    }

    /// <summary>
    /// Logs error message to the Unity Console (using <see cref="UnityEngine.Debug.LogErrorFormat(string, object[])"/>).
    /// </summary>
    /// <param name="message">String or object to be converted to string representation for display.</param>

    [System.Diagnostics.Conditional("DEVELOPMENT_BUILD"), System.Diagnostics.Conditional("UNITY_EDITOR")]
    static void InternalLogErrorFormat(string message)
    {
        UnityEngine.Debug.LogErrorFormat(message);
    }

    /// <summary>
    /// Logs error message to the Unity Console (using <see cref="UnityEngine.Debug.LogErrorFormat(string, object[])"/>).
    /// </summary>
    /// <param name="sender">Object to which the message applies.</param>
    /// <param name="message">String or object to be converted to string representation for display.</param>

    [System.Diagnostics.Conditional("DEVELOPMENT_BUILD"), System.Diagnostics.Conditional("UNITY_EDITOR")]
    static void InternalLogErrorFormat(string message, UnityEngine.Object sender)
    {
        UnityEngine.Debug.LogErrorFormat(message, sender);
    }

    [System.Diagnostics.Conditional("DEVELOPMENT_BUILD"), System.Diagnostics.Conditional("UNITY_EDITOR")]
    static void InternalLogAssert(string message) { }

    [System.Diagnostics.Conditional("DEVELOPMENT_BUILD"), System.Diagnostics.Conditional("UNITY_EDITOR")]
    static void InternalLogAssert(string message, UnityEngine.Object sender) { }

    [System.Diagnostics.Conditional("DEVELOPMENT_BUILD"), System.Diagnostics.Conditional("UNITY_EDITOR")]
    static void InternalLogAssertFormat(string message) { }

    [System.Diagnostics.Conditional("DEVELOPMENT_BUILD"), System.Diagnostics.Conditional("UNITY_EDITOR")]
    static void InternalLogAssertFormat(string message, UnityEngine.Object sender) { }

    /// <summary>
    /// Logs an exception message to the Unity console.
    /// </summary>
    /// <param name="exception">Runtime Exception.</param>

    [System.Diagnostics.Conditional("DEVELOPMENT_BUILD"), System.Diagnostics.Conditional("UNITY_EDITOR")]
    static void InternalLogException(Exception exception)
    {
        UnityEngine.Debug.LogException(exception);
    }

    /// <summary>
    /// Logs an exception message to the Unity console.
    /// </summary>
    /// <param name="exception">Runtime Exception.</param>
    /// <param name="sender">Object to which the message applies.</param>

    [System.Diagnostics.Conditional("DEVELOPMENT_BUILD"), System.Diagnostics.Conditional("UNITY_EDITOR")]
    static void InternalLogException(Exception exception, UnityEngine.Object sender)
    {
        UnityEngine.Debug.LogException(exception, sender);
    }

    public static void Log(object message)
    {
        InternalLog(message);
    }

    public static void Log(object message, object sender)
    {
        InternalLog(message, sender as UnityEngine.Object);
    }

    public static void LogFormat(string message)
    {
        InternalLogFormat(message);
    }

    public static void LogFormat(string message, object sender)
    {
        InternalLogFormat(message, sender as UnityEngine.Object);
    }

    public static void LogWarning(object message)
    {
        InternalLogWarning(message);
    }

    public static void LogWarning(object message, object sender)
    {
        InternalLogWarning(message, sender as UnityEngine.Object);
    }

    public static void LogWarningFormat(string message)
    {
        InternalLogWarningFormat(message);
    }

    public static void LogWarningFormat(string message, object sender)
    {
        InternalLogWarningFormat(message, sender as UnityEngine.Object);
    }

    public static void LogError(object message, object sender)
    {
        InternalLogError(message + "", sender as UnityEngine.Object);
    }

    public static void LogError(object message)
    {
        InternalLogError(message + "");
    }

    public static void LogErrorFormat(string message)
    {
        InternalLogErrorFormat(message);
    }

    public static void LogErrorFormat(string message, object sender)
    {
        InternalLogErrorFormat(message, sender as UnityEngine.Object);
    }

    public static void LogException(Exception exception)
    {
        InternalLogException(exception);
    }

    public static void LogException(Exception exception, object sender)
    {
        InternalLogException(exception, sender as UnityEngine.Object);
    }

    public static void Assert(object message)
    {
        InternalLogAssert(message + "");
    }

    public static void Assert(object message, object sender)
    {
        InternalLogAssert(message + "", sender as UnityEngine.Object);
    }

    public static void AssertFormat(string message)
    {
        InternalLogAssertFormat(message);
    }

    public static void AssertFormat(string message, object sender)
    {
        InternalLogAssertFormat(message, sender as UnityEngine.Object);
    }

    public static void Break()
    {
    }

    /// <summary>
    /// Draws a line between specified start and end points.
    /// </summary>
    public static void DrawLine(Vector3 a, Vector3 b)
    {
        // Shows only in the Scene view, or in the Game view with gizmos on; without a duration the
        // white line lasts a single frame.
        UnityEngine.Debug.DrawLine(a, b);
    }

    /// <summary>
    /// Draws a line between specified start and end points.
    /// </summary>
    /// <param name="color">Color of the line.</param>
    public static void DrawLine(Vector3 a, Vector3 b, Color color)
    {
        UnityEngine.Debug.DrawLine(a, b, color);
    }

    /// <summary>
    /// Draws a line between specified start and end points.
    /// </summary>
    /// <param name="color">Color of the line.</param>
    /// <param name="distance">Duration of time in seconds the line will be visible for.</param>
    public static void DrawLine(Vector3 a, Vector3 b, Color color, float distance)
    {
        // A duration of zero keeps the line for one frame only.
        UnityEngine.Debug.DrawLine(a, b, color, distance);
    }

    public static void DrawRay(Vector3 a, Vector3 b)
    {
    }

    public static void DrawRay(Vector3 a, Vector3 b, Color color)
    {
    }

    public static void DrawRay(Vector3 a, Vector3 b, Color color, float distance)
    {
    }

    #region Debug Commands
    static string[] Chop(string value, int length)
    {
        int len = value.Length;

        // Rounds up. Example: a 10-character value with length 4 gives (10 + 3) / 4 = 3 pieces. An
        // empty value gives an empty array, a zero length throws DivideByZeroException, and a null
        // value throws before this line.
        int i = (len + length - 1) / length; // составляет все до остатка, который может быть 0

        string[] results = new string[i];

        for (int j = 0; j < i; j++)
        {
            // Each piece takes length characters or whatever remains; in the example len runs 10,
            // 6, 2, so the pieces hold 4, 4 and 2 characters.
            results[j] = value.Substring(j * length, (Mathf.Min(length, len)));
            len -= length;
        }

        return results;
    }
    #endregion
}
