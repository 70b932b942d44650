namespace zaltanix.localpushnotification
{
    /// <summary>
    /// A local notification to show after a delay in seconds. An id of -1 lets the device pick one.
    /// </summary>
    public class PendingNotification
    {
        public readonly string title;
        public readonly string subtitle;
        public readonly string ticker;
        /// <summary>What the notification is about, for tracking.</summary>
        public readonly string type;
        public readonly double delaySeconds;
        public readonly int id;
        public readonly bool repeating;

        public PendingNotification(string title, string subtitle, string ticker, string type, double delaySeconds, int id, bool repeating)
        {
            this.title = title;
            this.subtitle = subtitle;
            this.ticker = ticker;
            this.type = type;
            this.delaySeconds = delaySeconds;
            this.id = id;
            this.repeating = repeating;
        }
    }
}
