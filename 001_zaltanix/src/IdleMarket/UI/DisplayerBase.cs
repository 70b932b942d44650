/*
 * Base for MonoBehaviours that display one model of type T. Show stores the model, lets the
 * subclass build its view through ShowInternal, then calls Refresh. Subclasses fill in the
 * protected hooks, and a flag tracks event subscription so that, through the public methods,
 * handlers are attached at most once at a time.
 */
using Zaltanix.Core.Game.Systems;
using Zaltanix.Core.Game.Systems.SceneObjects;
using Zaltanix.Core.Helpers;
using Zaltanix.Frameworks.Assertion.Systems;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.UI
{
    public abstract class DisplayerBase<T> : MonoBehaviour
    {
        #region Data
        
        [InjectOptional] protected IAssertionSystem Assert;
        
        #endregion

        #region Query

        public T model { get; private set; }
        public bool isSubscribedToEvents { get; private set; }

        #endregion

        #region Public
        
        public void Initialize()
        {
            // Subscribes through SubscribeToEvents so that isSubscribedToEvents is kept up to date.
            InitializeInternal();
            SubscribeToEvents();
        }

        /// <summary>
        /// Any earlier subscription is dropped first, so calling this twice does not register the
        /// handlers twice.
        /// </summary>
        public void SubscribeToEvents()
        {
            if (isSubscribedToEvents)
            {
                UnSubscribeToEvents();
            }
            
            SubscribeToEventsInternal();
            isSubscribedToEvents = true;
        }

        public void UnSubscribeToEvents()
        {
            // Does nothing when not subscribed, so it can be called during teardown without
            // checking first.
            if (isSubscribedToEvents)
            {
                UnSubscribeToEventsInternal();
                isSubscribedToEvents = false;
            }
        }
        
        public void Show(T element)
        {
            // The assertion system is optional; without it a null element is stored with no check.
            if (Assert != null)
            {
                Assert.IsNotEqual(element, null, "Trying to show a null value in displayer " + name);
            }

            // The model is stored before the hooks run, so ShowInternal and Refresh can both read
            // it.
            model = element;
            ShowInternal(element);
            Refresh();
        }
        
        protected abstract void ShowInternal(T element);

        protected virtual void InitializeInternal()
        {
            
        }
        
        public virtual void Refresh()
        {

        }
        
        protected virtual void SubscribeToEventsInternal()
        {
            
        }
        
        protected virtual void UnSubscribeToEventsInternal()
        {
            
        }
        
        #endregion
    }
}
