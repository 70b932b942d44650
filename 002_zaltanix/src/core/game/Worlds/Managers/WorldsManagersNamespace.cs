namespace Zaltanix.Core.Game.Worlds.Managers
{
    /// <summary>
    /// Market files import this namespace; it holds no type they call.
    /// </summary>
    internal static class WorldsManagersNamespace
    {
    }
}
