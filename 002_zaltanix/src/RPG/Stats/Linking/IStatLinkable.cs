namespace Zaltanix.RPG.Stats.Linking
{
    /// <summary>
    /// Marks a stat that StatLinkers can feed (Stat). No caller reaches it through this interface.
    /// </summary>
    public interface IStatLinkable
    {
    }
}
