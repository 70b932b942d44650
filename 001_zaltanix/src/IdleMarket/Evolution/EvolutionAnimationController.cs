/*
 * Plays the market evolution sequence. StartAnimation stores the market system and the two
 * callbacks, then applies the target level's sky sprite, city row meshes and labels before
 * starting the PlayableDirector timeline. A separate DOTween sequence, tagged "UI", calls the
 * change-visuals callback after _timeToChangeVisuals seconds, apart from the timeline. The
 * director's stopped event calls the finished callback. MarketSystem must be assigned before
 * ApplyVisuals, because the multiplier label reads from it.
 */
using Zaltanix.IdleMarket.Market;
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.Playables;

namespace Zaltanix.IdleMarket.Evolution
{
    [RequireComponent(typeof(PlayableDirector))]
    public class EvolutionAnimationController : MonoBehaviour
    {
        [System.Serializable]
        public struct EvolutionLevelVisuals
        {
            public int Level;
            public Sprite Sky;
            public Mesh Mesh;
        }

        [SerializeField]
        private SpriteRenderer _sky = default;

        [Header("References")]
        [SerializeField]
        private MeshFilter[] _cityRows;

        [SerializeField]
        private TMPro.TextMeshProUGUI _cityNameLabel;

        [SerializeField]
        private TMPro.TextMeshProUGUI _multiplierLabel;

        [SerializeField]
        private TMPro.TextMeshPro _openingLabel;

        [Header("Settings")]
        [SerializeField]
        private EvolutionLevelVisuals[] _visuals = default;

        [SerializeField]
        private float _timeToChangeVisuals = 2;

        protected MarketSystem MarketSystem
        {
            get; private set;
        }

        private Action OnChangeVisuals;
        private Action OnFinished;

        public void StartAnimation(MarketSystem marketSystem, int evolutionLevel, Action onChangeVisuals = null, Action onFinished = null)
        {
            Debug.Log("#Evolution# Showing evolution animtion to level " + evolutionLevel);

            MarketSystem = marketSystem;
            ApplyVisuals(evolutionLevel);

            OnChangeVisuals = onChangeVisuals;
            OnFinished = onFinished;

            PlayableDirector pDirector = GetComponent<PlayableDirector>();
            pDirector.Play();
            pDirector.stopped += OnDirectorAnimationFinished;

            var sequence = DOTween.Sequence();
            sequence.SetId("UI");
            // The change-visuals callback waits a fixed interval (2 s by default) whatever the
            // timeline's length.
            sequence.AppendInterval(_timeToChangeVisuals);
            sequence.AppendCallback(() =>
            {
                onChangeVisuals?.Invoke();
            });
            sequence.Play();
        }

        private void OnDirectorAnimationFinished(PlayableDirector director)
        {
            OnFinished?.Invoke();
        }

        /// <summary>
        /// Returns the entry whose Level matches, or else the last array entry, so levels past the
        /// configured list reuse the final visuals; an empty array makes that index throw.
        /// </summary>
        private EvolutionLevelVisuals FindVisuals(int level)
        {
            foreach (var item in _visuals)
            {
                if (item.Level == level)
                    return item;
            }
            return _visuals[_visuals.Length - 1];
        }

        private void ApplyVisuals(int level)
        {
            var visuals = FindVisuals(level);

            Debug.Log("#Evolution# Applying visuals for level " + visuals.Level);

            _sky.sprite = visuals.Sky;

            foreach (var row in _cityRows)
            {
                row.mesh = visuals.Mesh;
            }

            // The labels use the requested level even when the visuals fell back, so level 9 with
            // visuals only up to 5 shows the last visuals with key TITLE_9.
            _cityNameLabel.text = Language.Get("TITLE_" + level, "EVOLUTIONS");
            _openingLabel.text = Language.Get("OPENING", "EVOLUTIONS");
            // The multiplier is prefixed with "x", so a multiplier of 2 shows as "x2".
            _multiplierLabel.text = "x" + MarketSystem.GetEvolutionMultiplier(level);
        }
    }
}
