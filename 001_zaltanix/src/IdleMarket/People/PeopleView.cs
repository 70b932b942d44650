/*
 * Drives one customer's on-screen figure by delegating walking to the Man component and keeping
 * reached and arrival flags in the shared PeopleModel. Initialize must run first, since the flags
 * and the parking slot read _model. Each walk first copies the configured client speed into Man,
 * then ends in a callback that sets TargetReached and, for exits, hides the figure and sets
 * hasArrivedToZone. The cabin section seats the figure by reparenting it under a seat transform
 * and later returns it under this object, with a particle effect and a caller callback at each
 * step.
 */
using System;
using System.Collections;
using Zaltanix.Core.Game.Audio;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Money;
using Zaltanix.Monetization;
using Zaltanix.Utils;
using Zaltanix.UnitWalk;
using DG.Tweening;
using Pathfinding;
using Sirenix.OdinInspector;
using UnityEngine;
using Zenject;
namespace Zaltanix.IdleMarket.People
{
    public class PeopleView : MonoBehaviour
    {
        /// <summary>
        /// Compared with a squared XZ distance, so the effective threshold is 0.1 units: points
        /// 0.05 apart give 0.0025, which counts as reached.
        /// </summary>
        private const float DISTANCE_TO_DIFFERENTIATE = 0.01f;
        [Inject] protected MarketSystem _marketSystem;
        [Inject] private UnitWalkSystem _unitWalkSystem;
        [Inject] private AudioSystem _audioSystem;
        [Inject] protected zaltanix.corebase.IGameStaticModel StaticModel {get; private set;}
        [Inject] PeopleSystem _peopleSystem;
        /// <summary>
        /// Casts the configuration on every access, so a configuration of another type throws here.
        /// </summary>
        Model.MarketConfigurationStaticModel _config => (Model.MarketConfigurationStaticModel)StaticModel.GetConfiguration ();


        [Header("References")]
        [SerializeField] protected Man _man;
        [SerializeField] protected Transform _visualMan;

        [Header("Fx")]
        [SerializeField] protected ParticleSystem _payFx;
        [SerializeField] private ParticleSystem _angryFx;
        [SerializeField] private ParticleSystem _angryOfWaitingFx;
        [SerializeField] private ParticleSystem _sickFx;
        [SerializeField] private ParticleSystem _respawnFromCabinFx;
        [SerializeField] private AudioClip[] _paySounds;
        [SerializeField] private AudioSource _audio;

        [Header("Parameters")]
        [SerializeField] private float _minClientSpawnTime = 0.1f;
        [SerializeField] private float _maxClientSpawnTime = 0.1f;

        /// <summary>
        /// Backed by the model, so the state is shared by anything holding the same PeopleModel and
        /// is unavailable before Initialize.
        /// </summary>
        [ReadOnly] public bool TargetReached {
            get { return _model.targetReached; }
            set { _model.targetReached = value;}
        }

        [ReadOnly] public bool hasArrivedToZone {
            get { return _model.hasArrivedToZone; }
            set { _model.hasArrivedToZone = value;}
        }

        public float MovementSpeed => _config.clientSpeed;
        public Vector3 VisualWorldPosition => _visualMan.position;
        public GameObject VisualObject
        {
            get
            {
                if (_visualMan != null)
                {
                    return _visualMan.gameObject;
                }

                return null;
            }
        }

        protected PeopleModel _model;

        public Action OnSitOnTable;
        public Action OnLeaveTable;
        protected bool goingToParking = false;
        private Action _onPathCompletedFunction;

        int _parkingSlotIndex => _model.parkingSlot;
        public int Id => _model.id;
        public bool IsVIP => _model.isVIP;
        /// <summary>
        /// Unity's Vector3 equality is approximate, so tiny floating-point drift still counts as
        /// being in place.
        /// </summary>
        public bool IsInTargetPosition => _man.transform.position == _model.targetPosition;

        /// <summary>
        /// Resets goingToParking, keeps the model for all later calls, sets up and randomizes the
        /// figure, and leaves it hidden until a spawn call shows it.
        /// </summary>
        public virtual void Initialize(PeopleModel model)
        {
            goingToParking = false;

            _model = model;

            _man.Initialize();
            _man.RandomizeVisuals();

            Hide();
        }

        public void Dispose()
        {
        }

        public void Tick(float deltaTime)
        {
        }

        /// <summary>
        /// Stops running tweens first so they do not keep moving the figure while it walks away.
        /// </summary>
        public virtual void ExitMarket()
        {
            CancelPersonAnimation();
            hasArrivedToZone = false;
            WalkToCar();
        }

        public virtual void ExitWalkingOutOfMap() 
        {
            CancelPersonAnimation();
            hasArrivedToZone = false;
            WalkOutOfMap();
        }


        private void OnPersonFinishesPath(Man person)
        {
            TargetReached = true;
        }


        private void WalkOutOfMap()
        {
            _model.walkingOut = true;
            OnWalkTaskStarted();            
            _man.WalkOutOfMap(OnWalkOutOfMapFinished);
        }

