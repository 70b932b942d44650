/*
 * Spins the attached Rigidbody about Axis by RotationSpeed degrees per second through MoveRotation
 * in the physics step; for example, speed 90 with a 0.02 s fixed step turns 1.8 degrees per step.
 */
using UnityEngine;

namespace Zaltanix.Core.ImageEffects.Example
{
    public class Rotate : MonoBehaviour
    {
        [SerializeField] private float RotationSpeed;
        [SerializeField] private Vector3 Axis;
        private Rigidbody _body;

        private void Awake()
        {
            _body = GetComponent<Rigidbody>();
        }

        private void FixedUpdate()
        {
            var tempRot = Quaternion.Euler(Axis * RotationSpeed * Time.deltaTime);
            _body.MoveRotation(_body.rotation * tempRot);
        }
    }
}
