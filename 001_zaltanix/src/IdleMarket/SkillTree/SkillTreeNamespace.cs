namespace Zaltanix.IdleMarket.SkillTree
{
    /// <summary>
    /// Market files import this namespace; it holds no type they call.
    /// </summary>
    internal static class SkillTreeNamespace
    {
    }
}
