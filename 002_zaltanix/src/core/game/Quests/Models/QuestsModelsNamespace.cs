namespace Zaltanix.Core.Game.Quests.Models
{
    /// <summary>
    /// Market files import this namespace; it holds no type they call.
    /// </summary>
    internal static class QuestsModelsNamespace
    {
    }
}
