namespace Zaltanix.GPortal.Game.Tournaments
{
    /// <summary>
    /// Market files import this namespace; it holds no type they call.
    /// </summary>
    internal static class TournamentsNamespace
    {
    }
}
