/*
 * Describes one asset bundle read from JSON. The download URL, the Unity Hash128 and the CRC are
 * rebuilt from stored strings on every property access. JsonProperty also marks the private fields
 * for Json.NET.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace zaltanix.corebase
{
    public class BundleModel
    {
        [JsonProperty]
        public readonly string name;
        [JsonProperty]
        private string url;
        [JsonProperty]
        public readonly string hash;
        [JsonProperty]
        private string crc;
        [JsonProperty]
        public readonly string gameVersion;
        [JsonProperty]
        public readonly int size;
        [JsonProperty]
        public readonly int priority;

        /// <summary>
        /// Joins the base url and the bundle name with a slash, so base "assets" and name "ui" give
        /// "assets/ui".
        /// </summary>
        [JsonIgnore]
        public string URL { get => url + "/" + name; }
        public Hash128 HASH { get => Hash128.Parse(hash); }
        /// <summary>
        /// The CRC is stored as a decimal string and parsed on each read; uint.Parse throws if the
        /// text is not a valid number.
        /// </summary>
        [JsonIgnore]
        public uint CRC { get => uint.Parse(crc); }

        public BundleModel() { }

        protected BundleModel(string name, string url, string hash, string crc)
        {
            this.name = name;
            this.url = url;
            this.hash = hash;
            this.crc = crc;
        }
    }
}
