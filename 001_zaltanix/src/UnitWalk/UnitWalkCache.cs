/*
 * Remembers a copy of the walk segments a controller resolved for each pair of route names, so a
 * repeated route can skip pathfinding. The system passes its lookups and additions here. Save and
 * Load write and read the whole dictionary as JSON under one PlayerPrefs key.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Zaltanix.UnitWalk
{
    public class UnitWalkCache
    {
        private Dictionary<string, UnitWalkModel> _cache = new Dictionary<string, UnitWalkModel>();
        public void Initialize()
        {
        }
        public UnitWalkModel GetFromCache(string from, string to)
        {
            // Routes are keyed as from-to, so from Gate and to Dock give the key Gate-Dock.
            string path = BuildName(@from, to);
            if (_cache.ContainsKey(path))
            { //try get from cache first
                return _cache[path];
            }
            return null;
        }

        public void Save()
        {
            var json = JsonConvert.SerializeObject(_cache);
            PlayerPrefs.SetString("cache", json);
        }

        public void Load()
        {
            var json = PlayerPrefs.GetString("cache", "");
            // A null deserialization result falls back to an empty dictionary.
            _cache = JsonConvert.DeserializeObject<Dictionary<string, UnitWalkModel>>(json) ?? new Dictionary<string, UnitWalkModel>();
        }

        public void AddToCache(string from, string to, UnitWalkModel resultModel)
        { //add the segments to cache
            string path = BuildName(@from, to);
            // The first model stored for a key wins, and later results for that key are dropped.
            if (!_cache.ContainsKey(path))
            { 
                UnitWalkModel model = new UnitWalkModel();
                // Segments are structs, so CopyTo copies their values, and later writes to the
                // controller's ring leave the cached copy unchanged.
                resultModel.Segments.CopyTo(model.Segments, 0);
                _cache.Add(path, model);
            }
        }

        private string BuildName(string from, string to)
        {
            return $"{from}-{to}";
        }
    }
}
