/*
 * Places an animated pointer on a canvas. It converts a target to coordinates with the canvas
 * center as origin, then picks an offset and rotation by screen quadrant so the pointer sits
 * beside the target and points at it. Visibility is the Animator's "IsVisible" bool, which also
 * serves as the state check: if a pointer is already shown, ShowPointerAt hides it and tries again
 * after 0.5 s. Initialize must run before any show call, because it caches the RectTransforms and
 * scaler those calls use.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Zaltanix.IdleMarket.Tutorial
{
    public class TutorialPointer : MonoBehaviour
    {
        [SerializeField]
        private Animator _pointer;

        [SerializeField]
        private Camera _uiCamera;
        [SerializeField]
        private Canvas _canvas;
        [SerializeField]
        private Image _icon;

        /// <summary>
        /// These are null until Initialize runs.
        /// </summary>
        private RectTransform _canvasRect;
        private RectTransform _rect;
        private CanvasScaler _canvasScaler;

        public void Initialize()
        {
            _canvasRect = _canvas.GetComponent<RectTransform>();
            _canvasScaler = _canvas.GetComponent<CanvasScaler>();

            _rect = _pointer.GetComponent<RectTransform>();
        }

        public void ShowPointerAt(Vector2 position)
        {
            // Already visible: hide the pointer, wait 0.5 s, then call again with the same
            // position, which then finds the bool false and places the pointer.
            if (_pointer.GetBool("IsVisible"))
            {
                var sequence = DOTween.Sequence();
                sequence.SetId("UI");

                sequence.AppendCallback(Hide);
                sequence.AppendInterval(0.5f);
                sequence.AppendCallback(() =>
                {
                    ShowPointerAt(position);
                });

                return;
            }

            var offset = Vector2.zero;
            var rotation = 0f;

            var icon = _icon.GetComponent<RectTransform>();
            var width = icon.rect.width;
            var height = icon.rect.height;

            // Positions exactly on an axis count as bottom or left. For example, (-200, -300) is
            // bottom-left, so the pointer is offset by half the icon up and right and rotated 45
            // degrees.
            if (IsOnBottom(position))
            {
                if(IsOnLeft(position))
                {
                    offset = new Vector2(width * 0.5f, height * 0.5f);
                    rotation = 45f;
                }
                else
                {
                    offset = new Vector2(-width * 0.5f, height * 0.5f);
                    rotation = 135f;
                }
            }
            else
            {
                if (IsOnLeft(position))
                {
                    offset = new Vector2(width * 0.5f, -height * 0.5f);
                    rotation = -45f;
                }
                else
                {
                    offset = new Vector2(-width * 0.5f, -height * 0.5f);
                    rotation = -135f;
                }
            }

            // Adds the offset to the target so the icon sits diagonally toward the canvas center.
            _rect.anchoredPosition = position + offset;
            _pointer.transform.rotation = Quaternion.Euler(0, 0, rotation);

            _pointer.SetBool("IsVisible", true);
        }

        public void ShowPointerOver(GameObject element)
        {
            ShowPointerOver(element, Vector2.zero);
        }

        public void ShowPointerOver(GameObject element, Vector2 offset)
        {
            var localPositionOfElement = ConvertWorldToCanvasPoint(element.transform.position);

            var elementRect = element.GetComponent<RectTransform>();
            // Shifts from the element's pivot to its rect center. A 200 by 100 rect with pivot (0,
            // 0) gives (100, 50); a centered pivot gives zero.
            var halfOfPivot = new Vector2((elementRect.rect.size.x * 0.5f) - (elementRect.pivot.x * elementRect.rect.size.x), 
                                    (elementRect.rect.size.y * 0.5f) - (elementRect.pivot.y * elementRect.rect.size.y));
           
            ShowPointerAt(localPositionOfElement + halfOfPivot + offset);
        }

        public void Hide()
        {
            _pointer.SetBool("IsVisible", false);
        }

        private bool IsOnTop(Vector2 position)
        {
            if(position.y > 0)
            {
                return true;
            }

            return false;
        }

        private bool IsOnBottom(Vector2 position)
        {
            return !IsOnTop(position);
        }

        private bool IsOnRight(Vector2 position)
        {
            if(position.x > 0)
            {
                return true;
            }

            return false;
        }

        private bool IsOnLeft(Vector2 position)
        {
            return !IsOnRight(position);
        }

        private Vector2 ConvertWorldToCanvasPoint(Vector3 worldPoint)
        {
            // Uses the assigned UI camera, or Camera.main when none is set.
            var camera = _uiCamera != null ? _uiCamera : Camera.main;
            
            var size = new Vector2(_canvasRect.sizeDelta.x * 0.5f, _canvasRect.sizeDelta.y * 0.5f);

            var viewportPosition = camera.WorldToViewportPoint(worldPoint);
            Vector2 anchorCoordinate = viewportPosition;
            
            var x = anchorCoordinate.x * _canvasRect.sizeDelta.x;
            var y = anchorCoordinate.y * _canvasRect.sizeDelta.y;

            // Subtracting half the canvas size moves the origin to the center. A 1080 by 1920
            // canvas with viewport point (0.25, 0.75) gives (270, 1440) minus (540, 960), which is
            // (-270, 480).
            var newPosition = new Vector2(x, y)-size;

            return newPosition;
        }
    }
}
