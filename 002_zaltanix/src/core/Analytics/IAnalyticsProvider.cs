namespace Zaltanix.Core.Analytics
{
    /// <summary>
    /// An analytics backend: lifecycle calls and events; SendEvent tells whether the event was sent.
    /// </summary>
    public interface IAnalyticsProvider
    {
        void Initialize();

        void SetUserId(string userId);

        void SetCurrencyCode(string currencyCode);

        void Pause();

        void Resume();

        bool SendEvent(IEvent analyticsEvent);
    }
}
