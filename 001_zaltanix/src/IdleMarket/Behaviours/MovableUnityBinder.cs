/*
 * Drives a sibling Movable from Unity's lifecycle: it initializes the Movable in Awake and ticks
 * it every FixedUpdate with the fixed time step, matching its Rigidbody moves.
 */
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.Behaviours
{
	[RequireComponent(typeof(Movable))]
	public class MovableUnityBinder : MonoBehaviour
	{
		private Movable _movable;

		private void Awake()
		{
			this._movable = GetComponent<Movable>();
			this._movable.Initialize();
		}

		private void FixedUpdate()
		{
			this._movable.Tick(Time.fixedDeltaTime);
		}
	}
}
