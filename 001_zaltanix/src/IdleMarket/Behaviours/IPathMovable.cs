using UnityEngine;

namespace Zaltanix.IdleMarket.Behaviours
{
    /// <summary>
    /// Something that follows a path of points in order.
    /// </summary>
    public interface IPathMovable
    {
        Vector3[] CurrentPath { get; }

        bool HasFinishedPath { get; }

        void Move(Vector3[] path);
    }
}
