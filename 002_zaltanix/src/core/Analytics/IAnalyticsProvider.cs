namespace Zaltanix.Core.Analytics
{
    /// <summary>
    /// Where analytics events go. The web call engine injects one.
    /// </summary>
    public interface IAnalyticsProvider
    {
    }
}
