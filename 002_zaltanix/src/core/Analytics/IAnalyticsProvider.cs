namespace Zaltanix.Core.Analytics
{
    /// <summary>
    /// An analytics back end the game reports its events to.
    /// </summary>
    public interface IAnalyticsProvider
    {
        void Initialize();

        void SetUserId(string userId);

        /// <summary>
        /// False when the provider did not send the event.
        /// </summary>
        bool SendEvent(IEvent analyticsEvent);
    }
}
