/*
 * Forwards calls to FinishParkIn and FinishParkOut, and mouse clicks on the object's collider, to
 * optional delegates; an unset delegate is skipped instead of throwing.
 */
using UnityEngine;

namespace Zaltanix.IdleMarket.Cars
{
    public class CarAnimatorBinder : MonoBehaviour
    {
        public Animator Animator;
        public System.Action OnParkInFinished;
        public System.Action OnParkOutFinished;
        public System.Action OnClicked;

        public void FinishParkIn()
        {
            OnParkInFinished?.Invoke();
        }

        public void FinishParkOut()
        {
            OnParkOutFinished?.Invoke();
        }

        private void OnMouseDown()
        {
            OnClicked?.Invoke();
        }
    }
}
