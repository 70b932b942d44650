/*
 * Swaps a set of children for a static-batched copy and back. MakeStatic clones every child under
 * a "[Static Copy]" object and records each original's active flag by name. It then deactivates
 * the originals and combines the copy for static batching. MakeMovable destroys the copy and
 * restores the recorded flags.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zaltanix.IdleMarket.Utils
{
    public class MovableStatic : MonoBehaviour
    {
        private readonly Dictionary<string, bool> _cachedState = new Dictionary<string, bool>();
        private GameObject _staticCopy;

        public enum EState
        {
            Movable = 0,
            Static
        }

        public EState State { get; private set; }

        public void MakeStatic()
        {
            // An existing copy found by name is adopted as is, without cloning children or
            // recording their states.
            Transform _staticCopyTransform = transform.Find("[Static Copy]");
            if(State == EState.Static && _staticCopyTransform != null)
                return;
            
            if (_staticCopyTransform != null)
            {
                _staticCopy = _staticCopyTransform.gameObject;
                State = EState.Static;
                return;
            }

            _staticCopy = new GameObject("[Static Copy]");
            
            _cachedState.Clear();
            
            // The loop runs before the new copy is parented here, so the copy never clones itself.
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform child = transform.GetChild(i);

                
                var _static = Object.Instantiate(child, _staticCopy.transform, true);
                _static.name = child.name + "[Static]";
                
                // The cache is keyed by name, so children that share a name keep only the last
                // one's state.
                _cachedState[child.name] = child.gameObject.activeSelf;
                child.gameObject.SetActive(false);
            }
            
            _staticCopy.transform.SetParent(transform);
            
            StaticBatchingUtility.Combine(_staticCopy);
            
            State = EState.Static;
        }

        public void MakeMovable()
        {
            if(State == EState.Movable)
                return;
            
            Destroy(_staticCopy);
            _staticCopy = null;

            for (int i = 0; i < transform.childCount; i++)
            {
                Transform child = transform.GetChild(i);
                bool childState;
                // Children missing from the cache, including the copy itself, keep their current
                // active state.
                if (_cachedState.TryGetValue(child.name, out childState))
                {
                    child.gameObject.SetActive(childState);
                }
            }

            State = EState.Movable;
        }
    }
}
