/*
 * Opens on any trigger entry, drives the Animator's "IsOpen" bool, and closes itself in Update
 * once _openDuration seconds have passed since the latest Open. Each new entry restarts that
 * timer, so a door opened at 10 s with a duration of 2 closes on the first frame at or after 12 s.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace Zaltanix.IdleMarket.Parking
{
    public class AutomaticDoor : MonoBehaviour
    {
        [SerializeField] private Animator _animator;
        [SerializeField] private float _openDuration = 2;

        public bool IsOpen
        {
            get;
            private set;
        }

        private float _lastOpenTime;

        public void Open()
        {
            IsOpen = true;
            _lastOpenTime = Time.time;
            _animator.SetBool("IsOpen", true);
        }

        public void Close()
        {
            IsOpen = false;
            _animator.SetBool("IsOpen", false);
        }

        private void Update()
        {
            if (IsOpen)
            {
                if (Time.time >= _lastOpenTime + _openDuration)
                {
                    Close();
                }
            }
        }

        void OnTriggerEnter(Collider other)
        {
            Open();
        }
    }
}
