/*
 * Plays flying-resource effects on a UI canvas and credits the market when they land. Initialize
 * must run first, because converting world points to canvas points uses the canvas size it caches.
 * Each Add*Animated call builds a DOTween sequence that places a trail particle at the start
 * point, moves it over one second to the target particle, then updates MarketSystem, plays the
 * target burst and a count sound. The explosion methods only play a sound and a burst, and touch
 * no market values.
 */
using Zaltanix.Core.Game.Audio;
using Zaltanix.IdleMarket.Market;
using DG.Tweening;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.UI
{
    public class UiEffectsSystem : MonoBehaviour
    {
        #region References

        [Header("References")]
        [SerializeField] private Canvas _uiCanvas;
        [SerializeField] private Camera _worldCamera;

        [Header("Particles")]
        [SerializeField] private ParticleSystem _gemsExplosion;
        [SerializeField] private ParticleSystem _gemsTrail;
        [SerializeField] private ParticleSystem _gemsTarget;
        [SerializeField] private ParticleSystem _moneyExplosion;
        [SerializeField] private ParticleSystem _moneyTrail;
        [SerializeField] private ParticleSystem _moneyTarget;

        [Inject] protected MarketSystem MarketSystem { get; private set; }
        [Inject] private AudioSystem _audioSystem;

        #endregion
        
        #region Private Fields

        private RectTransform _canvasRect;
        private Vector2 _uiOffset;

        #endregion
        
        #region MonoBehaviour Methods

        public void Initialize()
        {
            _canvasRect = _uiCanvas.GetComponent<RectTransform>();
            // Half the canvas size, subtracted in ConvertWorldToCanvasPoint so converted points
            // are measured from the canvas centre rather than its lower-left corner.
            _uiOffset = new Vector2(_canvasRect.sizeDelta.x * 0.5f, _canvasRect.sizeDelta.y * 0.5f);
            // Trails stay hidden until a sequence's first callback shows them at the start
            // position.
            _moneyTrail.gameObject.SetActive(false);
            _gemsTrail.gameObject.SetActive(false);
        }

        public void AddMoneyAnimated(double amount, Vector3 worldOrigin)
        {
            Vector2 pos = ConvertWorldToCanvasPoint(worldOrigin);
            AddMoneyAnimated(amount, pos);
        }
        
        public void AddMoneyAnimated(double amount, Vector2 uiPosition)
        {
            var rect = _moneyTrail.GetComponent<RectTransform>();

            var sequence = DOTween.Sequence();
            // Tagging each sequence with the id "UI" lets DOTween address all of them together by
            // that id.
            sequence.SetId("UI");
            sequence.AppendCallback(() =>
            {
                rect.anchoredPosition = uiPosition;
                _moneyTrail.gameObject.SetActive(true);
                _moneyTrail.Play();
            });

            // The target's world position is read when the sequence is built, so the trail ends
            // where the target burst plays.
            sequence.Append(_moneyTrail.transform.DOMove(_moneyTarget.transform.position, 1));

            // Money is credited only after the one-second move has finished.
            sequence.AppendCallback(() => { MarketSystem.AddMoneyAmount(amount); });
            sequence.AppendCallback(() =>
            {
                _moneyTarget.Play();
                _moneyTrail.gameObject.SetActive(false);
            }).OnComplete(PlayEndSound);
        }

        public void AddGemsAnimated(int amount, Vector3 worldOrigin)
        {
            Vector2 pos = ConvertWorldToCanvasPoint(worldOrigin);
            AddGemsAnimated(amount, pos);
        }
        
        public void AddGemsAnimated(int amount, Vector2 uiPosition)
        {
            var rect = _gemsTrail.GetComponent<RectTransform>();

            var sequence = DOTween.Sequence();
            sequence.SetId("UI");
            sequence.AppendCallback(() =>
            {
                // The gems are spent when the flight starts, and the same amount is added back by
                // AddGems when it lands.
                MarketSystem.SpendGems(amount);
                rect.anchoredPosition = uiPosition;
                _gemsTrail.gameObject.SetActive(true);
                _gemsTrail.Play();
            });

            sequence.Append(_gemsTrail.transform.DOMove(_gemsTarget.transform.position, 1));

            sequence.AppendCallback(() =>
            {
                MarketSystem.AddGems(amount);
                _gemsTarget.Play();
                _gemsTrail.gameObject.SetActive(false);
            }).OnComplete(PlayEndSound);
        }

        public void ShowGemsExplosion()
        {
            _audioSystem.Play("ui_win_resource");
            _gemsExplosion.Play();
        }

        public void ShowMoneyExplosion()
        {
            _audioSystem.Play("ui_win_resource");
            _moneyExplosion.Play();
        }

        #endregion

        #region Private Methods

        private Vector2 ConvertWorldToCanvasPoint(Vector3 worldPoint)
        {
            // Viewport coordinates run from 0 to 1 across the camera view. On a 1080 by 1920
            // canvas, (0.5, 0.5) scales to (540, 960), and subtracting _uiOffset (540, 960) gives
            // (0, 0), the canvas centre.
            Vector2 viewportPosition = _worldCamera.WorldToViewportPoint(worldPoint);
            return new Vector2(viewportPosition.x * _canvasRect.sizeDelta.x,
                viewportPosition.y * _canvasRect.sizeDelta.y) - _uiOffset;
        }

        /// <summary>
        /// Runs through OnComplete once a sequence ends, after the target burst has started.
        /// </summary>
        private void PlayEndSound()
        {
            _audioSystem.Play("ui_count_resource");
        }
        
        #endregion
    }
}
