using UnityEngine;

namespace Zaltanix.Core.Game.Utils
{
    public static class Tools
    {
        /// <summary>
        /// Instantiates the prefab and returns its component of type T.
        /// </summary>
        public static T Instantiate<T>(GameObject prefab) where T : Component
        {
            return Object.Instantiate(prefab).GetComponent<T>();
        }
    }
}
