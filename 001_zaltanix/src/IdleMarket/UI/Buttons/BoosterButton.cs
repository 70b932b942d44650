/*
 * Slides a button in and out horizontally through UIAnimations and tracks whether it is shown and
 * whether a slide is running. Show and Hide return without doing anything if the button is already
 * in the requested state or another slide is still playing. The flags are updated only in the
 * callback appended to the tween, and then the optional onFinished callback runs.
 */
namespace Zaltanix.IdleMarket.UI.Buttons
{
	using DG.Tweening;
	using System;
	using System.Diagnostics.CodeAnalysis;
	using UnityEngine;

	public class BoosterButton : MarketButton
	{
		#region Properties

		public bool IsVisible { get; private set; }
		public bool IsTransitioning { get; private set; }

		#endregion Properties

		#region Methods

		public void Initialize()
		{
			// Marking the button visible first means Hide's already-hidden guard does not skip the
			// call, so the button starts hidden with no animation.
			IsVisible = true;

			Hide(0f);
		}

		public void Show(float duration = 0.2f, Action onFinished = null)
		{
			if (IsVisible)
			{
				return;
			}

			if (IsTransitioning)
			{
				return;
			}

			CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
			Sequence tween = UIAnimations.ShowHorizontalIn(canvasGroup, duration, -100f);
			tween.AppendCallback(() =>
			{
				IsVisible = true;
				IsTransitioning = false;

				onFinished?.Invoke();
			});

			// This flag stays set until the appended callback fires, and any Show or Hide call
			// made before then is ignored.
			IsTransitioning = true;
		}

		public void Hide(float duration = 0.2f, Action onFinished = null)
		{
			if (IsVisible == false)
			{
				return;
			}

			if (IsTransitioning)
			{
				return;
			}
			
			CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
			Sequence tween = UIAnimations.HideHorizontalOut(canvasGroup, duration, 100f, false);
			tween.AppendCallback(() =>
			{
				IsVisible = false;
				IsTransitioning = false;
				
				onFinished?.Invoke();
			});

			IsTransitioning = true;
		}

		#endregion Methods
	}
}
