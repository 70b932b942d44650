/*
 * Visual side of a bus booster. It applies the market's current bus mesh, then follows a path with
 * a spline mover and reports when the path ends. VisualPoint is the animated child's position,
 * which the controller uses to place passengers.
 */
using Zaltanix.IdleMarket.Behaviours;
using Zaltanix.IdleMarket.Market;
using System;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.Boosters.Bus
{
	public class BusBoosterView : MonoBehaviour
	{
		[Serializable]
		public struct Visuals
		{
            public Mesh bodyMesh;
		}

		public Vector3 VisualPoint { get => this._animator.transform.position; }

		[SerializeField] private SplineMovable _movable;
		[SerializeField] private Animator _animator;
		[SerializeField] private MeshFilter _bodyMeshFilter;

		[Inject] private MarketSystem _marketSystem;

        public void MoveThroughPath(Vector3[] path, Action onFinished = null)
		{
            ApplyVisuals(_marketSystem.View.EvolutionVisualSetup.BusVisuals);
            _movable.Move(path, () => { onFinished?.Invoke(); });
		}

		private void ApplyVisuals(Visuals visuals)
        {
			if(visuals.bodyMesh != null)
			{
				_bodyMeshFilter.mesh = visuals.bodyMesh;
			}
        }
	}
}
