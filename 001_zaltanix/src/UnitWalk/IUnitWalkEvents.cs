using UnityEngine;

namespace Zaltanix.UnitWalk
{
    /// <summary>
    /// Receives the walk's progress from its UnitWalkController.
    /// </summary>
    public interface IUnitWalkEvents
    {
        void OnSegmentCompleted(Vector3 newDirection);

        void OnPathCompleted();
    }
}
