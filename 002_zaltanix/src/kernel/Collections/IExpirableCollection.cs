using System.Collections.Generic;

namespace Zaltanix.Kernel.Collections
{
    /// <summary>
    /// A collection whose elements expire a while after their last update.
    /// </summary>
    public interface IExpirableCollection<T> : ICollection<T>
    {
        bool IsExpired(T element);
        float LastUpdateTime(T element);
        void SetAsUpdated(T element);
        int CalculateTimeToExpire(T element);
    }
}
