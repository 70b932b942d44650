/*
 * Menu that pages through evolution levels with left and right arrows. It keeps a level overview
 * panel and a selected node in the levels list in step with CurrentIndex. On show, it picks a
 * starting level from the market model. Each page step runs as a DOTween sequence: it changes the
 * index and the list selection, then swaps the overview content inside the pagination animation,
 * then releases a lock. Clicks on the overview's evolve button are forwarded to
 * MarketSystem.BuyEvolution.
 */
namespace Zaltanix.IdleMarket.UI.Evolution
{
	using Zaltanix.IdleMarket.Market;
	using Zaltanix.IdleMarket.UI.Buttons;
	using DG.Tweening;
	using System.Diagnostics.CodeAnalysis;
	using UnityEngine;
	using UnityEngine.UI;
	using Zenject;

	public class EvolutionMenu : MarketMenu
	{
		#region Editor Variables

		[SerializeField]
		private CanvasGroup _headerArea;

		[SerializeField]
		private EvolutionMenuLevelOverviewDisplayer _levelOverviewDisplayer;

		[SerializeField]
		private EvolutionLevelsListDisplayer _levelsListDisplayer;

		[SerializeField]
		private CanvasGroup _pagniatorArea;

		[SerializeField]
		private MarketButton _leftArrowButton;

		[SerializeField]
		private MarketButton _rightArrowButton;

		#endregion Editor Variables

		#region Injections

		[field: SerializeField, Inject]
		protected MarketSystem MarketSystem { get; private set; }

		#endregion Injections

		#region Private Members

		/// <summary>
		/// Set in the first callback of a page sequence and cleared in its last one, so arrow
		/// clicks are ignored while a page turn is playing.
		/// </summary>
		private bool _isPaginating;

		#endregion Private Members

		#region Properties

		/// <summary>
		/// Level shown in the overview and selected in the list, kept within 0 to
		/// MarketSystem.MaxEvolutionLevel.
		/// </summary>
		public int CurrentIndex { get; private set; }

		#endregion Properties

		#region Methods
	
		protected override void InitializeInternal()
		{
			_levelOverviewDisplayer.Initialize();
			_levelsListDisplayer.Initialize();
		}

		protected override Sequence ShowAnimatedInternal(float duration = 0.2f)
		{
			CanvasGroup levelOverviewCanvasGroup = _levelOverviewDisplayer.GetComponent<CanvasGroup>();
			CanvasGroup levelsListCanvasGroup = _levelsListDisplayer.GetComponent<CanvasGroup>();

			// The model is fetched once, when the sequence is built, and read later inside the
			// callback.
			MarketModel model = MarketSystem.GetModel();
			
			Sequence sequence = DOTween.Sequence();

			sequence.SetId("UI");

			sequence.AppendCallback(() =>
			{
				// The menu opens on the next level only if money strictly exceeds its cost. For
				// example, with evolution 2 it opens on level 3 when money is above the level 3
				// cost, and on level 2 when money is equal or lower. If the current level is
				// already the maximum, the clamp below pulls the index back to that maximum.
				if (model.money > MarketSystem.GetEvolutionCost(model.evolution + 1))
				{
					CurrentIndex = model.evolution + 1;
				}
				else
				{
					CurrentIndex = model.evolution;
				}

				CurrentIndex = Mathf.Clamp(CurrentIndex, 0, MarketSystem.MaxEvolutionLevel);

				_levelOverviewDisplayer.Show(model);
				_levelOverviewDisplayer.ShowLevel(CurrentIndex);

				_levelsListDisplayer.Show(model);
				// Deselecting before selecting keeps a single highlighted node in the list.
				_levelsListDisplayer.DeselectCurrent();
				_levelsListDisplayer.Select(CurrentIndex);

				RefreshPaginationArrows();
			});

			return UIAnimations.ShowMenu(_headerArea, new CanvasGroup[]
			{
				levelOverviewCanvasGroup,
				levelsListCanvasGroup,
				_pagniatorArea
			}, duration);
		}