        /// <summary>
        /// Sets walkingOut before anything else so that a path callback still pending from
        /// MoveToTargetPosition is ignored. Destination priority: underground parking, then the VIP
        /// car, then the assigned slot, otherwise off the map.
        /// </summary>
        protected virtual void WalkToCar()
        {
            _model.walkingOut = true;
            OnWalkTaskStarted();

            if(_model.IsCarParkedUnderground)
            {
                _man.WalkToCarInUndergroundParking(OnWalkToCarFinished);
            } else if (_model.isVIP)
            {
                _man.WalkToVIPCar(OnWalkToCarFinished);
            } else if (_model.HasCarParkingSlotAssigned)
            {
                _man.WalkToCarInParking(_parkingSlotIndex, OnWalkToCarFinished);
            } else {
                _man.WalkOutOfMap(OnWalkOutOfMapFinished);
            }
        }


        private void OnWalkToCarFinished(Man man)
        {
            
            Hide();

            TargetReached = true;
            hasArrivedToZone = true;
        }

        public void OnWalkOutOfMapFinished(Man man = null)
        {
            Hide();

            TargetReached = true;
            hasArrivedToZone = true;
        }

        public void Angry()
        {
            _angryFx.Play();
        }

        public void Sick()
        {
            _sickFx.Play();
        }

        private void OnGoToQueueSlotFinished()
        {
            
        }

        /// <summary>
        /// Underground customers use their own route; everyone else walks from their parking slot
        /// index.
        /// </summary>
        public void GoToMarketSidewalk(Action onFinished = null)
        {
            OnWalkTaskStarted();
            if(_model.IsCarParkedUnderground)
            {
                _man.WalkFromUndergroundParkingToMarketEntry((person) =>
                {
                    OnPersonFinishesPath(person);
                    goingToParking = false;
                    onFinished?.Invoke();
                });
            } else {
                _man.WalkFromParkingToMarketEntry(_parkingSlotIndex, (person) =>
                {
                    OnPersonFinishesPath(person);
                    goingToParking = false;
                    onFinished?.Invoke();
                });
            }
        }


        /// <summary>
        /// Copies the configured speed on every walk, so a change in clientSpeed applies from the
        /// next walk onward.
        /// </summary>
        private void OnWalkTaskStarted()
        {
            _man.MovementSpeed = MovementSpeed;
        }

        public void GoFromBusToMarket(Action onFinished = null)
        {
            OnWalkTaskStarted();
            _man.WalkFromBusStopToMarket((person) =>
            {
                OnPersonFinishesPath(person);
                goingToParking = false;
                onFinished?.Invoke();
            });
        }

        /// <summary>
        /// Any walk in progress is stopped before the distance check, so the figure halts even when
        /// it is already close enough.
        /// </summary>
        public void MoveToTargetPosition(Action onFinished = null)
        {
            if (!_man.HasFinishedPath)
                _man.StopWalking();

            var p1 = new Vector2(_man.transform.position.x, _man.transform.position.z);
            var p2 = new Vector2(_model.targetPosition.x, _model.targetPosition.z);

            if(Vector2.SqrMagnitude(p1 - p2) < DISTANCE_TO_DIFFERENTIATE)
            {
                TargetReached = true;
                _man.StopWalking();
                return;
            }

            OnWalkTaskStarted();

            TargetReached = false;
            // The path arrives through a callback, so the exit check and the distance check are
            // repeated when it comes back.
            _man.CalculatePath(_man.transform.position, _model.targetPosition, (path) =>
            {
                if (_model.walkingOut)
                    return;

                OnPathCalculationCompleted(path, onFinished);
            });
        }

        /// <summary>
        /// TargetReached stays false until MoveThrough finishes, unless the figure is already
        /// within the 0.1-unit XZ threshold.
        /// </summary>
        void OnPathCalculationCompleted(System.Collections.Generic.List<Vector3> path, Action onFinished = null)
        {
            TargetReached = false;

            var p1 = new Vector2(_man.transform.position.x, _man.transform.position.z);
            var p2 = new Vector2(_model.targetPosition.x, _model.targetPosition.z);
            if (Vector2.SqrMagnitude(p1 - p2) < DISTANCE_TO_DIFFERENTIATE)
            {
                TargetReached = true;
                _man.StopWalking();
                return;
            }

            _man.MoveThrough(path, (person) =>
            {
                OnPersonFinishesPath(person);
                TargetReached = true;
                onFinished?.Invoke();
            });
        }


        /// <summary>
        /// The start point comes from the parking controller: the shared underground start, or the
        /// start point of the model's parking slot.
        /// </summary>
        public virtual void SpawnPerson()
        {
            if(_model.IsCarParkedUnderground)
            {
                SpawnAt(_marketSystem.parkingController.GetUndergroundStartManPosition());
            } else {
                Vector3 start = _marketSystem.parkingController.GetSlotStartManPosition(_model.parkingSlot);
                SpawnAt(start);
            }

        }

        public void SpawnAt(Vector3 point)
        {
            _visualMan.gameObject.SetActive(true);
            _visualMan.position = point;
        }

