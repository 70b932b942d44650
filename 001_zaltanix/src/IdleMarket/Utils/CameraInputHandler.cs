/*
 * Turns EasyTouch swipes and pinches into movement and orthographic zoom of the camera it sits on,
 * keeping its x and z inside a rectangle set by two marker transforms. A single status field acts
 * as a small state machine: swipes go through StartDrag, Drag and EndDrag, pinches through
 * StartZoom, Zoom and EndZoom, and while one is active the other is refused. Ending a drag starts
 * a DOTween move that coasts the camera further and sets Idle when done. Start calls Initialize,
 * which caches the camera and axes before subscribing, and OnDestroy unsubscribes.
 */
namespace Zaltanix.IdleMarket.Utils
{
    using HedgehogTeam.EasyTouch;
    using DG.Tweening;
    using UnityEngine;
    
    public class CameraInputHandler : MonoBehaviour
    {
        private Plane _ground;

        private Camera _camera;

        private Vector2 _oldGesturePosition;

        /// <summary>
        /// Idle and ApplyingInertia block neither gesture; Moving makes CanZoom false and Zooming
        /// makes CanMove false.
        /// </summary>
        private enum Status
        {
            Idle,
            Moving,
            Zooming,
            ApplyingInertia
        }

        /// <summary>
        /// Opposite corners of the allowed area; only their x and z are read, and BottomLeftPoint
        /// is expected to hold the smaller x and z.
        /// </summary>
        public Transform BottomLeftPoint;
        public Transform TopRightPoint;

        /// <summary>
        /// Basis that gesture deltas are projected onto, filled by CalculateAxes: camera right,
        /// world up and a horizontal forward.
        /// </summary>
        private Vector3 _up;
        private Vector3 _right;
        private Vector3 _forward;
        /// <summary>
        /// Normalized zoom, 0 at NearOrtoZoom and 1 at FarOrtoZoom, that pinch deltas are added to.
        /// </summary>
        private float _zoomProgress;
        private Status _status;
        /// <summary>
        /// Counts Update frames spent in Zooming; see Update.
        /// </summary>
        private int _zoomingFramesCount;
        
        [Header("Movement")]
        public bool IsMovementEnabled = true;
        [Range(0f, 4f)]
        public float MovementSpeed = 2;

        [Header("Ortographic Zoom")]
        public bool IsZoomEnabled = true;
        [Range(0f, 40f)]
        public float NearOrtoZoom = 9;
        [Range(0f, 40f)]
        public float FarOrtoZoom = 36;
        [Range(0f, 0.1f)]
        public float ZoomSpeed = 0.01f;

        public bool IsSubscribedToEvents { get; private set; }

        public bool IsMoving => _status == Status.Moving;
        public bool IsZooming => _status == Status.Zooming;

        private float MinX => BottomLeftPoint.position.x;

        private float MaxX => TopRightPoint.position.x;

        private float MinZ => BottomLeftPoint.position.z;

        private float MaxZ => TopRightPoint.position.z;

        private bool CanZoom
        {
            get
            {
                if (!IsZoomEnabled)
                {
                    return false;
                }

                if (_status == Status.Moving)
                {
                    return false;
                }

                return true;
            }
        }

