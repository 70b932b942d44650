/*
 * Moves a Rigidbody along a list of waypoints, or turns it in place toward a point, one physics
 * step per Tick call. Move sets the path and the first target and switches to move mode. Tick then
 * steps toward the current waypoint and advances on arrival; at the last waypoint it snaps into
 * place, zeroes the current speeds and invokes OnMovementFinished. Speed ramps up by a warm-up
 * curve near the start and down by a deceleration curve near the end. Initialize must run before
 * the instance methods, since it fetches the Rigidbody and allocates the shared objects they write
 * into.
 */
using System;
using UnityEngine;
using BehaviorDesigner.Runtime;
using Zenject;

namespace Zaltanix.IdleMarket.Behaviours
{
	[RequireComponent(typeof(Rigidbody))]
    public class Movable : MonoBehaviour, IPathMovable, IMovable, Zenject.IInitializable
	{
		/// <summary>
		/// Selects which branch Tick runs: following CurrentPath, or turning in place toward
		/// CurrentTargetPoint.
		/// </summary>
		private enum EMode
		{
			Move,
			Look
		}

        #region Properties
        public Vector3[] CurrentPath { get; private set; }
		public int CurrentIndex { get; private set; }
		public Vector3 CurrentTargetPoint { get; private set; }
		public bool IsInitialized { get; private set; }
		public float CurrentMovementSpeed { get; private set; }
		public float CurrentRotationSpeed { get; private set; }

		/// <summary>
		/// Set by Tick once the last waypoint is reached and cleared by Move; while it is true, the
		/// move branch of Tick does nothing.
		/// </summary>
		public bool HasFinishedPath { get; private set; }
		public bool HasFinishedLooking { get; private set; }
		/// <summary>
		/// Allocated once in Initialize and rewritten in place by every Move, so anyone holding
		/// this shared object sees each new path's last point.
		/// </summary>
		public SharedVector3 FinalPathPoint { get; private set; }
		/// <summary>
		/// Invoked when Tick reaches the last waypoint of a path; a Look never triggers it.
		/// </summary>
		public Action OnMovementFinished { private get; set; }

		public float MovementSpeed 
		{
			get
            {
				return _movementSpeed;
			}
			set
            {
				_movementSpeed = value;
			}
		}

		#endregion Properties

		#region UnityFields

		[Header("WarmpUp")]
		[SerializeField] private float _warmpUpTime;
		/// <summary>
		/// Sampled at elapsed / warm-up time and multiplied into the full movement and rotation
		/// speeds.
		/// </summary>
		[SerializeField] private AnimationCurve _warmUpAcceleration;

		[Header("Movement")]
		[SerializeField] private float _movementSpeed;
		[SerializeField] public float RotationSpeed;
		/// <summary>
		/// When set, the body advances along its current facing instead of straight at the target,
		/// so it curves toward waypoints as it turns.
		/// </summary>
		[SerializeField] private bool _rotationBasedMovement;
		/// <summary>
		/// Extra arrival radius for every waypoint except the last, so intermediate points are
		/// passed without exact contact.
		/// </summary>
		[SerializeField] private float _midPointsArrivalDistance;

		[Header("Cooldown")]
		[SerializeField] private float _arrivalDecelerationDistance;
		[SerializeField] private AnimationCurve _arrivalDeceleration;

		#endregion UnityFields

		#region Members

		private Rigidbody _body;
		private float _elapsedTime;
		/// <summary>
		/// One-element array reused by every Move(Vector3) call, so a single-point path set this
		/// way is overwritten by the next such call.
		/// </summary>
		private Vector3[] _singleMoveCachePath;

		private EMode _currentMode;

		#endregion Members

		#region IInitializable

		/// <summary>
		/// Runs once. The Move to the body's own position gives CurrentPath and FinalPathPoint
		/// valid values, so the first Tick finds the body already arrived and finishes instead of
		/// reading a null path.
		/// </summary>
		public void Initialize()
		{
			if (!this.IsInitialized)
			{
				this._body = GetComponent<Rigidbody>();
				this.FinalPathPoint = new SharedVector3();
				this._singleMoveCachePath = new Vector3[1];
				Move(this._body.position);
				this._elapsedTime = 0f;
				this.IsInitialized = true;
			}
		}

