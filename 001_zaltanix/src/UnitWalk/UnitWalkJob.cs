/*
 * Places each registered transform according to its unit's current segment at the given time. It
 * runs in parallel over the TransformAccessArray, where transform index i reads segments[i].
 */
using Unity.Collections;
using Unity.Jobs;
using UnityEngine;
using UnityEngine.Jobs;

namespace Zaltanix.UnitWalk
{
    public struct UnitWalkJob : IJobParallelForTransform
    {
        [ReadOnly] public NativeArray<UnitWalkSegment> segments;
        [ReadOnly] public float time;
        
        public void Execute(int index, TransformAccess transform)
        {
            UnitWalkSegment segment = segments[index];
            
            // Units that are not walking keep their transform untouched.
            if (segment.inUse <= 0)
            {
                return;
            }
            // Before the start, or with no duration (zero length or NaN), the unit sits at Start.
            // After StartTime + MaxTimeToReachEnd it sits at End.
            if (time < segment.StartTime)
            {
                transform.position =  segment.Start;
            }
            else if (double.IsNaN(segment.MaxTimeToReachEnd) || segment.MaxTimeToReachEnd == 0)
            {
                transform.position =  segment.Start;
            }
            else if (time > segment.StartTime + segment.MaxTimeToReachEnd)
            {
                transform.position = segment.End;
            }
            else
            { 
                // Quadratic Bezier with curvePivotPoint as the control point, facing along its
                // derivative. At t 0.5 the position is 0.25 Start + 0.5 pivot + 0.25 End.
                if (segment.isCurve == 1)
                {
                    float t = (float)(time - segment.StartTime) / (float)segment.MaxTimeToReachEnd;
                    float u = 1f - t;
                    transform.position  = (u * u * segment.Start) + (2f * u * t * segment.curvePivotPoint) + (t * t * segment.End);
                    transform.rotation = Quaternion.LookRotation(
                        2f * (1f - t) * (segment.curvePivotPoint - segment.Start) + 2f * t * (segment.End - segment.curvePivotPoint)
                    );
                }
                else
                {
                    // For example, StartTime 10, duration 2 and time 11 give t 0.5, halfway along
                    // Displacement.
                    float t = (float)(time - segment.StartTime) / (float)segment.MaxTimeToReachEnd;
                    transform.position = segment.Start + (segment.Displacement * t);
                }
            }
        }
    }
}
