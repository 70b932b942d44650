/*
 * Shows the nine research rows of the office manager panel and keeps them current.
 * InitializeInternal prepares each row once. ShowAnimated binds each row to its generator model,
 * looked up in MarketSystem by a fixed id, and then fades the tab in. HideAnimated only fades the
 * tab out, so the rows keep their last models. OnSecondElapsed asks every row to refresh itself
 * each second.
 */
using zaltanix.ui;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.Level;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.UI.Buttons;
using Zaltanix.IdleMarket.UI.Widgets;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.IdleMarket.UI.OfficeManager
{
    public class OfficeManagerImprovementsTab : OfficeManagerTab
    {
        [SerializeField] private CanvasGroup _descriptionArea;
        [SerializeField] private CanvasGroup _researchesArea;

        [Header("Researches")]
        [SerializeField] private OfficeManagerResearchDisplayer _parkingResearch;

        [SerializeField] private OfficeManagerResearchDisplayer _backeryResearch;
        [SerializeField] private OfficeManagerResearchDisplayer _fruitResearch;
        [SerializeField] private OfficeManagerResearchDisplayer _meatResearch;
        [SerializeField] private OfficeManagerResearchDisplayer _fishResearch;
        [SerializeField] private OfficeManagerResearchDisplayer _clothingResearch;
        [SerializeField] private OfficeManagerResearchDisplayer _fraganceResearch;
        [SerializeField] private OfficeManagerResearchDisplayer _electronicsResearch;
        [SerializeField] private OfficeManagerResearchDisplayer _smartphoneResearch;

        /// <summary>
        /// Injected by Zenject, so it is null until injection happens. ShowAnimated reads it only
        /// inside its callback, when the sequence plays.
        /// </summary>
        [Inject] protected MarketSystem MarketSystem {get; private set;}

        protected override void InitializeInternal()
        {
            _parkingResearch.Initialize();
            _backeryResearch.Initialize();
            _fruitResearch.Initialize();
            _meatResearch.Initialize();
            _fishResearch.Initialize();
            _clothingResearch.Initialize();
            _fraganceResearch.Initialize();
            _electronicsResearch.Initialize();
            _smartphoneResearch.Initialize();
        }

        public override Sequence ShowAnimated(float duration = 0.2f)
        {
            // Requires a CanvasGroup on this same object. Its alpha is the value that both
            // ShowAnimated and HideAnimated tween.
            var tabObjectCanvasGroup = this.GetComponent<CanvasGroup>();
            var sequence = DOTween.Sequence();
            // Tags the sequence with the "UI" id so DOTween's id-based calls can address it
            // together with the other UI tweens.
            sequence.SetId("UI");
            
            // Binding happens in a callback at the start of the sequence, so the rows get fresh
            // models when the tab starts appearing, not when the sequence is built. If a lookup
            // returns null, the base displayer hides that row.
            sequence.AppendCallback(
                () => {
                    _parkingResearch.Show(MarketSystem.GetGeneratorModel("PARKING"));
                    _backeryResearch.Show(MarketSystem.GetGeneratorModel("BAKERY"));
                    _fruitResearch.Show(MarketSystem.GetGeneratorModel("FRUIT"));
                    _meatResearch.Show(MarketSystem.GetGeneratorModel("MEAT"));
                    _fishResearch.Show(MarketSystem.GetGeneratorModel("FISH"));
                    _clothingResearch.Show(MarketSystem.GetGeneratorModel("CLOTHING"));
                    _fraganceResearch.Show(MarketSystem.GetGeneratorModel("FRAGANCE"));
                    _electronicsResearch.Show(MarketSystem.GetGeneratorModel("ELECTRONICS"));
                    _smartphoneResearch.Show(MarketSystem.GetGeneratorModel("SMARTPHONE"));
                }
            );

            // Fades alpha to 1 over the given duration, 0.2 seconds by default, after the rows are
            // filled.
            sequence.Append(tabObjectCanvasGroup.DOFade(1, duration));

            return sequence;
        }

        public override Sequence HideAnimated(float duration = 0.2f)
        {
            var tabObjectCanvasGroup = this.GetComponent<CanvasGroup>();
            var sequence = DOTween.Sequence();
            sequence.SetId("UI");
            // Only fades alpha to 0. The rows are not cleared, and the next ShowAnimated rebinds
            // them.
            sequence.Append(tabObjectCanvasGroup.DOFade(0, duration));

            return sequence;
        }

        /// <summary>
        /// Called once per elapsed second. Each row's Refresh updates its price label only when it
        /// has a model whose level is above 0, so locked rows stay as they were drawn.
        /// </summary>
        protected override void OnSecondElapsed()
        {
            _parkingResearch.Refresh();
            _backeryResearch.Refresh();
            _fruitResearch.Refresh();
            _meatResearch.Refresh();
            _fishResearch.Refresh();
            _clothingResearch.Refresh();
            _fraganceResearch.Refresh();
            _electronicsResearch.Refresh();
            _smartphoneResearch.Refresh();
        }
    }
}