		#endregion IInitializable

		#region Public

		public void Move(Vector3 position)
		{
			// Writes into the shared cache array instead of allocating, so CurrentPath afterwards
			// refers to that array.
			this._singleMoveCachePath[0] = position;
			Move(this._singleMoveCachePath);
		}

		/// <summary>
		/// Replaces any current path and restarts at index 0; the path needs at least one point,
		/// since both its first and last entries are read.
		/// </summary>
		public void Move(Vector3[] path)
		{
			this.CurrentPath = path;
			this.CurrentIndex = 0;
			this.CurrentTargetPoint = GetPointOnPath(this.CurrentPath, this.CurrentIndex);
			this.FinalPathPoint.Value = GetPointOnPath(this.CurrentPath, this.CurrentPath.Length - 1);
			this._currentMode = EMode.Move;
			this.HasFinishedPath = false;
		}

		public void Stop()
        {
			// Braking is a new one-point move to a spot exactly _arrivalDecelerationDistance
			// ahead. The body starts at the edge of the deceleration zone, so Tick slows it along
			// _arrivalDeceleration instead of halting it at once.
			Vector3 pointInFront = _body.position + transform.forward * this._arrivalDecelerationDistance;
			Move(pointInFront);
		}

		public static void MoveTowards
		(
			Rigidbody body, 
			Vector3 targetPosition, 
			float speed, 
			float rotationSpeed, 
			bool useRotationBasedMovement
		)
		{
			// Takes one step of `speed` units and then yaws by the rotationSpeed Slerp fraction;
			// callers pass values already scaled by the step's delta time.
			Vector3 directionNormalized = (targetPosition - body.position).normalized;
			Vector3 intermediatePosition = Vector3.zero;

			if (useRotationBasedMovement)
			{
				// Steps along the current facing with its vertical part replaced by the target
				// direction's, so height still converges while the horizontal path curves as the
				// body turns.
				Vector3 currentRotation = body.transform.forward;
				currentRotation.y = directionNormalized.y;
				intermediatePosition = body.position + currentRotation * speed;
				float currentDistance = Vector3.Distance(body.position, targetPosition);
				float distanceForIntermediatePosition = Vector3.Distance(targetPosition, intermediatePosition);
				// Within 0.5 units, if a step along the facing would not bring the body closer, it
				// could circle the target. The step is then blended toward a direct one by 1 -
				// distance / 0.5; at 0.2 units the weight is 0.6.
				if (currentDistance < .5f && distanceForIntermediatePosition >= currentDistance)
				{
					Vector3 directPosition = body.position + directionNormalized * speed;
					float normalizedYDifference = 1f - (currentDistance / .5f);
					intermediatePosition = Vector3.Lerp(intermediatePosition, directPosition, normalizedYDifference);
					Debug.LogWarning($"Possible spiral of death. Correcting movement.");
				}
			}
			else
			{
				intermediatePosition = body.position + directionNormalized * speed;
			}
			// Flattened after the step is chosen, so the rotation only yaws and never tilts the
			// body.
			directionNormalized.y = 0f;
			body.MovePosition(intermediatePosition);

			RotateTowards(body, directionNormalized, rotationSpeed);
		}

		public void MoveTowards(Vector3 targetPosition)
		{
			// Uses the full MovementSpeed and RotationSpeed scaled by Time.deltaTime, without the
			// warm-up or deceleration curves that Tick applies.
			MoveTowards(this._body, targetPosition, this.MovementSpeed * Time.deltaTime, RotationSpeed * Time.deltaTime, this._rotationBasedMovement);
		}

		/// <summary>
		/// Stop runs first, so any path is replaced by a short braking move. The mode then switches
		/// to Look, so Tick only turns the body and does not carry out that move. The target is set
		/// to the body's own height, so the turn is horizontal.
		/// </summary>
		public void LookAt(Vector3 point)
		{
			Stop();
			this.CurrentTargetPoint = new Vector3(point.x, this.transform.position.y, point.z);
			this._currentMode = EMode.Look;
			this.HasFinishedLooking = false;
		}

