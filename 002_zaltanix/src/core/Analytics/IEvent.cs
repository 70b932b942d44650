namespace Zaltanix.Core.Analytics
{
    /// <summary>
    /// An event that analytics providers send.
    /// </summary>
    public interface IEvent
    {
    }
}
