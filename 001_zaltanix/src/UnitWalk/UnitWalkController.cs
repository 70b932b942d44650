/*
 * Turns a route into timed walk segments for one unit and hands them one at a time to the shared
 * UnitWalkSystem, whose job moves the unit's transform. MoveWithPathfinding replays a cached route
 * when the point names match; otherwise it asks the Seeker, whose callback resolves the points
 * into a ring of segments in the model. MoveWithPath resolves the given points directly. StartWalk
 * publishes the first segment and marks the unit active, and the system then calls
 * OnSegmentCompleted as each segment's end time passes until the ring is empty. Initialize must
 * run first, because every other call uses its job handle.
 */
using System;
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zaltanix.UnitWalk
{
    public class UnitWalkController : MonoBehaviour
    {
        #region Inspector

        [SerializeField] private Seeker _seeker;
        public float speedForPath;

        #endregion

        #region Protected Fields

        /// <summary>
        /// In degrees, since Vector3.Angle returns degrees: a corner that turns more than this
        /// becomes a curve when curves are on.
        /// </summary>
        protected const float _angleToSetAsCurve = 5;
        /// <summary>
        /// World distance before and after a corner at which its curve begins and ends.
        /// </summary>
        protected const float _curveTurnDistance = 1.4f;

        #endregion

        #region Fields

        public const bool ENABLE_CURVE = true;
        public const bool DISABLE_CURVE = false;
        /// <summary>
        /// This unit's index in the system's segment and transform arrays; it is -1 until
        /// Initialize runs.
        /// </summary>
        public int jobHandle => _myJobHandle;

        private bool _initialized;
        /// <summary>
        /// The seeker result currently held, claimed so it stays valid, and released when a newer
        /// result replaces it.
        /// </summary>
        private ABPath _calculatedPath;
        private UnitWalkModel _model = new UnitWalkModel();
        private UnitWalkSystem _unitWalkSystem;
        private IUnitWalkEvents _eventReceiver;
        private int _myJobHandle = -1;
        private string _pointFromName;
        private string _pointToName;
        private Transform _visualUnit;
        /// <summary>
        /// Kept from the last resolved path for FinishInstantly.
        /// </summary>
        private Vector3 _lastPointInPath;
        private Vector3 _lastDirectionInPath;

        /// <summary>
        /// While this is set, the next seeker result goes to the callback instead of starting a
        /// walk, and MoveWithPathfinding returns without doing anything.
        /// </summary>
        private bool _isManualPathCalculating;
        private Action<List<Vector3>> _manualPathCalculationCallback;

        #endregion

        /// <summary>
        /// Calling again is allowed: the handle from the first call is kept and the walk state is
        /// cleared. Passing false for enableCurves never turns curves back off once an earlier call
        /// turned them on.
        /// </summary>
        public void Initialize(UnitWalkSystem unitWalkSystem, Transform visualUnit, IUnitWalkEvents eventReceiver, bool enableCurves = false)
        {
            _unitWalkSystem = unitWalkSystem;
            _eventReceiver = eventReceiver;
            _visualUnit = visualUnit;

            // Only the first call registers the transform, so this controller never holds two
            // slots.
            if (!_initialized)
            {
                _myJobHandle = unitWalkSystem.AddNewUnit(visualUnit);
            }

            ResetPathfinding();
            if (enableCurves)
            {
                _model.useCurves = true;
            }

            _initialized = true;
        }

        private void ResetPathfinding()
        {
            // Segments are structs held in a NativeArray, so this copy is edited and written back.
            // Clearing inUse stops the job from moving this unit.
            UnitWalkSegment currentSegment = _unitWalkSystem.GetSegment(_myJobHandle);
            currentSegment.inUse = 0;
            _unitWalkSystem.SetSegment(_myJobHandle, currentSegment);
            ResetSegments();


            if (_seeker != null)
            {
                // Removing before adding keeps a single subscription across repeated Initialize
                // calls. Delegates with the same target and method compare equal, so Remove finds
                // the earlier one.
                _seeker.pathCallback = (OnPathDelegate) Delegate.Remove(_seeker.pathCallback, new OnPathDelegate(OnPathCalculationCompleted));
                _seeker.pathCallback = (OnPathDelegate) Delegate.Combine(_seeker.pathCallback, new OnPathDelegate(OnPathCalculationCompleted));
            }
        }

        /// <summary>
        /// Asks the seeker for a path without walking it; the result's vectorPath is handed to
        /// onPathCalculated.
        /// </summary>
        public void CalculatePath(Vector3 startPoint, Vector3 endPoint, Action<List<Vector3>> onPathCalculated)
        {
            _isManualPathCalculating = true;
            _manualPathCalculationCallback = onPathCalculated;
            _seeker.StartPath(startPoint, endPoint);
        }

        private void OnManualPathCalculationFinished(Path path)
        {
            _isManualPathCalculating = false;

            _manualPathCalculationCallback?.Invoke(path.vectorPath);
        }

        public void MoveWithPathfinding(Vector3 fromPoint, Vector3 targetPoint, string from = "", string to = "")
        {
            if (_isManualPathCalculating)
                return;

            // Stopping rewinds the ring to slot 0, which the cache replay and the cached copies
            // assume.
            ForceStopWalk();
            _pointFromName = from;
            _pointToName = to;

            // Empty names skip the cache. With names A and B, a route cached as A-B is replayed
            // without pathfinding.
            if (from != "")
            {
                UnitWalkModel cacheModel = _unitWalkSystem.GetFromCache(from, to);
                if (cacheModel != null) //try get from cache first
                {
                    OnPathcompleteFromCache(cacheModel);
                    return;
                }
            }

            // Cancelling first keeps an older pending request from starting a walk after this one.
            _seeker.CancelCurrentPathRequest();
            _seeker.StartPath(fromPoint, targetPoint);
        }

        private void SetNativeSegment(UnitWalkSegment segment)
        {
            _unitWalkSystem.SetSegment(_myJobHandle, segment);
        }

        private void OnPathCalculationCompleted(Path _p)
        {
            // A manual request takes this result, so no walk starts.
            if (_isManualPathCalculating)
            {
                OnManualPathCalculationFinished(_p);
                return;
            }

            ABPath p = _p as ABPath;

            if (p == null)
            {
                throw new Exception("This function only handles ABPaths, do not use special path types");
            }
            p.Claim(this);
            //If the path failed, release it and return.
            if (p.error)
            {
                p.Release(this);
                return;
            }

            if (_calculatedPath != null)
            {
                _calculatedPath.Release(this);
            }


            _calculatedPath = p;
            ResolvePath(p.vectorPath);
            StartWalk();
        }

        /// <summary>
        /// Reports the first segment's direction before the unit moves, publishes that segment to
        /// the job, and adds the unit to the active list the system polls.
        /// </summary>
        private void StartWalk()
        {
            _eventReceiver.OnSegmentCompleted(GetCurrentSegment().Direction);
            SetNativeSegment(GetCurrentSegment());
            _unitWalkSystem.AddUnitActive(this);
        }

        /// <summary>
        /// Replays a cached route starting now. Slots are copied in order from 0 up to the first
        /// whose inUse is not 1, and each is retimed to start when the previous one ends.
        /// </summary>
        private void OnPathcompleteFromCache(UnitWalkModel cacheModel)
        {
            float currentSystemTimeTime = _unitWalkSystem.GetCurrentTime();
            _model.CurrentReadSegment = 0;
            _model.CurrentWriterSegment = 0;
            for (int i = 0; i < UnitWalkModel.MAX_SEGMENTS; i++)
            {
                UnitWalkSegment segment = cacheModel.Segments[i];
                if (segment.inUse != 1)
                {
                    break;
                }

                // For example, Start (0,0,0), End (3,0,4) and speed 2.5 give length 5 and 2
                // seconds, so a segment starting at 10 ends at 12.
                float endTime = currentSystemTimeTime + (segment.End - segment.Start).magnitude / speedForPath;
                segment.StartTime = currentSystemTimeTime;
                segment.EndTime = endTime;
                segment.MaxTimeToReachEnd = endTime - currentSystemTimeTime;
                currentSystemTimeTime = endTime;
                _model.Segments[i] = segment;
                _model.CurrentWriterSegment = (_model.CurrentWriterSegment + 1) % UnitWalkModel.MAX_SEGMENTS;
            }

            StartWalk();
        }

        /// <summary>
        /// Replaces a walk in progress. A manual path has no point names, so it is not cached.
        /// </summary>
        public void MoveWithPath(List<Vector3> pathPoints)
        {
            // A unit that is not walking may still wait for its removal from the active list,
            // which the new walk's StartWalk cancels out, so only a walk in progress is stopped.
            if (GetCurrentSegment().inUse == 1) ForceStopWalk();
            _pointFromName = "";
            _pointToName = "";

            // Cancelling keeps a pending seeker result from replacing this walk.
            if (_seeker != null)
            {
                _seeker.CancelCurrentPathRequest();
            }

            ResolvePath(pathPoints);
            StartWalk();
        }

        /// <summary>
        /// Point turnDistance past a, toward b: a (0,0,0), b (10,0,0) and 1.4 give (1.4,0,0).
        /// </summary>
        private Vector3 CalculateInTurnPoint(Vector3 a, Vector3 b, float turnDistance)
        {
            Vector3 dir = (b - a).normalized;
            return a + dir * turnDistance;
        }

        /// <summary>
        /// Point turnDistance before b on the line from a: the same inputs give (8.6,0,0).
        /// </summary>
        private Vector3 CalculateOutTurnPoint(Vector3 a, Vector3 b, float turnDistance)
        {
            Vector3 dir = (b - a).normalized;
            return b - dir * turnDistance;
        }

        /// <summary>
        /// Appends segments at the writer index, each starting when the previous one ends, counted
        /// from the system's current time. Fewer than two points add nothing. A route with names is
        /// cached afterwards.
        /// </summary>
        private void ResolvePath(List<Vector3> pathPoints)
        {
            double partialTime = 0;

            float currentTime = _unitWalkSystem.GetCurrentTime();

            if (pathPoints.Count < 2)
            {
                return;
            }

            transform.position = pathPoints[0];
            var i = 0;
            Vector3 endSegmentIteration = pathPoints[0];
            bool willBeOut = false;
            while (i < pathPoints.Count - 1)
            {
                willBeOut = false;
                var nextP = pathPoints[i + 1];
                // A corner is tested only when a point follows the next one. For example, (0,0,0),
                // (10,0,0), (10,0,10) turn 90 degrees and give three segments: straight
                // (0,0,0)-(8.6,0,0), a curve (8.6,0,0)-(10,0,1.4) with pivot (10,0,0), then
                // straight (10,0,1.4)-(10,0,10).
                if (_model.useCurves && i + 2 < pathPoints.Count)
                {
                    var nextNextP = pathPoints[i + 2];
                    Vector3 FirstAngle = (nextP - endSegmentIteration).normalized;
                    Vector3 AttackAngle = (nextNextP - nextP).normalized;
                    if (Mathf.Abs(Vector3.Angle(FirstAngle, AttackAngle)) > _angleToSetAsCurve)
                    {
                        willBeOut = true;
                        var i1 = CalculateOutTurnPoint(endSegmentIteration, nextP, _curveTurnDistance);
                        var i2 = CalculateInTurnPoint(nextP, nextNextP, _curveTurnDistance);
                        partialTime += AddNewSegment(currentTime + partialTime, endSegmentIteration, i1, false, Vector3.zero);
                        partialTime += AddNewSegment(currentTime + partialTime, i1, i2, true, nextP);
                        // The next leg starts where the curve ends, not at the corner.
                        endSegmentIteration = i2;
                        i++;
                    }
                }

                if (!_model.useCurves || !willBeOut)
                {
                    partialTime += AddNewSegment(currentTime + partialTime, endSegmentIteration, nextP, false, Vector3.zero);
                    endSegmentIteration = nextP;
                    i++;
                }
            }

            _lastPointInPath = pathPoints[pathPoints.Count-1];
            // The final direction uses the last two input points, not the curve.
            _lastDirectionInPath = (pathPoints[pathPoints.Count-1] - pathPoints[pathPoints.Count-2]).normalized;
            
            if (_pointFromName != "")
            {
                _unitWalkSystem.AddToCache(_pointFromName, _pointToName, _model);
            }
        }

        /// <summary>
        /// Marks all 250 slots empty (StartTime -1, not in use) and rewinds both indices. Slots are
        /// only recreated before the first Initialize completes.
        /// </summary>
        private void ResetSegments()
        {
            for (int i = 0; i < UnitWalkModel.MAX_SEGMENTS; i++)
            {
                if (!_initialized)
                {
                    _model.Segments[i] = new UnitWalkSegment();
                }

                _model.Segments[i].StartTime = -1;
                _model.Segments[i].inUse = 0;
                _model.Segments[i].isCurve = 0;
            }

            _model.CurrentReadSegment = 0;
            _model.CurrentWriterSegment = 0;
        }

        /// <summary>
        /// Writes one segment at the writer slot and returns its duration, so callers can chain
        /// start times. The duration is length over speedForPath: length 5 at speed 2 gives 2.5
        /// seconds, so EndTime is startTime + 2.5. The writer wraps from 249 to 0.
        /// </summary>
        private double AddNewSegment(double startTime, Vector3 from, Vector3 to, bool isCurve, Vector3 curvePivotPoint)
        {
            Vector3 dir = (to - from).normalized;
            _model.Segments[_model.CurrentWriterSegment].inUse = 1;
            _model.Segments[_model.CurrentWriterSegment].StartTime = startTime;
            _model.Segments[_model.CurrentWriterSegment].Start = from;
            _model.Segments[_model.CurrentWriterSegment].Direction = dir;
            _model.Segments[_model.CurrentWriterSegment].End = to;
            _model.Segments[_model.CurrentWriterSegment].isCurve = isCurve? 1 : 0;
            _model.Segments[_model.CurrentWriterSegment].curvePivotPoint = curvePivotPoint;
            float timeToMove = (to - from).magnitude;
            _model.Segments[_model.CurrentWriterSegment].MaxTimeToReachEnd = timeToMove / speedForPath;
            _model.Segments[_model.CurrentWriterSegment].Displacement = to - from;
            double segmentTime = _model.Segments[_model.CurrentWriterSegment].MaxTimeToReachEnd;
            _model.Segments[_model.CurrentWriterSegment].EndTime = startTime + segmentTime;
            _model.CurrentWriterSegment = (_model.CurrentWriterSegment + 1) % UnitWalkModel.MAX_SEGMENTS;
            // Equal indices after advancing mean the ring is full, and the next write lands on the
            // slot being read.
            if (_model.CurrentWriterSegment == _model.CurrentReadSegment)
            {
                Debug.LogError("#Character# CharacterGameplayModel: Overwriting segments");
            }

            return segmentTime;
        }

        /// <summary>
        /// An empty slot (StartTime -1) yields a new blank segment instead of stale data.
        /// </summary>
        private UnitWalkSegment GetCurrentSegment()
        {
            if (_model.Segments[_model.CurrentReadSegment].StartTime == -1)
            {
                return new UnitWalkSegment();
            }

            return _model.Segments[_model.CurrentReadSegment];
        }

        /// <summary>
        /// Same rule for the slot after the read index, wrapping from 249 to 0.
        /// </summary>
        private UnitWalkSegment GetNextSegment()
        {
            if (_model.Segments[(_model.CurrentReadSegment + 1) % UnitWalkModel.MAX_SEGMENTS].StartTime == -1)
            {
                return new UnitWalkSegment();
            }

            return _model.Segments[(_model.CurrentReadSegment + 1) % UnitWalkModel.MAX_SEGMENTS];
        }

        private void InvalidateActualSegment()
        {
            _model.Segments[_model.CurrentReadSegment].StartTime = -1;
            _model.Segments[_model.CurrentReadSegment].inUse = 0;
            _model.CurrentReadSegment = (_model.CurrentReadSegment + 1) % UnitWalkModel.MAX_SEGMENTS;
        }

        /// <summary>
        /// The system delays removal from the active list. Slot 0 is not in use after the reset, so
        /// publishing it stops the job from moving the unit, which stays where it is.
        /// </summary>
        public void ForceStopWalk()
        {
            _unitWalkSystem.RemoveUnitActive(this);
            ResetSegments();
            SetNativeSegment(_model.Segments[0]);
        }

        /// <summary>
        /// Called by the system once the current segment's end time has passed. When the next slot
        /// is empty, the walk ends and OnPathCompleted fires; otherwise the receiver gets the new
        /// direction. The segment published last is the new current one, which is blank at the end.
        /// </summary>
        public void OnSegmentCompleted()
        {
            InvalidateActualSegment();

            UnitWalkSegment current = GetCurrentSegment();
            if (current.inUse == 0)
            {
                _unitWalkSystem.RemoveUnitActive(this);
                ResetSegments();
                _eventReceiver.OnPathCompleted();
            }
            else
            {
                _eventReceiver.OnSegmentCompleted(_model.Segments[_model.CurrentReadSegment].Direction);
            }
            SetNativeSegment(current);
        }

        public void FinishInstantly(bool fireEvents)
        {
            // Snaps to the end before stopping. The receiver then gets the final direction, and
            // gets OnPathCompleted only when fireEvents is true.
            _visualUnit.position = _lastPointInPath;
            ForceStopWalk();
            _eventReceiver.OnSegmentCompleted(_lastDirectionInPath);
            if (fireEvents)
            {
                _eventReceiver.OnPathCompleted();
            }
        }
    }
}
