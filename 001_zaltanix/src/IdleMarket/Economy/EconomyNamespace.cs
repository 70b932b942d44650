namespace Zaltanix.IdleMarket.Economy
{
    /// <summary>
    /// Market files import this namespace; it holds no type they call.
    /// </summary>
    internal static class EconomyNamespace
    {
    }
}
