namespace Zaltanix.Core.Game.Base.Model.Sales
{
    /// <summary>
    /// The resource slots of a sale's in-app (InAppStaticModel.GetResourceAmount's index): its
    /// first slot holds the game's gems.
    /// </summary>
    public static class ResourceType
    {
        public const int GAMES = 0;
    }
}
