/*
 * Fills the evolution overview panel for any level: localized name and description, large
 * portrait, profit multiplier, and tags marking the level as old, current or next compared with
 * model.evolution. The evolve button is shown only for the level right after the current one, and
 * its click is re-raised through OnEvolveButtonClicked for the owning menu. The price button is
 * refreshed on every ServerTimeController second event and after each ShowLevel.
 */
namespace Zaltanix.IdleMarket.UI.Evolution
{
	using zaltanix.coreserver.controllers;
	using zaltanix.ui;
	using Zaltanix.Core.Game.AssetsProviders;
	using Zaltanix.IdleMarket.Market;
	using Zaltanix.IdleMarket.UI.Buttons;
	using Zaltanix.IdleMarket.UI.Widgets;
	using Zaltanix.Messaging;
	using System.Diagnostics.CodeAnalysis;
	using TMPro;
	using UnityEngine;
	using UnityEngine.Events;
	using UnityEngine.UI;
	using Zenject;

	public class EvolutionMenuLevelOverviewDisplayer : DisplayerBase<MarketModel>
	{
		#region Editor Variables

		[SerializeField]
		private zaltanix.ui.TextLocalize _nameLabel;

		[SerializeField]
		private TextLocalize _descriptionLabel;

		[SerializeField]
		private Image _portrait;

		[SerializeField]
		private GameObject _oldTag;

		[SerializeField]
		private GameObject _currentTag;

		[SerializeField]
		private GameObject _nextTag;

		[SerializeField]
		private TextMeshProUGUI _profitMultiplier;

		[SerializeField]
		private MarketButton _evolveButton;

		[SerializeField]
		private ButtonPriceReactive _priceButton;

		[SerializeField]
		private GameObject _currentBottomArea;

		[SerializeField]
		private GameObject _oldBottomArea;

		#endregion Editor Variables

		#region Events

		/// <summary>
		/// Re-raises clicks from _evolveButton so a listener can subscribe here instead of to the
		/// button itself.
		/// </summary>
		[HideInInspector]
		public Button.ButtonClickedEvent OnEvolveButtonClicked;

		#endregion Events

		#region Dependancy Injections

		[field: SerializeField, Inject]
		protected IAssetProvider AssetProvider { get; private set; }

		[field: SerializeField, Inject]
		protected MarketSystem MarketSystem { get; private set; }

		[field: SerializeField, Inject]
		protected IMessageBus MessageBus { get; private set; }

		#endregion Dependancy Injections

		#region Methods

		protected override void ShowInternal(MarketModel element)
		{
			ShowLevel(element.evolution);
		}

		protected override void SubscribeToEventsInternal()
		{
			_evolveButton.onClick.AddListener(OnEvolveButtonClickedEvent);
			// The per-second server event keeps the price button's state current while the panel
			// is subscribed.
			MessageBus.Subscribe<ServerTimeController.SecondElapsedEvent>(OnSecondElapsedEvent);
		}

		protected override void UnSubscribeToEventsInternal()
		{
			_evolveButton.onClick.RemoveListener(OnEvolveButtonClickedEvent);
			MessageBus.UnSubscribe<ServerTimeController.SecondElapsedEvent>(OnSecondElapsedEvent);
		}

		private void OnSecondElapsedEvent(IMessageBusEvent eventData)
		{
			Refresh();
		}

		/// <summary>
		/// The level can differ from model.evolution. Tags, bottom areas and the evolve button are
		/// chosen by comparing the two.
		/// </summary>
		public void ShowLevel(int level)
		{	
			// The keys are set before Localize so the labels load the new text. For example, level
			// 4 uses TITLE_4 and DESCRIPTION_4.
			_nameLabel.key = CreateNameKey(level);
			_descriptionLabel.key = CreateDescriptionKey(level);
			_nameLabel.Localize();
			_descriptionLabel.Localize();

			Sprite iconSprite = AssetProvider.ProvideResourceByName<Sprite>(CreateIconName(level));
			_portrait.sprite = iconSprite;

			double multiplier = MarketSystem.GetEvolutionMultiplier(level);
			// "N0" formats with group separators and no decimals. For example, 1500 becomes
			// "x1,500" in a culture that uses commas.
			_profitMultiplier.text = "x" + multiplier.ToString("N0");

			if (level < model.evolution)
			{
				_oldTag.SetActive(true);
				_currentTag.SetActive(false);
				_nextTag.SetActive(false);

				_oldBottomArea.SetActive(true);
				_currentBottomArea.SetActive(false);

				_evolveButton.gameObject.SetActive(false);
			}
			else if (level == model.evolution)
			{
				_oldTag.SetActive(false);
				_currentTag.SetActive(true);
				_nextTag.SetActive(false);

				_oldBottomArea.SetActive(false);
				_currentBottomArea.SetActive(true);

				_evolveButton.gameObject.SetActive(false);
			}
			else if (level > model.evolution)
			{
				_oldTag.SetActive(false);
				_currentTag.SetActive(false);
				_nextTag.SetActive(true);

				_oldBottomArea.SetActive(false);
				_currentBottomArea.SetActive(false);

				// Only the level directly after the current one can be bought. For example, with
				// evolution 2, level 3 shows the button and level 4 does not.
				bool isNextEvolution = level == (model.evolution + 1);
				_evolveButton.gameObject.SetActive(isNextEvolution);

				// requiredPrice is assigned only for future levels. For past and current levels it
				// keeps whatever value was set last.
				_priceButton.requiredPrice = MarketSystem.GetEvolutionCost(level);
			}

			// Refreshing here applies the new requiredPrice right away rather than waiting for the
			// next second event.
			Refresh();
		}

		public override void Refresh()
		{
			// Only the price button is refreshed here. Labels, portrait and tags change only
			// through ShowLevel.
			_priceButton.Refresh();
		}

		private string CreateNameKey(int evolutionLevel)
		{
			return $"TITLE_{evolutionLevel}";
		}

		private string CreateDescriptionKey(int evolutionLevel)
		{
			return $"DESCRIPTION_{evolutionLevel}";
		}

		private string CreateIconName(int evolutionLevel)
		{
			return $"evolution_icon_big_{evolutionLevel}";
		}

		private void OnEvolveButtonClickedEvent()
		{
			OnEvolveButtonClicked.Invoke();
		}

		#endregion Methods
	}
}
