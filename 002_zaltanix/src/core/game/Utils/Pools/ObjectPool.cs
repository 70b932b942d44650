/*
 * Pools instances of one prefab, parented under container, or under this object when container is
 * null. Each instance is wrapped in a PooledElement whose IsUsed flag records whether a caller
 * holds it, and the instance's active state follows that flag. Initialize prewarms initialSize
 * inactive copies once, Provide hands out the first free live one or instantiates another, Free
 * and FreeAll return instances, and Dispose destroys them all so Initialize can run again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zaltanix.Core.Game.Utils.Pools
{
    /// <summary>
    /// Keeps instances of one prefab under this object and reuses the free ones.
    /// </summary>
    public class ObjectPool : MonoBehaviour
    {
        public class PooledElement
        {
            public GameObject SceneObject;
            public bool IsUsed;
        }

        public GameObject prefab;

        public int initialSize;

        public Transform container;

        public readonly List<PooledElement> pooledElements = new List<PooledElement>();

        private bool _isInitialized;

        public void Initialize()
        {
            // Repeated calls do nothing until Dispose resets the flag.
            if (_isInitialized)
            {
                return;
            }

            _isInitialized = true;
            for (int i = 0; i < initialSize; i++)
            {
                Create(false);
            }
        }

        public GameObject Provide()
        {
            foreach (var element in pooledElements)
            {
                // Skips elements whose object was destroyed elsewhere, since Unity's null check is
                // true for those.
                if (!element.IsUsed && element.SceneObject != null)
                {
                    element.IsUsed = true;
                    element.SceneObject.SetActive(true);
                    return element.SceneObject;
                }
            }

            // With no free element the pool grows by one instance, created active and marked used;
            // with initialSize 3 and four outstanding Provide calls, the list holds 4.
            return Create(true).SceneObject;
        }

        public bool Free(GameObject sceneObject)
        {
            foreach (var element in pooledElements)
            {
                // An object the pool did not create gives false and stays active.
                if (element.SceneObject == sceneObject)
                {
                    element.IsUsed = false;
                    sceneObject.SetActive(false);
                    return true;
                }
            }

            return false;
        }

        public void FreeAll()
        {
            foreach (var element in pooledElements)
            {
                if (element.IsUsed && element.SceneObject != null)
                {
                    element.IsUsed = false;
                    element.SceneObject.SetActive(false);
                }
            }
        }

        public void Unregister(GameObject sceneObject)
        {
            // Drops the wrapper without destroying or deactivating the object, so Provide never
            // hands it out again and Dispose does not destroy it.
            pooledElements.RemoveAll(element => element.SceneObject == sceneObject);
        }

        public void Dispose()
        {
            foreach (var element in pooledElements)
            {
                if (element.SceneObject != null)
                {
                    Destroy(element.SceneObject);
                }
            }

            pooledElements.Clear();
            _isInitialized = false;
        }

        private PooledElement Create(bool used)
        {
            var sceneObject = Instantiate(prefab, container != null ? container : transform);
            sceneObject.SetActive(used);
            var element = new PooledElement { SceneObject = sceneObject, IsUsed = used };
            pooledElements.Add(element);
            return element;
        }
    }
}
