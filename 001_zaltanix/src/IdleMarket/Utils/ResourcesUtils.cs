/*
 * Builds Resources paths for market and parking prefabs from an optional evolution prefix and a
 * level. It then finds or loads the highest level, at or below the requested one, that actually
 * exists. Find methods return the path and Load methods return the GameObject. Each steps down one
 * level per miss and logs a warning, until a negative level ends the search with an empty string
 * or null.
 */
using System;
using System.Text;
using UnityEngine;

namespace Zaltanix.IdleMarket.Utils
{
    public static class ResourcesUtils
    {
        #region Query

        /// <summary>
        /// Any asset type at the path counts here, while LoadPrefab asks for a GameObject, so a
        /// path can exist here yet load as null there.
        /// </summary>
        public static bool Exist(string prefabPath)
        {
            return Resources.Load(prefabPath) != null;
        }

        /// <summary>
        /// For prefix "A" and 3 shops this gives "SuperMarket/market/market_A_lvl_3"; a null or
        /// empty prefix drops both the prefix and its underscore, giving
        /// "SuperMarket/market/market_lvl_3".
        /// </summary>
        public static string GenerateMarketPrefabPath(string evolutionPrefix, int shopsBuilt)
        {
            StringBuilder pathBuilder = new StringBuilder();
            pathBuilder.Append("SuperMarket/market/market_");
            if (!string.IsNullOrEmpty(evolutionPrefix))
            {
                pathBuilder.Append(evolutionPrefix);
                pathBuilder.Append("_");
            }
            pathBuilder.Append("lvl_");
            pathBuilder.Append(shopsBuilt);
            return pathBuilder.ToString();
        }

        public static string GenerateParkingPrefabPath(string evolutionPrefix, int level)
        {
            StringBuilder pathBuilder = new StringBuilder();
            pathBuilder.Append("SuperMarket/parking/parking_");
            if (!string.IsNullOrEmpty(evolutionPrefix))
            {
                pathBuilder.Append(evolutionPrefix);
                pathBuilder.Append("_");
            }
            pathBuilder.Append("lvl_");
            pathBuilder.Append(level);
            return pathBuilder.ToString();
        }

        /// <summary>
        /// Recursion depth follows shopsBuilt: with 3 shops and only level 1 present, levels 3 and
        /// 2 are tried and warned about before level 1's path is returned.
        /// </summary>
        public static string FindMarketPrefabPath(string evolutionPrefix, int shopsBuilt)
        {
            if (shopsBuilt < 0)
            {
                return string.Empty;
            }

            var prefabPath = GenerateMarketPrefabPath(evolutionPrefix, shopsBuilt);
            if (!Exist(prefabPath))
            {
                Debug.LogWarning("#Resources# No market prefab exists at path " + prefabPath + ". Trying with the previous one.");
                return FindMarketPrefabPath(evolutionPrefix, shopsBuilt - 1);
            }

            return prefabPath;
        }

        /// <summary>
        /// Same downward search as the market version, over parking paths.
        /// </summary>
        public static string FindParkingPrefabPath(string evolutionPrefix, int level)
        {
            if (level < 0)
            {
                return string.Empty;
            }

            var prefabPath = GenerateParkingPrefabPath(evolutionPrefix, level);
            if (!Exist(prefabPath))
            {
                Debug.LogWarning("#Resources# No parking prefab exists at path " + prefabPath + ". Trying with the previous one.");
                return FindParkingPrefabPath(evolutionPrefix, level - 1);
            }

            return prefabPath;
        }

        #endregion

        #region Query

        /// <summary>
        /// Each missing level logs two warnings, one from LoadPrefab and one here, before the level
        /// below is tried.
        /// </summary>
        public static GameObject LoadMarketPrefab(string evolutionPrefix, int shopsBuilt)
        {
            if (shopsBuilt < 0)
            {
                return null;
            }

            var prefabPath = GenerateMarketPrefabPath(evolutionPrefix, shopsBuilt);
            var prefab = LoadPrefab(prefabPath);
            if (prefab == null)
            {
                Debug.LogWarning("#Resources# Missing market prefab for " + shopsBuilt + " shops with prefix " + evolutionPrefix + ". Trying to load previous prefab.");
                return LoadMarketPrefab(evolutionPrefix, shopsBuilt - 1);
            }

            return prefab;
        }

        public static GameObject LoadParkingPrefab(string evolutionPrefix, int level)
        {
            if (level < 0)
            {
                return null;
            }

            var prefabPath = GenerateParkingPrefabPath(evolutionPrefix, level);
            var prefab = LoadPrefab(prefabPath);
            if (prefab == null)
            {
                Debug.LogWarning("#Resources# Missing parking prefab for level " + level + " with prefix " + evolutionPrefix + ". Trying to load previous prefab.");
                return LoadParkingPrefab(evolutionPrefix, level - 1);
            }

            return prefab;
        }

        public static GameObject LoadPrefab(string prefabPath)
        {
            return LoadPrefab<GameObject>(prefabPath);
        }

        /// <summary>
        /// Returns null after logging a warning when nothing of type T is at the path; the
        /// level-stepping loaders rely on that null to move down.
        /// </summary>
        public static T LoadPrefab<T>(string prefabPath) where T : UnityEngine.Object
        {
            var prefab = Resources.Load<T>(prefabPath);
            if (prefab == null)
            {
                Debug.LogWarning("#Resources# No prefab found in resources at path " + prefabPath);
            }

            return prefab;
        }

        #endregion
    }
}
