using System.Collections.Generic;

namespace Zaltanix.Kernel.Collections
{
    /// <summary>
    /// A collection whose elements are held either partially or completely.
    /// </summary>
    public interface IPartialDataCollection<T> : ICollection<T>
    {
        bool IsComplete(T element);
        bool IsPartial(T element);
        void SetAsPartial(T element);
        void SetAsComplete(T element);
    }
}
