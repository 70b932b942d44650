/*
 * Collects AtlasData entries keyed by packing tag and saves them as JSON to a fixed path under
 * Assets/Resources. Add creates an atlas the first time a tag is used. The index-based methods
 * follow the dictionary's enumeration order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Zaltanix.Core.Game.AssetsProviders
{
    public class SpritesDB
    {
        public int AtlasCount => atlases.Count;

        /// <summary>
        /// Recomputed on every read by summing each atlas's Count.
        /// </summary>
        public int SpritesCount
        {
            get
            {
                int counter = 0;
                foreach (AtlasData atlas in atlases.Values)
                {
                    counter += atlas.Count;
                }

                return counter;
            }
        }

        public const string PATH = "Assets/Resources/Atlas.json";

        [JsonProperty]
        private Dictionary<string, AtlasData> atlases = new Dictionary<string, AtlasData>();

        internal void Add(string packingTag, string name, string guid)
        {
            if (!atlases.ContainsKey(packingTag))
            {
                AtlasData newData = new AtlasData(packingTag);
                atlases.Add(packingTag, newData);
            }

            atlases[packingTag].AddSprite(name, guid);
        }

        internal List<string> GetAllPackingTags()
        {
            return new List<string>(atlases.Keys);
        }

        public void Save()
        {
            // Newtonsoft writes the JsonProperty dictionary. By default it also writes public
            // get-only properties such as the two counts.
            string content = JsonConvert.SerializeObject(this);

            // The old file is deleted and then created afresh, so no content from an earlier save
            // remains.
            if (File.Exists(PATH))
            {
                File.Delete(PATH);
            }

            using (FileStream fStream = new FileStream(PATH, FileMode.Create))
            {
                fStream.Position = 0;
                using (StreamWriter sWriter = new StreamWriter(fStream))
                {
                    sWriter.Write(content);
                }
            }
        }

        internal Dictionary<string, AtlasData> GetAllSprites()
        {
            // Returns the live dictionary, not a copy, so a caller's edits change this database.
            return atlases;
        }

        /// <summary>
        /// An index out of range is logged and gives null, whereas DeleteAtlas throws for the same
        /// index.
        /// </summary>
        internal AtlasData GetAtlasAt(int index)
        {
            AtlasData atlas;
            try
            {
                atlas = atlases.Values.ElementAt(index);
            }
            catch (Exception e)
            {
                Debug.Log(e.ToString());
                atlas = null;
            }

            return atlas;
        }

        internal void DeleteAtlas(int index)
        {
            string tag = atlases.Keys.ElementAt(index);
            atlases.Remove(tag);
        }
    }
}
