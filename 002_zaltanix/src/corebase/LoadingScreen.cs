using zaltanix.ui;
using zaltanix.kernel;
using zaltanix.assetbundlecommands;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace zaltanix.corebase
{
    /// <summary> 
    /// Defines the LoadingScreen class. /// </summary>
    public class LoadingScreen : MonoBehaviour
    {
        /// <summary>
        /// Protected member. Instance of the Kernel class.
        /// </summary>
        [Inject]
        protected Kernel _kernel;

        /// <summary> 
        /// Property. Gets or sets the progress. /// </summary>
        public float progress { get; protected set; }

        /// <summary> 
        /// Property. Gets or sets the loading menu. /// </summary>
        public BasicMenu loadingMenu { get; protected set; }

        /// <summary>
        /// This function is called on the event OnInAnimationStart. Cleans the progress and refresh the UI. 
        /// </summary>
        public virtual void OnInAnimationStart()
        {
            // Progress starts again at 0 every time the screen animates in.
            progress = 0;
            RefreshProgressUI();
        }

        /// <summary>
        /// This function is called on the event OnInAnimationFinish. Send a message to the _kernel, mark the Loading Screen as shown.
        /// </summary>
        public virtual void OnInAnimationFinish()
        {
            // Tells the kernel the screen covers the view, so loading work that waits for it can
            // start.
            _kernel.MarksLoadingScreenAsShown();
        }

        /// <summary>
        /// This function is called on the event OnOutAnimationStart. Clean the loadingMenu. 
        /// </summary>
        public virtual void OnOutAnimationStart()
        {
            loadingMenu = null;
        }

        /// <summary>
        /// Adds the progress and refresh the UI. 
        /// </summary>
        /// <param name="newProgress"> Progress. </param>
        public void AddProgress(float newProgress)
        {
            // Adds with no upper limit, so the total can go past any assumed maximum.
            progress += newProgress;
            RefreshProgressUI();
        }

        /// <summary>
        /// Sets the progress and refresh the UI. 
        /// </summary>
        /// <param name="newProgress"> Progress. </param>
        public void SetProgress(float newProgress)
        {
            // Progress never goes down here: asking for 0.3 after 0.5 keeps 0.5, though the UI
            // still refreshes.
            if(progress < newProgress)
            {
                progress = newProgress;
            }
            
            RefreshProgressUI();
        }

        /// <summary>
        /// Refresh the UI. 
        /// </summary>
        protected virtual void RefreshProgressUI()
        {
        }
    }
}