        public void CancelPersonAnimation()
        {
            _man.transform.DOKill();
        }

        public void Hide()
        {            
            _man.StopWalking();
            _man.gameObject.SetActive(false);
        }

        public void ShowPayInCheckoutFeedback(double amount)
        {
            // Random.Range with ints excludes the upper bound, so any clip may be picked, but the
            // array needs at least one entry.
            _audio.PlayOneShot(_paySounds[UnityEngine.Random.Range(0, _paySounds.Length)]);
            _payFx.Play();
        }

        public void PlayPaySound()
        {
            // Range(0,100) yields 0 to 99, so values 0 to 5 give "happy_client_" about 6% of the
            // time; Range(1,5) gives 1 to 4, producing ids such as "cash_register_3".
            string type = UnityEngine.Random.Range(0, 100) <= 5 ? "happy_client_" : "cash_register_";
            int index = UnityEngine.Random.Range(1,5);
            string id = type + index;

            AudioClip clip = _audioSystem.FindClip(id); 
            _audio.PlayOneShot(clip);
            _payFx.Play();
        }

        public void ShowGoToCheckoutAngry()
        {
            _angryOfWaitingFx.Play();
        }

        /// <summary>
        /// Adds the distance from the current position to the first point and then each segment; a
        /// man at the origin with path (3,0,0),(3,4,0) gives 3 + 4 = 7. An empty array throws on
        /// path[0].
        /// </summary>
        private float CalculateTotalDistance(Vector3[] path)
        {
            float result = Vector3.Distance(_man.transform.position, path[0]);
            for (int i = 0; i < path.Length - 1; i++)
            {
                result += Vector3.Distance(path[i], path[i + 1]);
            }
            return result;
        }

        #region Cabin

        /// <summary>
        /// The figure is placed 0.1 units above the given point, and the move counts as reaching
        /// the target.
        /// </summary>
        public void TeleportToPosition(Vector3 position)
        {
            _man.StopWalking();
            position.y += 0.1f;
            _man.transform.position = position;
            TargetReached = true;
        }

        public void JumpToPosition(Transform seat, Action<Transform> callback, float waitTime)
        {
            _man.StopWalking();
            StartCoroutine(WaitAndJump(seat, callback, waitTime));
        }

        /// <summary>
        /// The effect plays 0.1 s before the snap, so the whole delay still equals waitTime. The
        /// callback runs only if the seat still exists.
        /// </summary>
        IEnumerator WaitAndJump(Transform seat, Action<Transform> callback, float waitTime)
        {
            yield return new WaitForSeconds(waitTime - 0.1f);
            _respawnFromCabinFx.Play();

            yield return new WaitForSeconds(0.1f);
            if(seat != null)
            {
                _man.StopWalking();
                _man.transform.parent = seat;
                _man.transform.forward = seat.forward;
                _man.transform.localPosition = Vector3.zero;
                TargetReached = true;
                callback(seat);
            }

            yield return new WaitForSeconds(0.15f);
            
            // After 0.15 s it keeps re-pinning the figure to the seat every 0.1 s for as long as
            // something moves it off the local origin.
            while(seat != null && _man.transform.localPosition != Vector3.zero)
            {
                _man.StopWalking();
                _man.transform.localPosition = Vector3.zero;
                _man.transform.forward = seat.forward;
                yield return new WaitForSeconds(0.1f);
            }
        }

        /// <summary>
        /// Unity cannot start a coroutine on an inactive object, so in that case the figure is
        /// moved back at once instead of after the delay.
        /// </summary>
        public void LeaveCabin(float waitTime, Vector3 leaveCabinPosition, Action<bool> callback, bool goToWc = false)
        {
            if(_man != null)
            {
                _man.StopWalking();

                if(gameObject.activeInHierarchy)
                {
                    StartCoroutine(WaitAndLeaveCabin(waitTime, leaveCabinPosition, callback, goToWc));
                } else {
                    _man.transform.parent = transform;
                    _man.transform.position = leaveCabinPosition;
                    _respawnFromCabinFx.Play();
                    callback(goToWc);
                    _man.transform.rotation = Quaternion.identity;
                }
            } else {
                Debug.LogError("Man was null on LeaveCabin");
            }
            
        }

        /// <summary>
        /// The figure is reparented under this view, placed at the exit point, and its rotation is
        /// reset only after the callback has run.
        /// </summary>
        IEnumerator WaitAndLeaveCabin(float waitTime, Vector3 leaveCabinPosition, Action<bool> callback, bool goToWc = false)
        {
            yield return new WaitForSeconds(waitTime);
            if(_man != null)
            {
                _man.transform.parent = this.transform;
                _man.transform.position = leaveCabinPosition;
                _respawnFromCabinFx.Play();
                callback(goToWc);
                _man.transform.rotation = Quaternion.identity;
            } else {
                Debug.LogError("Man was null on WaitAndLeaveCabin");
            }
        }

        public Vector3 GetManWorldPosition() 
        {
            return _man.transform.position;
        }        

        public void StopWalking()
        {
            _man.StopWalking();
        }

        #endregion
    }
}
