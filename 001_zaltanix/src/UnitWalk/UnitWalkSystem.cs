/*
 * Owns the segment and transform arrays that all units walk through, and runs the job that moves
 * them. Controllers write their current segment by handle. Each frame, StartJob advances the
 * clock, copies the segments into a second array and schedules UnitWalkJob; EndJob waits for it;
 * and ProcessEvents advances units whose segment has ended. It also passes on route cache calls.
 */
using System.Collections.Generic;
using Unity.Collections;
using Unity.Jobs;
using UnityEngine;
using UnityEngine.Jobs;

namespace Zaltanix.UnitWalk
{
    

    public class UnitWalkSystem
    {
        public const int MAX_SIMULATENOUS_PEOPLE = 2500;
        private NativeArray<UnitWalkSegment> _segments;
        /// <summary>
        /// The job reads this copy, so main-thread writes to _segments do not race the running job.
        /// </summary>
        private NativeArray<UnitWalkSegment> _segmentsNative;
        private TransformAccessArray _transforms;
        private int _segmentAssignedCounter = 0;
        private JobHandle _unitJobHandle;
        private List<UnitWalkController> _activeUnits = new List<UnitWalkController>();
        private List<UnitWalkController> _unitsToRemove = new List<UnitWalkController>();

        private bool _initialized = false;
        private UnitWalkCache _unitWalkCache = new UnitWalkCache();
        private float _currentTime;
        /// <summary>
        /// Writes applied to _segments by handle just before the next copy; a later write to the
        /// same handle replaces an earlier one.
        /// </summary>
        private Dictionary<int, UnitWalkSegment> _pendentSegmentWrites = new Dictionary<int, UnitWalkSegment>();

        /// <summary>
        /// The arrays are allocated once; later calls only reset the clock.
        /// </summary>
        public void Initialize(float startTime)
        {
            if (!_initialized)
            {
                _segments = new NativeArray<UnitWalkSegment>(MAX_SIMULATENOUS_PEOPLE, Allocator.Persistent);
                _segmentsNative = new NativeArray<UnitWalkSegment>(MAX_SIMULATENOUS_PEOPLE, Allocator.Persistent);
                _transforms = new TransformAccessArray(MAX_SIMULATENOUS_PEOPLE);
                _unitWalkCache.Initialize();
                _initialized = true;
            }

            _currentTime = startTime;
        }

        /// <summary>
        /// The handle is the transform's index in the array, which is also its segment index in the
        /// job. Handles beyond MAX_SIMULATENOUS_PEOPLE - 1 fall outside the segment arrays.
        /// </summary>
        public int AddNewUnit(Transform visual)
        {
            _transforms.Add(visual);
            _segmentAssignedCounter++;
            return _segmentAssignedCounter - 1;
        }

        public float GetCurrentTime()
        {
            return _currentTime;
        }

        public UnitWalkSegment GetSegment(int handle)
        {
            return _segments[handle];
        }

        public void SetSegment(int handle, UnitWalkSegment segment)
        {
            _segments[handle] = segment;
        }

        public void AddUnitActive(UnitWalkController unit)
        {
            _activeUnits.Add(unit);
        }

        /// <summary>
        /// Removal waits for ProcessEvents, because units call this from inside its loop over the
        /// active list, and changing that list there would throw.
        /// </summary>
        public void RemoveUnitActive(UnitWalkController unit)
        {
            if (_activeUnits.Contains(unit))
            {
                _unitsToRemove.Add(unit);
            }
        }

        public void ProcessEvents()
        {
            foreach (UnitWalkController unit in _activeUnits)
            {
                // The comparison is strict: with EndTime 12.0, time 12.0 waits and 12.02
                // completes. Each unit advances one segment per listing per call.
                if (_segments[unit.jobHandle].EndTime < _currentTime)
                {
                    unit.OnSegmentCompleted();
                }
            }

            while (_unitsToRemove.Count > 0)
            {
                _activeUnits.Remove(_unitsToRemove[0]);
                _unitsToRemove.RemoveAt(0);
            }
        }


        /// <summary>
        /// EndJob must complete the previous job before this copies into the array that job reads.
        /// </summary>
        public void StartJob(float deltaTime)
        {
            _currentTime += deltaTime;
            
            
            foreach (KeyValuePair<int, UnitWalkSegment> pair in _pendentSegmentWrites)
            {
                _segments[pair.Key] = pair.Value;
            }
            _pendentSegmentWrites.Clear();
            _segments.CopyTo(_segmentsNative);
            
            var moveJob = new UnitWalkJob()
            {
                segments = _segmentsNative,
                time = _currentTime,
            };
            _unitJobHandle = moveJob.Schedule(_transforms);
        }

        public void EndJob()
        {
            _unitJobHandle.Complete();
        }

        /// <summary>
        /// Call this after EndJob, so no job still reads these arrays.
        /// </summary>
        public void Finish()
        {
            _segments.Dispose();
            _segmentsNative.Dispose();
            _transforms.Dispose();
        }

        public void Reset()
        {
            // ForceStopWalk only queues removals, so looping over the active list here is allowed;
            // both lists are replaced afterwards.
            for (int i = 0; i < _activeUnits.Count; i++)
            {
                _activeUnits[i].ForceStopWalk();
            }

            _activeUnits = new List<UnitWalkController>();
            _unitsToRemove = new List<UnitWalkController>();
        }
        
        public UnitWalkModel GetFromCache(string from, string to)
        {
            return _unitWalkCache.GetFromCache(from, to);
        }

        public void AddToCache(string from, string to, UnitWalkModel model)
        {
            _unitWalkCache.AddToCache(from, to, model);
        }
    }
}
