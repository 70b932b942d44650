/*
 * Sets whether a CanvasScaler matches width or height, once the main camera exists. A coroutine
 * waits for Camera.main, checks a few exact screen resolutions first and then falls back to the
 * camera's aspect ratio. It sets matchWidthOrHeight to 0 (match width) for mobile and 1 (match
 * height) for tablet.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zaltanix.IdleMarket.Utils
{
    public class iPadCanvasScaler : MonoBehaviour
    {
        #region Query

        /// <summary>
        /// Aspect is width over height, so a tall portrait screen of 1125x2436 gives about 0.46 and
        /// counts as mobile; the two aspect tests are complementary.
        /// </summary>
        private bool IsMobileAspectRatio => Camera.main.aspect < 0.74f;
        private bool IsiPhoneX => Screen.width == 1125 && Screen.height == 2436;
        private bool IsGalaxy9 => Screen.width == 1440 && Screen.height == 2960;
        private bool IsTabletAspectRatio => Camera.main.aspect >= 0.74f;
        private bool IsiPadPro12 => Screen.width == 2048 && Screen.height == 2732;
        private bool IsiPadPro11 => Screen.width == 1668 && Screen.height == 2388;
        private bool IsiPadAir2 => Screen.width == 1536 && Screen.height == 2048;
    
        #endregion

        #region Inspector

        public CanvasScaler canvasScaler;
        
        #endregion
    
        #region Data

        public static float matchWidthOrHeight = 0;
        private bool _isSetup = false;
    
        #endregion

        #region MonoBehaviour

        private void OnEnable()
        {
            if (!_isSetup)
            {
                StartCoroutine(WaitAndSetup());
            }
        }

        #endregion
    
        #region Coroutine
    
        private System.Collections.IEnumerator WaitAndSetup()
        {
            while (Camera.main == null)
            {
                yield return null;
            }
            
            // Exact resolutions are checked before the aspect test: 1668x2388 has an aspect of
            // about 0.70, below 0.74, and with a full-screen camera it would be treated as mobile
            // without its explicit check.
            if (IsiPhoneX || IsGalaxy9)
            {
                AdjustForMobile();
            }
            else if (IsiPadPro12 || IsiPadPro11 || IsiPadAir2)
            {
                AdjustForTablet();
            }
            else if (IsMobileAspectRatio)
            {
                AdjustForMobile();
            }
            else if (IsTabletAspectRatio)
            {
                AdjustForTablet();
            }

            // Once this is set, later OnEnable calls start no new setup.
            _isSetup = true;
        }
        
        #endregion

        #region Private
    
        private void AdjustForMobile()
        {
            canvasScaler.matchWidthOrHeight = 0;
        }
    
        private void AdjustForTablet()
        {
            canvasScaler.matchWidthOrHeight = 1;
        }
        
        #endregion
    }
}
