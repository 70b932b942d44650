namespace Zaltanix.IdleMarket.Level
{
    /// <summary>
    /// The office manager's improvements tab imports this namespace; it holds no type it calls.
    /// </summary>
    internal static class LevelNamespace
    {
    }
}
