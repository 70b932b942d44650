using System;
using DG.Tweening;
using UnityEngine;

namespace Zaltanix.IdleMarket.Utils
{
    /// <summary>
    /// The world camera's movement: the bounds the market's prefab gives it (priority bounds),
    /// moving it over a world point, and locking it (on an element) while the tutorial shows it.
    /// </summary>
    public class CameraMovementController : MonoBehaviour
    {
        public Transform priorityBound1;
        public Transform priorityBound2;

        public bool IsLocked { get; private set; }
        public GameObject LockedElement { get; private set; }

        /// <summary>Moves the camera so it looks at focusPoint (keeping its height) over duration.</summary>
        public void FocusOnWorldPointAnimated(Vector3 focusPoint, float duration, Action onFinish = null)
        {
            Vector3 start = transform.position;
            Vector3 end = new Vector3(focusPoint.x, start.y, focusPoint.z);
            DOTween.To(t => transform.position = Vector3.Lerp(start, end, t), duration)
                .OnComplete(() => onFinish?.Invoke());
        }

        public void Lock()
        {
            IsLocked = true;
        }

        public void LockOnElement(GameObject sceneObject)
        {
            LockedElement = sceneObject;
            IsLocked = true;
        }

        public void Unlock()
        {
            LockedElement = null;
            IsLocked = false;
        }
    }
}
