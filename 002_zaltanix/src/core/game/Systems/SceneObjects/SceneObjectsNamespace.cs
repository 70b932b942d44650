namespace Zaltanix.Core.Game.Systems.SceneObjects
{
    /// <summary>
    /// The market's world alert imports this namespace; it holds no type it calls.
    /// </summary>
    internal static class SceneObjectsNamespace
    {
    }
}
