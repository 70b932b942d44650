/*
 * Moves a world-space pointer to a point and toggles its Animator's IsVisible flag, using DOTween
 * sequences tagged with the UI id, then calls back after a fixed one-second wait.
 */
using DG.Tweening;
using UnityEngine;

namespace Zaltanix.IdleMarket.Tutorial
{
    public class TutorialWorldPointer: MonoBehaviour
    {
        [SerializeField] private Animator _animator;

        public void Show(Vector3 worldPoint, System.Action onFinished = null)
        {
            Sequence showSequence = DOTween.Sequence();
            showSequence.SetId("UI");
            showSequence.AppendCallback(() =>
                {
                    transform.position = worldPoint;
                    _animator.SetBool("IsVisible", true);
                });
            // The one-second interval is fixed rather than read from the animation, so onFinished
            // fires a second after the pointer is shown.
            showSequence.AppendInterval(1f);
            showSequence.AppendCallback(() =>
            {                
                onFinished?.Invoke();
            });
        }

        public void Hide(System.Action onFinished = null)
        {
            Sequence hideSequence = DOTween.Sequence();
            hideSequence.SetId("UI");            
            hideSequence.AppendCallback(() =>
            {
                _animator.SetBool("IsVisible", false);
            });
            hideSequence.AppendInterval(1f);
            hideSequence.AppendCallback(() =>
            {                
                onFinished?.Invoke();
            });
        }
    }
}
