/*
 * On Awake, sets the application's target frame rate to the serialized value, which is 60 by
 * default.
 */
using UnityEngine;

namespace Zaltanix.Game.Scripts.Utils
{
    public class SetupTargetFrameRate : MonoBehaviour
    {
        [SerializeField] private int _frameRate = 60;

        protected void Awake()
        {
            Application.targetFrameRate = _frameRate;
        }
    }
}