		protected override Sequence HideAnimatedInternal(float duration = 0.2f)
		{
			CanvasGroup toolbarCanvasGroup = _levelOverviewDisplayer.GetComponent<CanvasGroup>();
			CanvasGroup levelsListCanvasGroup = _levelsListDisplayer.GetComponent<CanvasGroup>();

			return UIAnimations.HideMenu(_headerArea, new CanvasGroup[] 
			{
				toolbarCanvasGroup,
				levelsListCanvasGroup,
				_pagniatorArea
			}, duration);
		}

		protected override void SubscribeToEventsInternal()
		{
			_leftArrowButton.onClick.AddListener(OnLeftArrowClicked);
			_rightArrowButton.onClick.AddListener(OnRightArrowClicked);
			_levelOverviewDisplayer.OnEvolveButtonClicked.AddListener(OnEvolveButtonClicked);
		}

		protected override void UnSubscribeToEventsInternal()
		{
			_leftArrowButton.onClick.RemoveListener(OnLeftArrowClicked);
			_rightArrowButton.onClick.RemoveListener(OnRightArrowClicked);
			_levelOverviewDisplayer.OnEvolveButtonClicked.RemoveListener(OnEvolveButtonClicked);
		}

		private void OnLeftArrowClicked()
		{
			if (_isPaginating)
			{
				return;
			}

			// Index 0 is the first level, so the arrow does nothing there.
			if (CurrentIndex - 1 < 0)
			{
				return;
			}
			
			CanvasGroup overviewCanvasGroup = _levelOverviewDisplayer.GetComponent<CanvasGroup>();

			Sequence sequence = DOTween.Sequence();
			sequence.SetId("UI");

			// The index and list selection change as soon as the sequence starts. The overview
			// content is only replaced in the callback handed to the pagination animation.
			sequence.AppendCallback(() =>
			{
				_isPaginating = true;
				CurrentIndex--;

				_levelsListDisplayer.DeselectCurrent();
				_levelsListDisplayer.Select(CurrentIndex);
			});

			// Moving to a lower level is paired with PaginateToRight, and moving to a higher level
			// with PaginateToLeft.
			sequence.Append(UIAnimations.PaginateToRight(overviewCanvasGroup, 0.5f, () => 
			{
				_levelOverviewDisplayer.ShowLevel(CurrentIndex);
				RefreshPaginationArrows();
			}));

			// Appended after the animation, so the lock is released only once the page turn has
			// finished.
			sequence.AppendCallback(() =>
			{
				_isPaginating = false;
			});
		}

		private void OnRightArrowClicked()
		{
			if (_isPaginating)
			{
				return;
			}

			// The right arrow stops at MaxEvolutionLevel, matching the clamp used when the menu is
			// shown.
			if (CurrentIndex + 1 > MarketSystem.MaxEvolutionLevel)
			{
				return;
			}
			
			CanvasGroup overviewCanvasGroup = _levelOverviewDisplayer.GetComponent<CanvasGroup>();

			Sequence sequence = DOTween.Sequence();
			sequence.SetId("UI");

			sequence.AppendCallback(() =>
			{
				_isPaginating = true;
				CurrentIndex++;

				_levelsListDisplayer.DeselectCurrent();
				_levelsListDisplayer.Select(CurrentIndex);
			});

			sequence.Append(UIAnimations.PaginateToLeft(overviewCanvasGroup, 0.5f, () => 
			{
				_levelOverviewDisplayer.ShowLevel(CurrentIndex);
				RefreshPaginationArrows();
			}));

			sequence.AppendCallback(() =>
			{
				_isPaginating = false;
			});
		}

		private void RefreshPaginationArrows()
		{
			// Each arrow is disabled at its end of the range. For example, index 0 disables the
			// left arrow and index MaxEvolutionLevel disables the right one.
			_leftArrowButton.interactable = CurrentIndex > 0;
			_rightArrowButton.interactable = CurrentIndex < MarketSystem.MaxEvolutionLevel;
		}

		private void OnEvolveButtonClicked()
		{
			MarketSystem.BuyEvolution();
		}

		#endregion Methods
	}
}
