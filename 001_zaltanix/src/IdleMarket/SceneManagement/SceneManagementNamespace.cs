namespace Zaltanix.IdleMarket.SceneManagement
{
    /// <summary>
    /// The main-menu PlayMaker actions, DisplayerBase, Timer and TransformExtensions import this
    /// namespace; it holds no type they call.
    /// </summary>
    internal static class SceneManagementNamespace
    {
    }
}
