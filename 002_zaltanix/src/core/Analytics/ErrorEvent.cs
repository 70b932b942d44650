using UnityEngine;

namespace Zaltanix.Core.Analytics
{
    /// <summary>
    /// Track an error manually. Useful in some cases to track information about the error
    /// related with the player state, which can be useful to fix bugs.
    /// </summary>
    public class ErrorEvent : IEvent
    {
        public readonly string Name;

        public readonly ESeverity Severity;

        /// <summary>
        /// Message is writable after construction, unlike Name and Severity.
        /// </summary>
        public string Message;


        public ErrorEvent(string name, ESeverity severity, string message)
        {
            Name = name;
            Severity = severity;
            Message = message;
        }

        /// <summary>
        /// Debug is placed after Critical, so comparing severities by numeric value does not rank
        /// it as the lowest.
        /// </summary>
        public enum ESeverity
        {
            Info,
            Warning,
            Error,
            Critical,
            Debug,
            Notification
        }
    }
}
