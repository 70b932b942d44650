using System;
using Zaltanix.Core.Game.Utils.Pools;
using UnityEngine;
using Zenject;

namespace Zaltanix.Frameworks.MVC
{
    /// <summary>
    /// This controller is a variant of the
    /// <see cref="MonoController{T,R}"/>
    /// the views are pooled using ObjectPool, so views are stored in memory and reused when they are not active
    /// Use this controller when it's necessary for a model -> view to happen and then get back to not in use
    /// An example is the cutscene data model, that only displays for a while and is closed upon user interaction.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="R"></typeparam>
    [RequireComponent(typeof(ObjectPool))]
    public class PooledController<T, R> : Controller<T, R>
        where T : class, IModel
        where R : View<T>
    {
        private bool _isInitialized;

        public ObjectPool Pool { get; private set; }

        public override void Initialize()
        {
            if (_isInitialized)
            {
                return;
            }

            _isInitialized = true;
            if (Pool == null)
            {
                Pool = gameObject.GetComponent<ObjectPool>();
            }

            Pool.Initialize();
        }

        public override void Dispose()
        {
            _isInitialized = false;
        }

        /// <summary>
        /// Removes the destroyed view's object from the pool so the pool never hands out an object
        /// that has been destroyed.
        /// </summary>
        protected override void OnViewDestroyed(View<T> view)
        {
            base.OnViewDestroyed(view);
            Pool.Unregister(view.gameObject);
        }

        protected override R ProvideView()
        {
            if (!_isInitialized)
            {
                Initialize();
            }

            return Pool.Provide().GetComponent<R>();
        }

        /// <summary>
        /// A null model counts as already freed. Only the first view whose Model is this reference
        /// is released.
        /// </summary>
        public bool FreeView(T model)
        {
            if (model == null)
            {
                return true;
            }

            foreach (var element in Pool.pooledElements)
            {
                var view = element.SceneObject.GetComponent<R>();
                if (view != null && view.Model == model)
                {
                    return FreeView(view);
                }
            }

            return false;
        }

        public override bool FreeView(IModel model)
        {
            return FreeView(model as T);
        }

        public bool FreeView(R view)
        {
            if (view == null)
            {
                return true;
            }
            
            view.Clean();

            return Pool.Free(view.gameObject);
        }

        public override bool FreeView(IUpdatableView view)
        {
            return FreeView(view as R);
        }

        public void FreeAll()
        {
            Pool.FreeAll();
        }

        public override R Find(Func<T, bool> function)
        {
            if (!_isInitialized)
            {
                Initialize();
            }

            foreach (var element in Pool.pooledElements)
            {
                if (element.IsUsed)
                {
                    var view = element.SceneObject.GetComponent<R>();
                    // Every view in use must carry an R component, since the result is not checked
                    // for null before reading Model.
                    if (function(view.Model))
                    {
                        return view;
                    }
                }
            }

            return default;
        }
    }
}
