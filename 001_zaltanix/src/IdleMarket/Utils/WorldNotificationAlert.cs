/*
 * Drives an in-world alert through the Animator bool IsVisible, which Show and Hide set.
 */
using Zaltanix.Core.Game.Systems.SceneObjects;
using UnityEngine;

namespace Zaltanix.IdleMarket.Utils
{
    public class WorldNotificationAlert : MonoBehaviour
    {
        #region Inspector

        [SerializeField] private Animator _animator;
        
        #endregion

        #region Public

        public void Initialize()
        {
            // Jumping to the end of the Hide state on layer 0 makes the alert start hidden without
            // playing the animation; the bool is then cleared to match.
            _animator.Play("Hide", 0, 1.0f);
            Hide();
        }
        
        public void Show()
        {
            _animator.SetBool("IsVisible", true);
        }
        
        public void Hide()
        {
            _animator.SetBool("IsVisible", false);
        }

        #endregion
    }
}
