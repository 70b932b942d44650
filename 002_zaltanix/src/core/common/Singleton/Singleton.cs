namespace Zaltanix.Core.Common.Singleton
{
    /// <summary>
    /// The namespace that GameDynamicModel and GameSettings import (Zaltanix.Core.Common and its
    /// Singleton child). No file of the first commit uses a member of it.
    /// </summary>
    public abstract class Singleton<T> where T : class
    {
    }
}
