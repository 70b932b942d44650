/*
 * Shows one pooled money van and drives its park-in and park-out animations through the animator's
 * IsParked flag. The animator binder reports clicks and animation ends back to this class. The van
 * accepts taps only from the end of park-in until it starts leaving. A tap must clear the UI and
 * input-filter checks before the effect, sound and OnClicked handler run. The premium mesh is used
 * when the research multiplier is not 1, or as soon as a premium purchase event arrives.
 */
using System;
using Zaltanix.Core.Game.Audio;
using Zaltanix.IdleMarket.Cars;
using Zaltanix.IdleMarket.Events;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.PremiumResearch;
using Zaltanix.IdleMarket.UI;
using Zaltanix.Messaging;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace Zaltanix.IdleMarket.Parking.MoneyVans
{
	public class MoneyVanView : DisplayerBase<MoneyVanModel>
	{
		#region SUB-CLASSES

		[Serializable]
		public struct Visuals
		{
			public Mesh bodyMesh;
		}

		#endregion

		#region FIELDS

		[SerializeField]
		private CarAnimatorBinder _animatorBinder;
		[SerializeField]
		private MeshFilter _bodyMeshFilter;
		[SerializeField]
		private ParticleSystem _clickedFx;

		#endregion

		#region ACTIONS

		public Action<MoneyVanView> OnClicked;
		private Action OnParkInFinishedAction;
		private Action OnParkOutFinishedAction;

		#endregion

		#region INJECTIONS

		[Inject]
		private AudioSystem _audioSystem;
		[Inject]
		private MarketSystem _marketSystem;
		[Inject]
		private PremiumResearchRuntimeModel _premiumResearchModel;

		#endregion

		#region PROPERTIES

		public bool IsInteractable { get; private set; }
		public Vector3 VisualWorldPoint => _animatorBinder.Animator.transform.position;
		public GameObject VisualElement => _animatorBinder.gameObject;
		[Inject]
		protected zaltanix.input.FilteredInputModule Input { get; private set; }
		[Inject]
		protected IMessageBus MessageBus { get; private set; }

		#endregion

		#region METHODS

		protected override void InitializeInternal()
		{
			// Binder callbacks are wired once here; taps and animation ends reach this view only
			// through them.
			_animatorBinder.OnClicked = OnMouseDown;
			_animatorBinder.OnParkInFinished = OnParkedInFinished;
			_animatorBinder.OnParkOutFinished = OnParkedOutFinished;
		}

		protected override void ShowInternal(MoneyVanModel element)
		{
			// A newly shown van starts non-tappable until park-in completes.
			IsInteractable = false;
		}

		public void GoToParkingSlot(Action onFinished = null)
		{
			// A multiplier of exactly 1 selects the regular mesh; any other value selects the
			// premium one.
			if (_premiumResearchModel.moneyVanMultiplier == 1)
			{
				ApplyVisuals(_marketSystem.View.EvolutionVisualSetup.MoneyVanVisuals);
			}
			else
			{
				ApplyVisuals(_marketSystem.View.EvolutionVisualSetup.MoneyVanPremiumVisuals);
			}

			IsInteractable = false;
			// Replaces any earlier callback. It runs from OnParkedInFinished, or from
			// FinishTravelToParkingSlotInstantly when park-in is skipped.
			OnParkInFinishedAction = onFinished;
			_animatorBinder.Animator.SetBool("IsParked", true);
		}

		public void FinishTravelToParkingSlotInstantly()
		{
			// Jumps to the end of "ParkIn" and runs the stored callback directly; the van is parked
			// and can be tapped.
			_animatorBinder.Animator.Play("ParkIn", 0, 1);
			IsInteractable = true;
			OnParkInFinishedAction?.Invoke();
		}

		public void LeaveParkingSlot(Action onFinished = null)
		{
			IsInteractable = false;
			OnParkOutFinishedAction = onFinished;
			_animatorBinder.Animator.SetBool("IsParked", false);
		}

		private void OnParkedInFinished()
		{
			IsInteractable = true;
			OnParkInFinishedAction?.Invoke();
		}

		private void OnParkedOutFinished()
		{
			OnParkOutFinishedAction?.Invoke();
		}

		protected void OnMouseDown()
		{
			// Taps over UI elements are ignored. When the input filter is on, only the object
			// whose name matches clickableObject responds.
			if (IsInteractable && !EventSystem.current.IsPointerOverGameObject())
			{
				if ((!Input.isFilterEnabled) || (Input.clickableObject == this.name))
				{
					_clickedFx.Play();

					PlayRandomSound();
					OnClicked?.Invoke(this);
				}
			}
		}

		private void PlayRandomSound()
		{
			// The integer Random.Range excludes its maximum, so this picks one of four clips,
			// numbered 1 to 4.
			int randomId = UnityEngine.Random.Range(1, 5);
			_audioSystem.Play("collect_truck_" + randomId);
		}

		private void ApplyVisuals(Visuals visuals)
		{
			// A null mesh leaves the current mesh in place.
			if (visuals.bodyMesh != null)
			{
				_bodyMeshFilter.mesh = visuals.bodyMesh;
			}
		}

		#endregion

		#region EVENT HANDLERS

		protected override void SubscribeToEventsInternal()
		{
			MessageBus.Subscribe<MoneyVanPremiumPurchasedEvent>(OnPremiumResearchPurchased);
		}

		protected override void UnSubscribeToEventsInternal()
		{
			MessageBus.UnSubscribe<MoneyVanPremiumPurchasedEvent>(OnPremiumResearchPurchased);
		}

		/// <summary>
		/// Switches to the premium mesh at once, even for a van that is already parked.
		/// </summary>
		private void OnPremiumResearchPurchased(IMessageBusEvent message)
		{
			ApplyVisuals(_marketSystem.View.EvolutionVisualSetup.MoneyVanPremiumVisuals);
		}

		#endregion
	}
}
