using UnityEngine;

namespace Zaltanix.UnitWalk
{
    /// <summary>
    /// One timed straight (or quadratic Bezier) piece of a walk, blittable so the walk job can read
    /// it: the unit goes from Start to End between StartTime and StartTime + MaxTimeToReachEnd.
    /// </summary>
    public struct UnitWalkSegment
    {
        public int inUse;
        public int isCurve;
        public double StartTime;
        public double EndTime;
        public double MaxTimeToReachEnd;
        public Vector3 Start;
        public Vector3 End;
        public Vector3 Direction;
        public Vector3 Displacement;
        public Vector3 curvePivotPoint;
    }
}
