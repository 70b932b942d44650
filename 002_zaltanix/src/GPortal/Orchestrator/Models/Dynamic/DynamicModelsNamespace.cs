namespace Zaltanix.GPortal.Orchestrator.Models.Dynamic
{
    /// <summary>
    /// Market files import this namespace; it holds no type they call.
    /// </summary>
    internal static class DynamicModelsNamespace
    {
    }
}
