/*
 * Moves the transform along a list of points at _speed units per second, turning to face the point
 * it heads for. Move starts a path and Update eats into it each frame. Finish clears the path
 * before it calls the stored callback, so that callback can start a new Move at once.
 */
using System;
using UnityEngine;

namespace Zaltanix.IdleMarket.Behaviours
{
    /// <summary>
    /// Moves its transform through the points of a path at a constant speed, facing the way it
    /// goes, and calls back when it reaches the last point.
    /// </summary>
    public class SplineMovable : MonoBehaviour
    {
        [SerializeField] private float _speed = 10f;

        private Vector3[] _path;
        private int _nextIndex;
        private Action _onFinished;

        public void Move(Vector3[] path, Action onFinished)
        {
            _path = path;
            _nextIndex = 0;
            _onFinished = onFinished;
            // A null or empty path ends at once, so the callback still runs.
            if (_path == null || _path.Length == 0)
            {
                Finish();
            }
        }

        public void TeleportToLastPathNode()
        {
            if (_path != null && _path.Length > 0)
            {
                transform.position = _path[_path.Length - 1];
            }
            Finish();
        }

        private void Update()
        {
            if (_path == null)
            {
                return;
            }

            // One frame's distance can pass several points: with speed 10 and deltaTime 0.1 the
            // step is 1, so a point 0.4 away is reached and the other 0.6 carries on towards the
            // next point.
            float step = _speed * Time.deltaTime;
            // Finish sets _path to null, which ends this loop after the last point.
            while (_path != null && step > 0f)
            {
                Vector3 target = _path[_nextIndex];
                Vector3 toTarget = target - transform.position;
                float distance = toTarget.magnitude;
                if (distance > step)
                {
                    transform.position += toTarget / distance * step;
                    transform.LookAt(target);
                    return;
                }

                transform.position = target;
                step -= distance;
                _nextIndex++;
                if (_nextIndex >= _path.Length)
                {
                    Finish();
                }
            }
        }

        private void Finish()
        {
            Action onFinished = _onFinished;
            _path = null;
            _onFinished = null;
            onFinished?.Invoke();
        }
    }
}
