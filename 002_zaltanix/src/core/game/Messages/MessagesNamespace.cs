namespace Zaltanix.Core.Game.Messages
{
    /// <summary>
    /// The path-finding system imports this namespace; it holds no type it calls.
    /// </summary>
    internal static class MessagesNamespace
    {
    }
}
