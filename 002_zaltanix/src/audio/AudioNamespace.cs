namespace zaltanix.audio
{
    /// <summary>
    /// The tutorial tasks and actions import this namespace; it holds no type they call.
    /// </summary>
    internal static class AudioNamespace
    {
    }
}
