/*
 * Feeds a Movable's current movement and rotation speeds into two Animator float parameters, as
 * fractions of the full speeds, so animations follow acceleration and braking. Initialize must run
 * to fetch the Animator; until then, or without an assigned Movable, Tick does nothing. Tick is
 * not called from Unity here, so a caller has to drive it.
 */
using Zenject;
using UnityEngine;

namespace Zaltanix.IdleMarket.Behaviours
{
	[RequireComponent(typeof(Animator))]
    public class MovableAnimatorBinder : MonoBehaviour, Zenject.IInitializable
	{
		#region Properties

		public bool IsInitialized { get; private set; }

		#endregion Properties

		#region Unity Fields
		
		[Header("Parameters")]
		[SerializeField] private string _speedParameter;
		[SerializeField] private string _rotationParameter;

		[Header("References")]
		[SerializeField] private Movable _movable;

		#endregion Unity Fields

		#region Members

		private Animator _animator;

		#endregion Members

		#region Tick

		public void Tick(float deltaTime)
		{
			if (_movable == null || _animator == null)
				return;

			// Example: a current speed of 2 with a MovementSpeed of 4 writes 0.5; after the
			// Movable finishes its path, both values become 0.
			float speedNormalized = _movable.CurrentMovementSpeed / _movable.MovementSpeed;
			float rotationNormalized = _movable.CurrentRotationSpeed / _movable.RotationSpeed;

			// An empty parameter name leaves that parameter untouched.
			if (string.IsNullOrEmpty(_speedParameter) == false)
            {
				this._animator.SetFloat(_speedParameter, speedNormalized);
			}
			
			if (string.IsNullOrEmpty(_rotationParameter) == false)
			{
				this._animator.SetFloat(_rotationParameter, rotationNormalized);
			}
		}
		#endregion Tick

		public void Initialize()
		{
			if (!this.IsInitialized)
			{
				this._animator = GetComponent<Animator>();
				this.IsInitialized = true;
			}
		}
	}
}
