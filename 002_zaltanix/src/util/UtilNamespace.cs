namespace zaltanix.util
{
    /// <summary>
    /// The UI and tutorial tasks import this namespace; it holds no type they call.
    /// </summary>
    internal static class UtilNamespace
    {
    }
}