		/// <summary>
		/// rotationSpeed is the Slerp fraction for this step: 0 keeps the current rotation and 1
		/// faces the direction at once.
		/// </summary>
		public static void RotateTowards(Rigidbody body, Vector3 direction, float rotationSpeed)
		{
			Quaternion targetRotation = Quaternion.LookRotation(direction, Vector3.up);
			Quaternion currentRotation = Quaternion.Slerp(body.rotation, targetRotation, rotationSpeed);
			body.MoveRotation(currentRotation);
		}

		public void RotateTowards(Vector3 direction)
		{
			RotateTowards(this._body, direction, RotationSpeed * Time.deltaTime);
		}

		public bool IsLookingAtPoint(Vector3 point)
        {
			Vector3 directionToTarget = point - this._body.position;
			return IsLookingInDirection(directionToTarget);
		}

		/// <summary>
		/// Compares facings on the horizontal plane only and treats them as aligned when less than
		/// one degree apart; the Look branch of Tick uses this test to stop turning.
		/// </summary>
		public bool IsLookingInDirection(Vector3 direction)
		{
			Vector3 currentRotation = this._body.transform.forward;
			direction.y = 0;
			currentRotation.y = 0;

			direction = direction.normalized;
			currentRotation = currentRotation.normalized;
			return Mathf.Abs(Vector3.Angle(direction, currentRotation)) < 1f;
		}

		#endregion Public

		#region Private

		/// <summary>
		/// Example: max speed 4, warm-up time 2 and 0.5 seconds elapsed give a normalized time of
		/// 0.25, so the speed is 4 times the curve's value at 0.25.
		/// </summary>
		private float CalculateWarmUpSpeed(float maxSpeed, float warmUpTime, AnimationCurve warmUpAcceleration, float timeElapsed)
		{
			float normalizedTime = timeElapsed / warmUpTime;
			float speedMultiplier = warmUpAcceleration.Evaluate(normalizedTime);
			return maxSpeed * speedMultiplier;
        }

		private float CalculateCooldownSpeed(float maxSpeed, float arrivalDistance, AnimationCurve arrivalAceleration, float distance)
		{
			// Example: a deceleration distance of 2 with 0.5 units left gives 1 - 0.25 = 0.75, so
			// the speed is the full speed times the curve's value at 0.75.
			float timeElapsedNormalized = 1f - (distance / arrivalDistance);
			float speedMultiplier = arrivalAceleration.Evaluate(timeElapsedNormalized);
			return maxSpeed * speedMultiplier;
        }

		private bool IsWarmUpState(int currentPointIndex, float timeElapsed, float warmUpTime)
        {
			if (currentPointIndex > 0)
				return false;

			if (timeElapsed > warmUpTime)
				return false;

			return true;
        }

		/// <summary>
		/// Deceleration applies only on the last waypoint and within the arrival distance; earlier
		/// waypoints never slow the body.
		/// </summary>
		private bool IsCooldownState(Vector3[] path, int currentPointIndex, float currentDistance, float arrivalDistance)
        {
			if (currentPointIndex < path.Length - 1)
				return false;

			if (currentDistance > arrivalDistance)
				return false;

			return true;
        }

		private bool HasArrived(Rigidbody body, Vector3 targetPosition, float arrivalThreshold)
        {
			if(Vector3.Distance(targetPosition, body.position) > arrivalThreshold)
            {
				return false;
            }

			return true;
        }

		private bool HasPoint(Vector3[] path, int currentIndex)
		{
			if (currentIndex < 0)
				return false;

			if (currentIndex >= path.Length)
				return false;

			return true;
		}

		private Vector3 GetPointOnPath(Vector3[] path, int currentIndex)
        {
			return path[currentIndex];
        }

		private float StartCountingTime()
		{
			return 0f;
		}

		private float RefreshElapsedTime(float elapsedTime, float deltaTime)
		{
			return elapsedTime + deltaTime;
		}

		#endregion Private

		#region Tick

