/*
 * Stores models by string id and tracks which ones still fail a reference check, retrying them on
 * later passes. Register adds a model and puts it in the FailedElements queue. The resolve methods
 * take models out of that queue once the overridable ResolveReferences(T) accepts them. The base
 * check accepts every model, so subclasses supply the real test.
 */
using System;
using System.Collections.Generic;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Core.Game.Utils;
using UnityEngine;

namespace zaltanix.corebase
{
    public class DataWarehouse<T> : IWarehouse<T>
    {
        private readonly Dictionary<string, T> dictionary;
        /// <summary>
        /// Pending queue: each newly registered model waits here until a resolve pass accepts it.
        /// </summary>
        public readonly LinkedQueue<T> FailedElements;

        protected DataWarehouse()
        {
            dictionary = new Dictionary<string, T>();
            FailedElements = new LinkedQueue<T>();
        }

        /// <summary>
        /// A duplicate id is refused with a warning and the first model is kept, so the new model
        /// is neither stored nor queued.
        /// </summary>
        public virtual void Register(string id, T model)
        {
            if (dictionary.ContainsKey(id))
            {
                Debug.LogWarning("#Warehouse# Model element with id " + id + " is already in warehouse " + this);
                return;
            }

            dictionary.Add(id, model);

            FailedElements.Enqueue(model);
        }

        public void Unregister(string id)
        {
            if (!dictionary.ContainsKey(id))
            {
                Debug.LogWarning("#Warehouse# Model elemen with id " + id + " is not registered in the warehouse " + this);
                return;
            }

            T model = dictionary[id];

            dictionary.Remove(id);

            // The model also leaves the pending queue, so later passes do not retry a model that
            // is no longer stored.
            FailedElements.Remove(model);
        }

        public void RegisterAndResolve(string id, T model)
        {
            Register(id, model);
            ResolveReferences(id);
        }

        /// <summary>
        /// Returns default(T) for a null or unknown id. The null check comes first because a
        /// Dictionary lookup throws on a null key.
        /// </summary>
        public T Find(string id)
        {
            if (id == null)
            {
                return default(T);
            }
            
            T result;
            dictionary.TryGetValue(id, out result);

            return result;
        }

        /// <summary>
        /// Yields matches lazily. The dictionary must not change while the sequence is being
        /// enumerated, or enumeration throws.
        /// </summary>
        public IEnumerable<T> Find(Func<T, bool> filter)
        {
            foreach (var pair in dictionary)
            {
                var model = pair.Value;
                if (filter.Invoke(model))
                {
                    yield return model;
                }
            }
        }

        public void Clear()
        {
            dictionary.Clear();
            FailedElements.Clear();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return dictionary.Values.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return dictionary.Values.GetEnumerator();
        }

        /// <summary>
        /// Checks one model, then gives the whole pending queue a retry pass. The result is true if
        /// the model resolved, or if the retry left nothing pending.
        /// </summary>
        public bool ResolveReferences(string id)
        {
            var result = true;
            var model = Find(id);

            if (!ResolveReferences(model))
            {
                result = false;
            }
            else
            {
                FailedElements.Remove(model);
            }

            if (ResolveFailed())
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Rebuilds the pending queue by checking every stored model. Failures then get one more
        /// pass, so a model checked before something it relies on can succeed.
        /// </summary>
        public bool ResolveAllReferences()
        {
            var result = true;

            FailedElements.Clear();

            foreach (var pair in dictionary)
            {
                var model = pair.Value;

                if (!ResolveReferences(model))
                {
                    result = false;
                    FailedElements.Enqueue(model);
                }
            }

            if ((!result) && (ResolveFailed()))
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Runs at most two retry passes; the second runs only if the first left failures. Returns
        /// true when either pass resolves everything it tries.
        /// </summary>
        public bool ResolvePending()
        {
            var result = ResolveFailed();

            if (!result && ResolveFailed())
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Subclass hook: return false to keep the model pending.
        /// </summary>
        protected virtual bool ResolveReferences(T model)
        {
            return true;
        }

        public bool ResolveFailed()
        {
            var result = true;
            // The count is fixed at the start, so a re-queued failure is not retried again in the
            // same pass and the loop ends. Example: with three pending and one failing, there are
            // three dequeues and one re-enqueue, and the pass returns false.
            int count = FailedElements.Count;
            for (int i = 0; i < count; ++i)
            {
                T model = FailedElements.Dequeue();
                if (!ResolveReferences(model))
                {
                    FailedElements.Enqueue(model);
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Sends interface callers to the protected, overridable check.
        /// </summary>
        bool IWarehouse<T>.ResolveReferences(T model)
        {
            return ResolveReferences(model);
        }
    }
}
