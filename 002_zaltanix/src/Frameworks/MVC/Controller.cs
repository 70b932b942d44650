using System;
using UnityEngine;
using Zenject;

namespace Zaltanix.Frameworks.MVC
{
    /// <summary>
    /// Generic class that implements boilerplate controller methods.
    /// Generics R and T help implement the interfaces without type casts .
    /// <typeparam name="T">The model type that this controller manages.</typeparam>
    /// <typeparam name="R">The component type that this view has to be or have in order to managed</typeparam>
    /// </summary>
    public abstract class Controller<T, R> : MonoBehaviour, IInitializable, IDisposable, IController
        where T : class, IModel
        where R : View<T>
    {
        public abstract void Initialize();

        public abstract void Dispose();

        /// <summary>
        /// This method is what each controller must implement to determine where does the Show() method the desired view from.
        /// </summary>
        /// <returns>The specific view expected</returns>
        protected abstract R ProvideView();

        /// <summary>
        /// Show the model passed, creating or retreiving a view and setting
        /// the model in them to make them show and evolve accordingly.
        /// </summary>
        /// <param name="model">The model to show</param>
        /// <returns>The view instance where the model is presented</returns>
        public virtual R Show(T model)
        {
            var view = ProvideView();
            view.UpdateView(model);
            return view;
        }

        /// <summary>
        /// Non-generic entry point. A model that is not a T becomes null through the as-cast and is
        /// passed on as null.
        /// </summary>
        public IUpdatableView Show(IModel model)
        {
            return Show(model as T);
        }

        /// <summary>
        /// Reparents the view and resets its local position, world rotation and local scale, so it
        /// sits at the parent's origin whatever its prefab transform was.
        /// </summary>
        public R Show(T model, Transform parent)
        {
            var view = Show(model);
            view.transform.SetParent(parent);
            view.transform.localPosition = Vector3.zero;
            view.transform.rotation = Quaternion.identity;
            view.transform.localScale = Vector3.one;
            return view;
        }

        /// <summary>
        /// Implement this method for the actions that this controller should take when a view is destroyed.
        /// For more visualization on how to implement this, check
        /// <see cref="PooledController{T,R}.OnViewDestroyed"/>
        /// </summary>
        /// <param name="view">The view that is about to be destroyed</param>
        protected virtual void OnViewDestroyed(View<T> view)
        {
            // Unhooks the controller from the destroyed view so the view's delegate no longer
            // references it.
            var converted = view as R;
            UnregisterView(converted);
        }

        /// <summary>
        /// Implement this to listen to the OnDestroy event of a view
        /// </summary>
        /// <param name="view">The view that is about to be destroyed</param>
        protected virtual void RegisterView(R view)
        {
            // The handler is added with +=, so registering the same view twice makes
            // OnViewDestroyed run twice.
            view.OnDestroy += OnViewDestroyed;
        }

        /// <summary>
        /// Implement this to stop listening to the OnDestroy event of a view
        /// </summary>
        /// <param name="view">The view that is about to be destroyed</param>
        protected virtual void UnregisterView(R view)
        {
            view.OnDestroy -= OnViewDestroyed;
        }

        /// <summary>
        /// Find the first instance of view fulfilling the predicate
        /// </summary>
        /// <param name="criteria">the condition to be applied to each possible view</param>
        /// <returns>the first instance of view fulfilling the predicate</returns>
        public abstract R Find(Func<T, bool> criteria);
        
        /// <summary>
        /// Free the corresponding view from it's model
        /// </summary>
        /// <param name="view">the controller has all views instance, this is the view to free</param>
        /// <returns></returns>
        public abstract bool FreeView(IUpdatableView view);

        /// <summary>
        /// Free the corresponding view from it's model
        /// </summary>
        /// <param name="model">the controller should keep all model -> view mappings - locate this mapping and unbind the view from the pair model</param>
        /// <returns>true if model was found and freed</returns>
        public abstract bool FreeView(IModel model);
        
    }
}
