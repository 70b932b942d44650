/*
 * Builds DOTween sequences that animate a single floating money label placed near a world point.
 * Show, Stay and Hide each return a separate sequence, so a caller can chain them to fade the
 * label in, hold it, then fade it out, while ShowAndHide does the whole cycle in one sequence.
 * Every sequence gets the id "Gameplay", so DOTween calls that take an id can reach all of them
 * together. Each sequence moves the same label transform and TextMeshPro component.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Zaltanix.IdleMarket.Utils
{
    public class MoneyFeedback : MonoBehaviour
    {
        [SerializeField]
        private TextMeshPro _label;
        
        [SerializeField]
        private Vector3 _offset;

        public Sequence Show(double amount, Vector3 point, float duration = 0.2f)
        {
            var tween = DOTween.Sequence();

            tween.SetId("Gameplay");

            // The text, position and facing are set inside a callback at the start of the
            // sequence, so they apply when the sequence plays rather than when Show is called.
            tween.AppendCallback(() =>
            {
                _label.text = amount.ToShortUnitWithUnits();
                _label.transform.position = point + _offset;
                Camera _camera = Camera.main;
                var _facePoint = Vector3.Normalize(_label.transform.position - _camera.transform.position);
                // LookRotation along the camera-to-label direction points the label's forward axis
                // away from the camera, so the text faces the viewer.
                _label.transform.rotation = Quaternion.LookRotation(_facePoint);
            });
            
            // DOMoveY moves to an absolute world Y of 3, not an offset, so the label ends at the
            // same height whatever point was passed.
            tween.Append(_label.transform.DOMoveY(3, duration).SetEase(Ease.OutBack));
            // Inserting at time 0 runs the fade alongside the rise instead of after it.
            tween.Insert(0, _label.DOFade(1, duration));
            
            return tween;
        }
        
        public Sequence Stay(float duration = 0.2f)
        {
            var tween = DOTween.Sequence();
            tween.SetId("Gameplay");
            
            tween.Append(_label.transform.DOMoveY(3, duration).SetEase(Ease.Linear));

            return tween;
        }

        public Sequence Hide(float duration = 0.2f)
        {
            var tween = DOTween.Sequence();
            tween.SetId("Gameplay");

            tween.Append(_label.transform.DOMoveY(3, duration));
            tween.Insert(0, _label.DOFade(0, duration));
            
            return tween;
        }
        
        public Sequence ShowAndHide(double amount, Vector3 point, float duration = 1f)
        {
            var tween = DOTween.Sequence();
            tween.SetId("Gameplay");

            tween.AppendCallback(() =>
            {
                _label.text = amount.ToShortUnitWithUnits();
                _label.transform.position = point + _offset;
                Camera _camera = Camera.main;
                // If there is no main camera, the label keeps its current rotation.
                if (_camera != null)
                {
                    var _facePoint = Vector3.Normalize(_label.transform.position - _camera.transform.position);
                    _label.transform.rotation = Quaternion.LookRotation(_facePoint);
                }
            });
            
            tween.Append(_label.transform.DOMoveY(3, duration));
            // With duration 1, the label fades in over 0 to 0.5 and fades out over 0.5 to 0.7,
            // then stays invisible while the rise continues until 1.
            tween.Insert(0, _label.DOFade(1, duration*0.5f));
            tween.Insert(duration*0.5f, _label.DOFade(0, duration*0.2f));
            
            return tween;
        }
    }
}
