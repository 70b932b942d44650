/*
 * Plays a short purchase animation for a product icon. When the sequence starts, it loads the
 * product's sprite by name through the injected asset provider and places the icon at the origin,
 * scaled and turned to face the camera. It then jumps the icon to the target and shrinks it to
 * nothing.
 */
using Zaltanix.Core.Game.AssetsProviders;
using DG.Tweening;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.Utils
{
    public class ProductPurchaseFeedback : MonoBehaviour
    {
        [SerializeField]
        private SpriteRenderer _icon;

        [SerializeField]
        private float _scale = 0.25f;

        [Inject]
        protected IAssetProvider AssetProvider { get; private set; }

        public Sequence Show(string product, Vector3 origin, Vector3 target, float duration = 1f)
        {
            var tween = DOTween.Sequence();

            tween.SetId("Gameplay");

            tween.AppendCallback(() =>
            {
                Sprite sprite = AssetProvider.ProvideResourceByName<Sprite>(product);
                _icon.sprite = sprite;
                _icon.transform.position = origin;
                _icon.transform.localScale = Vector3.one * _scale;
                
                Camera _camera = Camera.main;
                var _facePoint = Vector3.Normalize(_icon.transform.position - _camera.transform.position);
                _icon.transform.rotation = Quaternion.LookRotation(_facePoint);
            });
            
            // With duration 1, the icon makes one jump of height 2 over 0.9 seconds, then scales
            // to zero over the last 0.1 seconds.
            tween.Append(_icon.transform.DOJump(target, 2f, 1, duration*0.9f));
            
            tween.Append(_icon.transform.DOScale(0, duration*0.1f));
            
            return tween;
        }
    }
}
