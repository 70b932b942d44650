namespace Zaltanix.Core.Game.Systems
{
    /// <summary>
    /// EnableMainMenu imports this namespace; it holds no type it calls.
    /// </summary>
    internal static class SystemsNamespace
    {
    }
}
