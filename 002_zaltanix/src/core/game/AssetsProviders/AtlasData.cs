/*
 * Holds one atlas's sprites as a map from sprite name to GUID. Newtonsoft.Json writes the map
 * through its JsonProperty field, and SpritesDB keys these objects by packing tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Zaltanix.Core.Game.AssetsProviders
{


    [Serializable]
    public class AtlasData
    {
        public int Count => spriteAtlas.Count;
        public string Name { get; private set; }

        [JsonProperty]
        public Dictionary<string, string> spriteAtlas = new Dictionary<string, string>();

        public AtlasData(string name)
        {
            Name = name;
        }

        public void AddSprite(string name, string guid)
        {
            // A name that is already present keeps its first GUID, so the ContainsKey check stops
            // Add from throwing on duplicates.
            if (!spriteAtlas.ContainsKey(name))
            {
                try
                {
                    spriteAtlas.Add(name, guid);
                }
                catch (Exception e)
                {
                    Debug.Log(e.Message);
                }
            }
        }

        public List<string> GetAllGUID()
        {
            return new List<string>(spriteAtlas.Values);
        }

        /// <summary>
        /// The index follows the dictionary's enumeration order. An index outside 0..Count-1 makes
        /// ElementAt throw.
        /// </summary>
        internal string GetGUIDAt(int index)
        {
            return spriteAtlas.Values.ElementAt(index);
        }

        internal void DeleteGUID(string GUID)
        {

        }

        internal void Delete(string itemToDelete)
        {
            // Names that are not present are ignored, so deleting the same list twice does nothing
            // the second time.
            if (spriteAtlas.ContainsKey(itemToDelete))
            {
                spriteAtlas.Remove(itemToDelete);
            }
        }

        internal void Delete(List<string> itemsToDelete)
        {
            foreach (string item in itemsToDelete)
            {
                Delete(item);
            }
        }
    }
}
