/*
 * Hands out scene instances of prefabs by name and reuses ones given back. getObject takes a
 * hidden instance from that name's stack, or else creates the named prefab through the Zenject
 * container under the pool and records its name. unloadObject hides an instance, moves it under
 * the pool and puts it on its name's stack. Only instances this pool created are taken back.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.Pool
{
    /// <summary>
    /// Gives instances of the prefabs it holds, by prefab name. An unloaded instance is hidden and
    /// kept under the pool, and the next request for that name takes it again.
    /// </summary>
    public class GameObjectPool : MonoBehaviour
    {
        [SerializeField] private GameObject[] _prefabs = new GameObject[0];

        [Inject] private DiContainer _container;

        /// <summary>
        /// Hidden instances per prefab name; the last one given back is the first handed out.
        /// </summary>
        private readonly Dictionary<string, Stack<GameObject>> _free = new Dictionary<string, Stack<GameObject>>();
        /// <summary>
        /// Name of every instance this pool created; unloadObject ignores any object not in here.
        /// </summary>
        private readonly Dictionary<GameObject, string> _keys = new Dictionary<GameObject, string>();

        public GameObject getObject(string key)
        {
            GameObject instance = null;
            // An empty stack for the name falls through to creating a new instance.
            if (_free.TryGetValue(key, out Stack<GameObject> free) && free.Count > 0)
            {
                instance = free.Pop();
            }
            else
            {
                GameObject prefab = FindPrefab(key);
                if (prefab == null)
                {
                    Debug.LogError("#Pool# No prefab named " + key);
                    return null;
                }
                // Creating the instance through the container fills its [Inject] members.
                instance = _container.InstantiatePrefab(prefab, transform);
                instance.name = key;
                _keys[instance] = key;
            }

            instance.SetActive(true);
            return instance;
        }

        public T Provide<T>(string key) where T : Component
        {
            GameObject instance = getObject(key);
            // Null when no prefab has that name or the instance has no T.
            return instance == null ? null : instance.GetComponent<T>();
        }

        public void unloadObject(GameObject instance)
        {
            if (instance == null || !_keys.TryGetValue(instance, out string key))
            {
                return;
            }

            instance.SetActive(false);
            instance.transform.SetParent(transform, false);
            if (!_free.TryGetValue(key, out Stack<GameObject> free))
            {
                _free[key] = free = new Stack<GameObject>();
            }
            free.Push(instance);
        }

        private GameObject FindPrefab(string key)
        {
            foreach (GameObject prefab in _prefabs)
            {
                // The first prefab with a matching name wins.
                if (prefab != null && prefab.name == key)
                {
                    return prefab;
                }
            }
            return null;
        }
    }
}
