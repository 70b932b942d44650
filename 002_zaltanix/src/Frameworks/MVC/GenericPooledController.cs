/*
 * Shows models in views taken from the ObjectPool on the same GameObject and gives those views
 * back to it, with no model or view type fixed at compile time. Initialize fetches and starts the
 * pool once. Show and FreeAll call Initialize themselves when needed, and Dispose clears the flag
 * so a later call starts the pool again. Freeing goes through FreeView(IUpdatableView), which
 * clears the view before handing its GameObject back to the pool.
 */
using System;
using Zaltanix.Core.Game.Utils.Pools;
using UnityEngine;
using Zenject;

namespace Zaltanix.Frameworks.MVC
{
    /// <summary>
    /// GenericPooledController is a variant pooled controller that doesn't keep track of the object pools instances
    /// This controller provides views from the ObjectPool attached to the same object, showing the model passed as argument to the Show() method.
    /// The ObjectPool still need to be specified in the controller object
    /// </summary>
    [RequireComponent(typeof(ObjectPool))]
    public class GenericPooledController : MonoBehaviour, IController, IInitializable, IDisposable
    {
        private bool _isInitialized;
        public ObjectPool Pool { get; private set; }

        public virtual void Initialize()
        {
            if (_isInitialized)
            {
                return;
            }

            _isInitialized = true;
            Pool = gameObject.GetComponent<ObjectPool>();
            Pool.Initialize();
        }

        public virtual void Dispose()
        {
            if (Pool != null)
            {
                Pool.Dispose();
            }
            _isInitialized = false;
        }

        /// <summary>
        /// The provided object's IUpdatableView receives the model; for a View&lt;T&gt; this also
        /// activates the object.
        /// </summary>
        public IUpdatableView Show(IModel model)
        {
            if (!_isInitialized)
            {
                Initialize();
            }

            var view = Pool.Provide().GetComponent<IUpdatableView>();
            view.UpdateView(model);
            return view;
        }

        /// <summary>
        /// Matches views by reference on BaseModel and frees only the first match; a null model
        /// counts as freed.
        /// </summary>
        public bool FreeView(IModel model)
        {
            if (model == null)
            {
                return true;
            }

            foreach (var element in Pool.pooledElements)
            {
                var view = element.SceneObject.GetComponent<IUpdatableView>();
                if (view != null && view.BaseModel == model)
                {
                    return FreeView(view);
                }
            }

            return false;
        }

        public bool FreeView(IUpdatableView view)
        {
            if (view == null)
            {
                return true;
            }
            
            // The GameObject is read before Clean runs, and the return value is whatever Pool.Free
            // reports.
            var gameObject = view.GameObject;
            view.Clean();
            return Pool.Free(gameObject);
        }

        public void FreeAll()
        {
            if (!_isInitialized)
            {
                Initialize();
            }
            
            // Used views are gathered first and freed after the loop, so Pool.Free never runs
            // while pooledElements is being enumerated.
            var views = new System.Collections.Generic.List<IUpdatableView>();
            foreach (var element in Pool.pooledElements)
            {
                if (element.IsUsed)
                {
                    var view = element.SceneObject.GetComponent<IUpdatableView>();
                    if (view != null)
                    {
                        views.Add(view);
                    }
                }
            }
            
            foreach (var view in views)
            {
                FreeView(view);
            }
        }

        /// <summary>
        /// Returns the first in-use object the predicate accepts, or null.
        /// </summary>
        public GameObject Find(Func<GameObject, bool> function)
        {
            foreach (var element in Pool.pooledElements)
            {
                if (element.IsUsed && element.SceneObject != null)
                {
                    var findObject = element.SceneObject;
                    if (function(findObject))
                    {
                        return findObject;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Passes each in-use view's typed Model to the predicate and returns the first match, or
        /// null when none matches.
        /// </summary>
        public R Find<T, R>(Func<T, bool> function) where T : class, IModel where R : View<T>
        {
            foreach (var element in Pool.pooledElements)
            {
                if (element.IsUsed && element.SceneObject != null)
                {
                    var view = element.SceneObject.GetComponent<R>();
                    if (view != null && function(view.Model))
                    {
                        return view;
                    }
                }
            }

            return default;
        }
    }
}
