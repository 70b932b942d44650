namespace Zaltanix.Core.Common
{
    /// <summary>
    /// GameSettings imports this namespace; it holds no type it calls.
    /// </summary>
    internal static class CommonNamespace
    {
    }
}
