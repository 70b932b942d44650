namespace Zaltanix.Core.Analytics
{
    /// <summary>
    /// Marker for every event an analytics provider sends.
    /// </summary>
    public interface IEvent
    {
    }
}