        private bool CanMove
        {
            get
            {
                if (!IsMovementEnabled)
                {
                    return false;
                }

                if (_status == Status.Zooming)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Order matters: the camera must be cached before its orthographicSize is read, and the
        /// axes must exist before any swipe handler projects a delta.
        /// </summary>
        public void Initialize()
        {
            _camera = GetComponent<Camera>();
            CalculateAxes();
            _zoomProgress = CalculateZoomProgress(_camera.orthographicSize);
            SubscribeToEvents();
        }

        public void CalculateAxes()
        {
            // The ground is the world plane y = 0. Forward is right × up, so with right (1,0,0)
            // and up (0,1,0) it is (0,0,1): horizontal even when the camera is tilted down, which
            // keeps drags at constant height.
            _ground = new Plane(Vector3.up, Vector3.zero);
            _right = transform.right;
            _up = Vector3.up;
            _forward = Vector3.Cross(_right, _up);
        }

        public void SubscribeToEvents()
        {
            // Unsubscribing first means a second call does not register every handler twice.
            if (IsSubscribedToEvents)
            {
                UnSubscribeToEvents();
            }

            EasyTouch.On_SwipeStart += OnSwipeStart;
            EasyTouch.On_Swipe += OnSwipe;
            EasyTouch.On_SwipeEnd += OnSwipeEnd;
            EasyTouch.On_Pinch += OnPinchStart;
            EasyTouch.On_PinchIn += OnPinchIn;
            EasyTouch.On_PinchOut += OnPinchOut;
            EasyTouch.On_PinchEnd += OnPinchEnd;
            IsSubscribedToEvents = true;
        }

        public void UnSubscribeToEvents()
        {
            if (IsSubscribedToEvents)
            {
                EasyTouch.On_SwipeStart -= OnSwipeStart;
                EasyTouch.On_Swipe -= OnSwipe;
                EasyTouch.On_SwipeEnd -= OnSwipeEnd;
                EasyTouch.On_Pinch -= OnPinchStart;
                EasyTouch.On_PinchIn -= OnPinchIn;
                EasyTouch.On_PinchOut -= OnPinchOut;
                EasyTouch.On_PinchEnd -= OnPinchEnd;
                IsSubscribedToEvents = false;
            }
        }

        public Vector3 CalculateGroundPoint()
        {
            // Intersects the ray with the y = 0 plane; when Raycast reports no hit (ray parallel
            // to or pointing away from the plane) the result is Vector3.zero.
            Ray ray = _camera.ScreenPointToRay(new Vector2(0.5f, 0.5f));
            float distance = 0;
            if (_ground.Raycast(ray, out distance))
            {
                return ray.GetPoint(distance);
            }
            return Vector3.zero;
        }

        /// <summary>
        /// No earlier position exists yet, so the whole offset from the touch start is used, and
        /// the current position is stored for the per-event deltas in OnSwipe.
        /// </summary>
        private void OnSwipeStart(Gesture gesture)
        {
            Vector2 gesturePosition = gesture.position;
            Vector2 delta = gesturePosition - gesture.startPosition;
            Vector3 direction = new Vector3(delta.x, 0, delta.y);
            // The delta is negated so the scene follows the finger. Drag acts only while status is
            // Moving; StartDrag below is what enters Moving from Idle or inertia.
            Drag(-direction * MovementSpeed * Time.deltaTime);
            _oldGesturePosition = gesturePosition;
            StartDrag(Vector3.zero);
        }

        private void OnSwipe(Gesture gesture)
        {
            Vector2 gesturePosition = gesture.position;
            // Only the movement since the last event is applied, scaled by MovementSpeed and frame
            // time; e.g. 30 pixels right with speed 2 at 0.02 s moves the camera 1.2 units along
            // −right.
            Vector2 delta = gesturePosition - _oldGesturePosition;
            Vector3 direction = TransformToXZPlane(delta);
            Drag(-direction * MovementSpeed * Time.deltaTime);
            _oldGesturePosition = gesturePosition;
        }

        private void OnSwipeEnd(Gesture gesture)
        {
            Vector2 gesturePosition = gesture.position;
            // Normalizing keeps only the final direction, so the coast length set in EndDrag does
            // not depend on how fast the finger moved.
            Vector2 deltaNormalized = (gesturePosition - _oldGesturePosition).normalized;
            Vector3 direction = TransformToXZPlane(deltaNormalized);
            EndDrag(-direction * MovementSpeed);
            _oldGesturePosition = gesturePosition;
        }

        private void OnPinchStart(Gesture gesture)
        {
            StartZoom();
        }

        private void OnPinchIn(Gesture gesture)
        {
            // Scaled pinch distance in zoom-progress units; e.g. deltaPinch 20, ZoomSpeed 0.01 and
            // 0.016 s give 0.0032. PinchIn adds it, pushing the size toward FarOrtoZoom, while
            // PinchOut subtracts it.
            var pinch = gesture.deltaPinch*ZoomSpeed*Time.deltaTime;
            Zoom(pinch);
        }

        private void OnPinchOut(Gesture gesture)
        {
            var pinch = gesture.deltaPinch*ZoomSpeed*Time.deltaTime;
            Zoom(-pinch);
        }

        private void OnPinchEnd(Gesture gesture)
        {
            Debug.Log("Detected pinch end.");
            EndZoom();
        }


        private void StartDrag(Vector3 delta)
        {
            if (CanMove && !IsMoving)
            {
                // DOKill stops a running inertia tween so it does not fight the new drag; the
                // killed tween's OnComplete does not run, which is why the status is set here.
                transform.DOKill();
                _status = Status.Moving;
                Drag(delta);
            }
        }

        private void Drag(Vector3 delta)
        {
            if (CanMove && IsMoving)
            {
                _status = Status.Moving;
                Vector3 worldDelta = TransformToLocalCoordinateSystem(delta);
                Vector3 newPosition = transform.position + worldDelta;
                // Clamping every step keeps x and z inside the bounds; y is left as it is.
                newPosition = ClampInsideLimits(newPosition);
                transform.position = newPosition;
            }
        }

        private void EndDrag(Vector3 direction)
        {
            if (CanMove && IsMoving)
            {
                // Coasts MovementSpeed world units along the last swipe direction over 0.5 s, e.g.
                // speed 2 ends two units further, clamped to the bounds; a new StartDrag or
                // StartZoom kills this tween.
                _status = Status.ApplyingInertia;
                Vector3 endPosition = transform.position + TransformToLocalCoordinateSystem(direction);
                endPosition = ClampInsideLimits(endPosition);
                transform.
                    DOMove(endPosition, 0.5f).
                    OnComplete(() =>
                {
                    _status = Status.Idle;
                });
            }
        }

        private void StartZoom()
        {
            if (CanZoom && !IsZooming)
            {
                Debug.Log("<color=green>Starting zoom</color>");
                // Stops any inertia tween, so status can go from ApplyingInertia straight to
                // Zooming.
                transform.DOKill();
                // Progress is recomputed from the camera's current size at every zoom start, so
                // pinch deltas continue from the size actually shown.
                _zoomProgress = CalculateZoomProgress(_camera.orthographicSize);
                _status = Status.Zooming;
            }
        }

        private void Zoom(float zoomDelta)
        {
            if (CanZoom && IsZooming)
            {
                _zoomProgress += zoomDelta;
                // Clamping keeps progress in 0..1, so the size never leaves
                // NearOrtoZoom..FarOrtoZoom.
                _zoomProgress = Mathf.Clamp01(_zoomProgress);
                Debug.Log("Zooming "+zoomDelta+" = "+_zoomProgress);
                float orthographicSize = CalculateOrthoSize(_zoomProgress);
                _camera.orthographicSize = orthographicSize;
            }
        }

        private void EndZoom()
        {
            if (CanZoom && IsZooming)
            {
                Debug.Log("<color=red>Ending zoom</color>");
                _status = Status.Idle;
            }
        }

        private Vector3 TransformToLocalCoordinateSystem(Vector3 delta)
        {
            // Maps x onto the camera's right, y onto world up and z onto the horizontal forward;
            // e.g. (1,0,2) becomes right + 2 × forward.
            return
                delta.x * _right +
                delta.y * _up +
                delta.z * _forward;
        }

        private Vector3 TransformToXZPlane(Vector2 delta2D)
        {
            // Screen x stays x and screen y becomes z, the ground-plane depth axis.
            return new Vector3(delta2D.x, 0, delta2D.y);
        }

        private Vector3 ClampInsideLimits(Vector3 position)
        {
            return new Vector3(Mathf.Clamp(position.x, MinX, MaxX),
                                position.y,
                                Mathf.Clamp(position.z, MinZ, MaxZ));
        }

        private float CalculateZoomProgress(float orthoSize)
        {
            // Inverse of CalculateOrthoSize; with the defaults 9 and 36, a size of 18 gives (18 −
            // 9) / 27 ≈ 0.33. Needs FarOrtoZoom and NearOrtoZoom to differ, or the divisor is
            // zero.
            return (orthoSize - NearOrtoZoom) / (FarOrtoZoom - NearOrtoZoom);
        }

        private float CalculateOrthoSize(float zoomProgress)
        {
            // Lerp clamps its factor to 0..1; with the defaults, 0.5 gives 9 + 0.5 × 27 = 22.5.
            return Mathf.Lerp(NearOrtoZoom, FarOrtoZoom, zoomProgress);
        }
	
        private void Start()
        {
            Initialize();
        }

        private void OnDestroy()
        {
            UnSubscribeToEvents();
        }

        private void Update()
        {
            // Ends a zoom from here on the fifth counted frame in that state, independent of
            // OnPinchEnd; the counter is reset only when this fires, so counts carry over between
            // zooms that end another way.
            if (IsZooming)
            {
                _zoomingFramesCount ++;
                if (_zoomingFramesCount > 4)
                {
                    EndZoom();
                    _zoomingFramesCount = 0;
                }
            }
        }

        private void OnDrawGizmos()
        {
            // Gizmos are drawn in the editor without Start having run, so the camera and axes are
            // fetched again here.
            _camera = GetComponent<Camera>();
            CalculateAxes();

            Gizmos.color = Color.red;
            Gizmos.DrawLine(transform.position, transform.position + _right);
            Gizmos.color = Color.yellow;
            Gizmos.DrawLine(transform.position, transform.position + _up);
            Gizmos.color = Color.blue;
            Gizmos.DrawLine(transform.position, transform.position + _forward);

            Gizmos.color = Color.cyan;

            // Outline of the clamp rectangle at y = 0.
            Gizmos.DrawLine(new Vector3(MinX, 0, MinZ), new Vector3(MinX, 0, MaxZ));
            Gizmos.DrawLine(new Vector3(MinX, 0, MaxZ), new Vector3(MaxX, 0, MaxZ));
            Gizmos.DrawLine(new Vector3(MaxX, 0, MaxZ), new Vector3(MaxX, 0, MinZ));
            Gizmos.DrawLine(new Vector3(MaxX, 0, MinZ), new Vector3(MinX, 0, MinZ));

            Gizmos.color = Color.green;
            // Marks where the ray from CalculateGroundPoint meets the ground.
            Gizmos.DrawWireCube(CalculateGroundPoint(), Vector3.one * 0.5f);
        }
    }
}
