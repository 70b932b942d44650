namespace Zaltanix.IdleMarket.Gambling
{
    /// <summary>
    /// Market files import this namespace; it holds no type they call.
    /// </summary>
    internal static class GamblingNamespace
    {
    }
}
