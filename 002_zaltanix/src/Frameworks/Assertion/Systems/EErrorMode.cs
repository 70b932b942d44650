namespace Zaltanix.Frameworks.Assertion.Systems
{
    /// <summary>
    /// When a check reports: OnFalse reports a check that fails; any other mode reports a check
    /// that holds.
    /// </summary>
    public enum EErrorMode
    {
        OnFalse,
        ASSERTION
    }
}
