/*
 * Shows a short toast with a text and an icon. The toast slides into place, stays for two seconds,
 * slides away and then deactivates itself. A new message cancels any pending hide, so the
 * two-second timer restarts from the latest call.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Zaltanix.IdleMarket.UI.Widgets
{
    public class QuestInfoWidget : MonoBehaviour
    {
        public CanvasGroup canvasGroup;
        public TextMeshProUGUI label;
        public Image icon;

        public RectTransform rectTransform;

        private Coroutine _waitAndHideCoroutine = null;

        private const float DURATION = 0.2f;
        private const float POSITION_Y = -220f;
        private const float OFFSET_Y = 108;

        public void ShowInfo(string text, Sprite sprite)
        {
            label.text = text;
            icon.sprite = sprite;

            if (_waitAndHideCoroutine != null)
            {
                StopCoroutine(_waitAndHideCoroutine);
                _waitAndHideCoroutine = null;
            }

            Show();

            // A coroutine cannot start on an object that is inactive in the hierarchy, so in that
            // case the toast is hidden at once instead of waiting.
            if (gameObject.activeInHierarchy)
                _waitAndHideCoroutine = StartCoroutine(WaitAndHide());
            else
                Hide();
        }

        private IEnumerator WaitAndHide()
        {
            yield return new WaitForSeconds(2);
            Hide();
        }

        private void Show()
        {
            gameObject.SetActive(true);

            Sequence seq = DOTween.Sequence();
            seq.SetId("UI");
            // Snaps to 108 below the resting y of -220, which is -328, and to transparent. After
            // 0.05 s it slides up and then fades in; appended tweens run one after another, each
            // taking 0.2 s.
            seq.Append(rectTransform.DOAnchorPosY(POSITION_Y - OFFSET_Y, 0));
            seq.Append(canvasGroup.DOFade(0, 0));
            seq.AppendInterval(0.05f);
            seq.Append(rectTransform.DOAnchorPosY(POSITION_Y, DURATION));
            seq.Append(canvasGroup.DOFade(1, DURATION));
            seq.SetEase(Ease.OutBack);
        }

        public void Hide()
        {
            Sequence seq = DOTween.Sequence();
            seq.SetId("UI");
            seq.Append(rectTransform.DOAnchorPosY(POSITION_Y, 0));
            seq.Append(canvasGroup.DOFade(1, 0));
            seq.AppendInterval(0.05f);
            seq.Append(rectTransform.DOAnchorPosY(-112f, DURATION));
            seq.Append(canvasGroup.DOFade(0, DURATION));
            // Deactivation waits for the fade to finish, so the slide-out stays visible.
            seq.SetEase(Ease.OutBack).OnComplete(HideInmediatly);
        }

        public void HideInmediatly()
        {
            gameObject.SetActive(false);
        }
    }
}
