/*
 * Routes views to one of several GenericPooledController pools, chosen by a string type key. Each
 * PoolByTypeNode pairs a key with a pool, and PooledByTypeController initializes and disposes all
 * of them together. Calls that name a type go through FindPool, which warns and yields null for an
 * unknown key. Calls without a type try the pools in array order.
 */
using System;
using UnityEngine;
using Zenject;

namespace Zaltanix.Frameworks.MVC
{
    /// <summary>
    /// Serializable so the key and the pool can be filled in from the Unity inspector.
    /// </summary>
    [Serializable]
    public class PoolByTypeNode: IDisposable
    {
        public string Type;
        public GenericPooledController Pool;

        public void Dispose()
        {
            if (Pool != null)
            {
                Pool.Dispose();
            }
        }
    }
    /// <summary>
    /// PooledByTypeController is a hybrid pooled controller that receives a parameter in the Show() method in order to find the pool necessary to provide the View.
    /// Use this controller in favor of
    /// <see cref="PooledController{T,R}"/>
    /// whenever possible
    /// This controller has access to all pools from all views in this controller.
    /// </summary>
    public class PooledByTypeController : MonoBehaviour, IInitializable, IDisposable
    {
        public PoolByTypeNode[] Pools;
        private bool _isInitialized;

        /// <summary>
        /// Runs once until Dispose is called; every node's Pool must be assigned, because it is
        /// used without a null check.
        /// </summary>
        public virtual void Initialize()
        {
            if (_isInitialized)
            {
                return;
            }

            _isInitialized = true;

            foreach (var pool in Pools)
            {
                pool.Pool.Initialize();
            }
        }

        public virtual void Dispose()
        {
            foreach (var pool in Pools)
            {
                pool.Dispose();
            }
            _isInitialized = false;
        }

        /// <summary>
        /// Linear search; with duplicate keys the first node wins.
        /// </summary>
        public GenericPooledController FindPool(string type)
        {
            foreach (var pool in Pools)
            {
                if (pool.Type == type)
                {
                    return pool.Pool;
                }
            }

            Debug.LogWarning($"Controller {name} does not support the type {type}");
            return null;
        }

        /// <summary>
        /// Starts all pools on first use; an unknown type returns null instead of a view.
        /// </summary>
        public IUpdatableView Show(string type, IModel model)
        {
            if (!_isInitialized)
            {
                Initialize();
            }

            var pool = FindPool(type);
            if (pool == null)
            {
                return null;
            }

            return pool.Show(model);
        }

        public bool FreeView(string type, IUpdatableView view)
        {
            var pool = FindPool(type);
            if (pool == null)
            {
                return false;
            }

            return pool.FreeView(view);
        }

        public bool FreeView(string type, IModel model)
        {
            var pool = FindPool(type);
            if (pool == null)
            {
                return false;
            }

            return pool.FreeView(model);
        }

        /// <summary>
        /// Stops at the first pool whose FreeView returns true; a null view makes the first pool
        /// report true.
        /// </summary>
        public bool FreeView(IUpdatableView view)
        {
            foreach (var pool in Pools)
            {
                if (pool.Pool.FreeView(view))
                {
                    return true;
                }
            }

            return false;
        }

        public bool FreeView(IModel model)
        {
            foreach (var pool in Pools)
            {
                if (pool.Pool.FreeView(model))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Frees every used view in each pool in turn.
        /// </summary>
        public void FreeAll()
        {
            foreach (var pool in Pools)
            {
                pool.Pool.FreeAll();
            }
        }
    }
}
