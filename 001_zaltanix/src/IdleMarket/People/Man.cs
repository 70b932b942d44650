/*
 * Drives one walking person in the market scene: it picks a random mesh and size, tunes the walk
 * and idle animation speeds, and hands waypoint lists to the UnitWalkController. Each Walk method
 * builds a path that starts at the current position and continues along a route from the market's
 * parking controller. MoveThrough then copies that path, offsets it for follower slots 1 to 3 and
 * starts the walk. The walk controller reports back through IUnitWalkEvents: at the end of a
 * segment the body turns toward the next direction, and at the end of the path the one-shot
 * callback stored by MoveThrough fires. HasFinishedPath and IsMoving track state, while
 * StopWalking, Jump and Teleport cut a walk short.
 */
using System;
using System.Collections.Generic;
using Zaltanix.IdleMarket.Market;
using DG.Tweening;
using Zaltanix.UnitWalk;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.People
{
    public class Man : MonoBehaviour, IUnitWalkEvents
    {
        /// <summary>
        /// Follower slot read by MoveThrough: 1, 2 and 3 shift the path by a fixed offset, and any
        /// other value leaves the path as given.
        /// </summary>
        [HideInInspector] public int index;

        [Header("Parameters")]
        [SerializeField] private float _minMovementSpeed = 5;
        [SerializeField] private float _maxMovementSpeed = 5.5f;
        /// <summary>
        /// Per-axis bounds for SelectRandomSize; the x bounds also drive z, so the horizontal
        /// footprint stays square.
        /// </summary>
        [SerializeField] private Vector2 _minSize = Vector2.one;
        [SerializeField] private Vector2 _maxSize = Vector2.one;

        [Header("References")]
        [SerializeField] private Animation _animation;
        [SerializeField] private AnimationClip _idleClip;
        [SerializeField] private AnimationClip _walkClip;
        [SerializeField] private MeshFilter _meshFilter;
        [SerializeField] private UnitWalkController _walkController;

        [Header("Resources")]
        [SerializeField] private Mesh[] _visualMeshes;

        [Inject] private UnitWalkSystem _unitWalkSystem;
        [Inject] private MarketSystem _marketSystem;
        
        /// <summary>
        /// One-shot completion callback: MoveThrough replaces it without invoking the old one, and
        /// OnPathCompleted clears it before calling it.
        /// </summary>
        private Action<Man> _onPathFinished;
        /// <summary>
        /// Reads and writes the walk controller's path speed directly, so it only works once
        /// _walkController is assigned.
        /// </summary>
        public float MovementSpeed { get => _walkController.speedForPath; set => _walkController.speedForPath = value; }
        public bool HasFinishedPath { get; private set; }
        /// <summary>
        /// Walking state is inferred from which clip is set on the Animation component, not from
        /// the walk controller; the setter also restarts that clip with StopAll so the other clip
        /// halts.
        /// </summary>
        public bool IsMoving
        {
            get => _animation.clip == _walkClip;
            set
            {
                if (_animation != null)
                {
                    if (value)
                    {
                        _animation.clip = _walkClip;
                        _animation.Play(_walkClip.name, PlayMode.StopAll);
                    }
                    else
                    {
                        _animation.clip = _idleClip;
                        _animation.Play(_idleClip.name, PlayMode.StopAll);
                    }
                }
            }
        }
        private Action<Man> OnPathFinished { get => _onPathFinished; set => _onPathFinished = value; }

        /// <summary>
        /// Must run after injection and before any walk, because it hands _unitWalkSystem and this
        /// event receiver to the walk controller.
        /// </summary>
        public void Initialize()
        {
            float movementSpeed = UnityEngine.Random.Range(_minMovementSpeed , _maxMovementSpeed);
            _walkController.speedForPath = _maxMovementSpeed;
            _walkController.Initialize(_unitWalkSystem, transform, this);
            float speed = 1;
            // Maps the random speed to an animation rate from 0.8 to 1.2. With bounds 5 and 5.5, a
            // draw of 5.25 gives t = 0.5 and a rate of 1.0, and a draw of 5.5 gives 1.2. Equal
            // bounds skip this step to avoid dividing by zero and keep the rate at 1.
            if (_minMovementSpeed != _maxMovementSpeed) speed = Mathf.Lerp(0.8f, 1.2f, (movementSpeed - _minMovementSpeed) / (_maxMovementSpeed - _minMovementSpeed));
            var walkAnimationState = _animation[_walkClip.name];
            var idleAnimationState = _animation[_idleClip.name];
            // Either state is null when its clip is not on the Animation component, so each rate
            // is set only when found.
            if (walkAnimationState != null)
            {
                walkAnimationState.speed = speed;
            }
            if (idleAnimationState != null)
            {
                idleAnimationState.speed = speed;
            }
        }

        /// <summary>
        /// Clears the callback, then fires it once, so a later path completion does not repeat it.
        /// </summary>
        public void OnPathCompleted()
        {
            // The flags are set before the callback runs, so the callback sees a finished, idle
            // person. Clearing the field before invoking it also means a callback that starts
            // another walk through MoveThrough keeps its new callback.
            HasFinishedPath = true;
            IsMoving = false;
            var onPathFinished = OnPathFinished;
            OnPathFinished = null;
            onPathFinished?.Invoke(this);
        }

        public void OnSegmentCompleted(Vector3 newDirection)
        {
            if (transform != null)
            {
                // Dropping y keeps the turn horizontal, so the body never tilts toward a slope.
                newDirection.y = 0;
                // Kills every tween on this transform, including an earlier look tween still
                // running, so two turns never overlap.
                transform.DOKill();
                Vector3 lookTarget = transform.position + newDirection;
                // A zero direction gives no facing, so no turn starts; the target check also skips
                // look targets within about 0.32 of the world origin.
                if (newDirection != Vector3.zero && lookTarget.sqrMagnitude > 0.1f)
                {
                    transform.DOLookAt(lookTarget, 0.2f);
                }
            }
            else
            {
                Debug.Log("Man has lost its transform and it's trying to access from OnSegmentCompleted");
            }
        }

        public void RandomizeVisuals()
        {
            // The int overload of Random.Range excludes the upper bound, so the index stays inside
            // the array.
            var meshIndex = UnityEngine.Random.Range(0, _visualMeshes.Length);
            var selectedMesh = _visualMeshes[meshIndex];
            _meshFilter.mesh = selectedMesh;

            transform.localScale = SelectRandomSize();
        }

        private Vector3 SelectRandomSize()
        {
            float x = UnityEngine.Random.Range(_minSize.x, _maxSize.x);
            float y = UnityEngine.Random.Range(_minSize.y, _maxSize.y);

            // x is reused for z, giving a uniform horizontal scale with an independent height.
            return new Vector3(x, y, x);
        }

        /// <summary>
        /// Only forwards to the walk controller; the result arrives through the callback, not as a
        /// return value.
        /// </summary>
        public void CalculatePath(Vector3 startPoint, Vector3 endPoint, Action<List<Vector3>> onPathCalculationFinished)
        {
            _walkController.CalculatePath(startPoint, endPoint, onPathCalculationFinished);
        }

        /// <summary>
        /// Leaves any stored completion callback in place, neither invoking nor clearing it.
        /// </summary>
        public void StopWalking()
        {
            _walkController.ForceStopWalk();
            HasFinishedPath = true;
            IsMoving = false;
        }

        public void WalkOutOfMap(Action<Man> onFinished = null)
        {
            // The current position is the first waypoint; AddRandomness never offsets index 0 and
            // rewrites it with the live position anyway.
            List<Vector3> path = new()
            {
                transform.position,
            };
            path.AddRange(_marketSystem.parkingController.CreatePathFromMarketToOutOfMap());
            MoveThrough(path, onFinished);
        }

        public void WalkToCarInUndergroundParking(Action<Man> onFinished = null)
        {
            List<Vector3> path = new()
            {
                transform.position,
            };
            path.AddRange(_marketSystem.parkingController.CreatePathToMoveFromMarketToUndergroundParking());
            MoveThrough(path, onFinished);
        }

        public void WalkToCarInParking(int slotIndex, Action<Man> onFinished = null)
        {
            List<Vector3> path = new()
            {
                transform.position,
            };
            path.AddRange(_marketSystem.parkingController.CreatePathFromMarketToSlot(slotIndex));
            MoveThrough(path, onFinished);
        }

        public void WalkToVIPCar(Action<Man> onFinished = null)
        {
            List<Vector3> path = new()
            {
                transform.position,
            };
            path.AddRange(_marketSystem.parkingController.CreatePathFromMarketToVIPCar());
            MoveThrough(path, onFinished);
        }

        /// <summary>
        /// Reverse of WalkToCarInParking: starts at the current spot and follows the route from the
        /// slot to the market.
        /// </summary>
        public void WalkFromParkingToMarketEntry(int slotIndex, Action<Man> onFinished = null)
        {
            List<Vector3> path = new()
            {
                transform.position
            };
            path.AddRange(_marketSystem.parkingController.CreatePathFromSlotToMarket(slotIndex));
            MoveThrough(path, onFinished);
        }

        public void WalkFromUndergroundParkingToMarketEntry(Action<Man> onFinished = null)
        {
            List<Vector3> path = new()
            {
                transform.position
            };
            path.AddRange(_marketSystem.parkingController.CreatePathToMoveFromUndergroundToMarket());
            MoveThrough(path, onFinished);
        }

        public void WalkFromBusStopToMarket(Action<Man> onFinished = null)
        {
            List<Vector3> path = new()
            {
                transform.position,
            };
            path.AddRange(_marketSystem.parkingController.CreatePathFromBusToMarket());
            MoveThrough(path, onFinished);
        }

        public void MoveThrough(List<Vector3> path, Action<Man> onFinished = null)
        {
            // The path is copied because AddRandomness overwrites points in place, so the caller's
            // list stays untouched.
            List<Vector3> listToSend = new List<Vector3>(path);
            AddRandomness(listToSend, index);
            HasFinishedPath = false;
            IsMoving = true;
            // Overwrites any pending callback from an earlier walk without calling it.
            OnPathFinished = onFinished;
            _walkController.MoveWithPath(listToSend);
        }

        public Sequence Jump(Vector3 point, Vector3 lookDirection)
        {
            Sequence jumpSequence = DOTween.Sequence();

            if (lookDirection == Vector3.zero)
            {
                // prevent GraphicsJob.dll Assertion failed : Assertion failure. Values are not equal. , ArgumentException: SetLookRotation: The provided forward parameter is a zero vector.
                return jumpSequence;
            }

            // Only the Euler angles of lookDirection feed the rotation tween. StopWalking runs as
            // the first step when the sequence plays, not when Jump is called. The person then
            // jumps to point with height 1 in one hop over 0.5 s, turning over the same 0.5 s.
            var lookYRotation = Quaternion.LookRotation(lookDirection).eulerAngles;
            jumpSequence
                .AppendCallback(()=>{StopWalking();})
                .Append(transform.DOJump(point, 1, 1, 0.5f))
                .Join(transform.DORotate(lookYRotation, 0.5f));

            return jumpSequence;
        }
        
        /// <summary>
        /// Unlike Jump, this moves instantly and keeps the current rotation.
        /// </summary>
        public void Teleport(Vector3 point)
        {
            StopWalking();
            transform.position = point;
        }

        public void Teleport(Vector3 point, Vector3 lookDirection)
        {
            StopWalking();
            transform.position = point;
            // A zero lookDirection keeps the current rotation, because LookRotation needs a
            // non-zero forward vector.
            if (lookDirection != Vector3.zero)
            {
                transform.rotation = Quaternion.LookRotation(lookDirection);
            }
        }

        /// <summary>
        /// Mutates path in place and returns the same list object, which MoveThrough ignores. A
        /// path with fewer than two points has nothing past the start to offset, so it is left as
        /// is.
        /// </summary>
        private List<Vector3> AddRandomness(List<Vector3> path, int index)
        {
            if (path.Count < 2)
            {
                return path;
            }
            else
            {
                switch (index)
                {
                    case 1:
                        AddRandomnessForFirstFollower(path);
                        break;
                    case 2:
                        AddRandomnessForSecondFollower(path);
                        break;
                    case 3:
                        AddRandomnessForThirdFollower(path);
                        break;
                }

                // Reset after the offsets so the walk starts exactly where the person stands.
                path[0] = transform.position;
                return path;
            }
        }

        /// <summary>
        /// Public helper that places a follower at a single point using the same offsets as for
        /// paths; ids outside 1 to 3 return the point unchanged.
        /// </summary>
        public static Vector3 CalculateRandomPointForFollower(int followerID, Vector3 point)
        {
            switch (followerID)
            {
                case 1:
                    point = CalculateRandomPointForFirstFollower(point);
                    break;
                case 2:
                    point = CalculateRandomPointForSecondFollower(point);
                    break;
                case 3:
                    point = CalculateRandomPointForThirdFollower(point);
                    break;
            }
            return point;
        }

        private static Vector3 CalculateRandomPointForFirstFollower(Vector3 point)
        {
            // Random.Range with equal bounds returns that bound, so the offset is fixed at (0.5,
            // 0, -0.5) in world axes, whatever the heading.
            float x; float z = x = GetRandom(0.5f, 0.5f);
            float y = 0;
            float negativeZ = -z;
            Vector3 randomPosition = new Vector3(x, y, negativeZ);
            return point + randomPosition;
        }

        private static Vector3 CalculateRandomPointForSecondFollower(Vector3 point)
        {
            // The same fixed-value draw puts the second follower at (-0.5, 0, -0.5) from each
            // waypoint.
            float x = GetRandom(0.5f , 0.5f);
            float negativeX = -x;

            float y = 0;

            float negativeZ = -x;

            Vector3 randomPosition = new Vector3(negativeX, y, negativeZ);

            return point + randomPosition;
        }

        private static Vector3 CalculateRandomPointForThirdFollower(Vector3 point)
        {
            // A fixed offset of 1 straight back along world z, giving (0, 0, -1).
            float offset = GetRandom(1f, 1f);
            float x = 0;
            float y = 0;
            float z = -offset;

            Vector3 randomPosition = new Vector3(x, y, z);

            return point + randomPosition;
        }

        private static List<Vector3> AddRandomnessForFirstFollower(List<Vector3> path)
        {
            // Starts at 1 so the first waypoint, the current position, is not offset.
            for (int i = 1; i < path.Count; i++)
            {
                path[i] = CalculateRandomPointForFirstFollower(path[i]);
            }

            return path;
        }

        private static List<Vector3> AddRandomnessForSecondFollower(List<Vector3> path)
        {
            for (int i = 1; i < path.Count; i++)
            {
                path[i] = CalculateRandomPointForSecondFollower(path[i]);
            }

            return path;
        }

        private static List<Vector3> AddRandomnessForThirdFollower(List<Vector3> path)
        {
            for (int i = 1; i < path.Count; i++)
            {
                path[i] = CalculateRandomPointForThirdFollower(path[i]);
            }

            return path;
        }


        /// <summary>
        /// The float Range includes both bounds, so equal bounds always return that value.
        /// </summary>
        private static float GetRandom(float minRange , float maxRange)
        {
            var random = UnityEngine.Random.Range(minRange, maxRange);
            return random;
        }
    }
}