		/// <summary>
		/// Meant to run each physics step, since the Rigidbody MovePosition and MoveRotation calls
		/// take effect there.
		/// </summary>
		public void Tick(float deltaTime)
		{
			switch (this._currentMode)
            {
				case EMode.Move:
					{
						if (this.HasFinishedPath)
							return;

						this._elapsedTime = RefreshElapsedTime(this._elapsedTime, deltaTime);

						// True while the target is not the last waypoint, in which case the wider
						// mid-point radius is added.
						bool isEnteringLastPoint = this.CurrentIndex < this.CurrentPath.Length - 1;
						// The base threshold is one step's travel, so the body cannot step past a
						// point without counting as arrived. Speed 4 at a 0.02 step gives 0.08,
						// plus the mid-point radius on intermediate points.
						float arrivalDistance = MovementSpeed * deltaTime;
						if (isEnteringLastPoint)
						{
							arrivalDistance += this._midPointsArrivalDistance;
						}

						if (HasArrived(this._body, this.CurrentTargetPoint, arrivalDistance))
						{
							if(HasPoint(this.CurrentPath, this.CurrentIndex + 1))
                            {
								this.CurrentIndex++;
								this.CurrentTargetPoint = GetPointOnPath(this.CurrentPath, this.CurrentIndex);
								// Elapsed time restarts at each new waypoint, but warm-up needs
								// index 0, so it has no effect past the first point.
								this._elapsedTime = StartCountingTime();
							}
							else
                            {
								// Snaps exactly onto the final point and zeroes the current
								// speeds, which MovableAnimatorBinder then writes as zero
								// parameters.
								this._body.MovePosition(this.CurrentTargetPoint);
								this.CurrentMovementSpeed = 0f;
								this.CurrentRotationSpeed = 0f;
								this._elapsedTime = 0f;
								this.HasFinishedPath = true;
								this.OnMovementFinished?.Invoke();
							}
						}
						else
						{
							float distanceToTarget = Vector3.Distance(this.CurrentTargetPoint, this._body.position);
							// Warm-up is checked before deceleration, so a one-point path that
							// starts inside the deceleration zone uses the ramp-up curve until the
							// warm-up time has passed.
							if (IsWarmUpState(this.CurrentIndex, this._elapsedTime, this._warmpUpTime))
							{
								this.CurrentMovementSpeed = CalculateWarmUpSpeed(this.MovementSpeed, this._warmpUpTime, this._warmUpAcceleration, this._elapsedTime);
								this.CurrentRotationSpeed = CalculateWarmUpSpeed(this.RotationSpeed, this._warmpUpTime, this._warmUpAcceleration, this._elapsedTime);
							}
							else if (IsCooldownState(this.CurrentPath, this.CurrentIndex, distanceToTarget, this._arrivalDecelerationDistance))
							{
								this.CurrentMovementSpeed = CalculateCooldownSpeed(this.MovementSpeed, this._arrivalDecelerationDistance, this._arrivalDeceleration, distanceToTarget);
								this.CurrentRotationSpeed = CalculateCooldownSpeed(this.RotationSpeed, this._arrivalDecelerationDistance, this._arrivalDeceleration, distanceToTarget);
							}
							else
							{
								this.CurrentMovementSpeed = this.MovementSpeed;
								this.CurrentRotationSpeed = this.RotationSpeed;
							}

							MoveTowards(this._body, this.CurrentTargetPoint, this.CurrentMovementSpeed * deltaTime, this.CurrentRotationSpeed * deltaTime, this._rotationBasedMovement);
						}

						break;
					}
				case EMode.Look:
					{
						if (this.HasFinishedLooking == false)
						{
							this._elapsedTime = RefreshElapsedTime(this._elapsedTime, deltaTime);
							// Look mode stays selected after aligning; only a later Move or LookAt
							// changes what Tick does.
							if(this.IsLookingAtPoint(this.CurrentTargetPoint))
                            {
								this.HasFinishedLooking = true;
							}
							else
                            {
								Vector3 lookingDirection = (this.CurrentTargetPoint - this._body.position).normalized;
								RotateTowards(this._body, lookingDirection, this.RotationSpeed);
							}
						}
						break;
                    }
            }
        }
        #endregion Tick
    }
}
