using UnityEngine;

namespace Zaltanix.IdleMarket.Behaviours
{
    /// <summary>
    /// Something that moves towards a point and can be stopped.
    /// </summary>
    public interface IMovable
    {
        void Move(Vector3 position);

        void Stop();
    }
}
