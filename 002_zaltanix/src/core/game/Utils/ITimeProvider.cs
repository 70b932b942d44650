namespace Zaltanix.Core.Game.Utils
{
    /// <summary>
    /// A clock in whole seconds (the server time's timestamp).
    /// </summary>
    public interface ITimeProvider
    {
        int Time { get; }
    }
}
