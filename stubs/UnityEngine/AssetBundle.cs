// Stand-in for Unity's asset bundles (AssetBundle, Caching, UnityWebRequestAssetBundle,
// DownloadHandlerAssetBundle) and sprite atlases (UnityEngine.U2D.SpriteAtlas). A bundle is a zip
// archive whose entries are its assets (Unity lists them as lower-case paths); an asset loads as
// the same placeholder Resources.Load gives for missing art, or as a TextAsset for other types.
// The bundle's crc, when not 0, is the CRC-32 of the downloaded file.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public partial class AssetBundle : Object
    {
        private readonly Dictionary<string, byte[]> _assets = new Dictionary<string, byte[]>();
        private readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();
        private bool _unloaded;

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            var bundle = new AssetBundle();
            using (var zip = new ZipArchive(new MemoryStream(binary), ZipArchiveMode.Read))
            {
                foreach (ZipArchiveEntry entry in zip.Entries)
                {
                    if (entry.FullName.EndsWith("/")) continue;
                    using (var stream = entry.Open())
                    using (var copy = new MemoryStream())
                    {
                        stream.CopyTo(copy);
                        bundle._assets[entry.FullName.ToLowerInvariant()] = copy.ToArray();
                    }
                }
            }
            return bundle;
        }

        public string[] GetAllAssetNames() { return _assets.Keys.ToArray(); }

        /// <summary>An asset is found by its path or by its file name with or without extension.</summary>
        private string Resolve(string name)
        {
            if (_unloaded || name == null) return null;
            string key = name.ToLowerInvariant();
            if (_assets.ContainsKey(key)) return key;
            return _assets.Keys.FirstOrDefault(k => Path.GetFileName(k) == key || Path.GetFileNameWithoutExtension(k) == key);
        }

        public bool Contains(string name) { return Resolve(name) != null; }

        /// <summary>
        /// Unity's LoadAsset(name) loads with type Object; this stub asks for a GameObject instead.
        /// </summary>
        public Object LoadAsset(string name) { return LoadAsset(name, typeof(GameObject)); }

        public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }

        /// <summary>
        /// In Unity, an asset loads only as the type it holds, or gives null. This stub builds a
        /// new asset of whatever type is asked for. So any name found loads under every type that
        /// has a branch below.
        /// </summary>
        public Object LoadAsset(string name, Type type)
        {
            string key = Resolve(name);
            if (key == null) return null;
            if (_loaded.TryGetValue(key + "|" + type.Name, out Object cached) && cached != null) return cached;
            Object asset;
            string assetName = Path.GetFileNameWithoutExtension(key);
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var go = new GameObject(assetName, false, null);
                go.scene = SceneManagement.SceneManager.DontDestroyScene;
                if (typeof(Component).IsAssignableFrom(type) && type != typeof(Component)) go.AddComponent(type);
                asset = go;
            }
            else if (typeof(TextAsset).IsAssignableFrom(type) || type == typeof(Object))
            {
                asset = new TextAsset(_assets[key]) { name = assetName };
            }
            else if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
            {
                asset = ScriptableObject.CreateInstance(type);
                asset.name = assetName;
            }
            else if (!type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
            {
                asset = (Object)Activator.CreateInstance(type);
                asset.name = assetName;
            }
            else return null;
            _loaded[key + "|" + type.Name] = asset;
            if (asset is GameObject prefab && typeof(Component).IsAssignableFrom(type)) return prefab.GetComponent(type);
            return asset;
        }

        public T[] LoadAllAssets<T>() where T : Object
        {
            if (_unloaded) return new T[0];
            return _assets.Keys.Select(k => LoadAsset(k, typeof(T)) as T).Where(a => a != null).ToArray();
        }

        /// <summary>With true the assets loaded from the bundle are destroyed too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            _unloaded = true;
            if (unloadAllLoadedObjects)
            {
                foreach (Object asset in _loaded.Values) Destroy(asset);
            }
            _loaded.Clear();
        }
    }

    public static partial class Caching
    {
        /// <summary>The cache needs no start-up here.</summary>
        public static bool ready => true;
    }
}

namespace UnityEngine.U2D
{
    public partial class SpriteAtlas : Object
    {
        public readonly List<Sprite> sprites = new List<Sprite>();

        public Sprite GetSprite(string name)
        {
            return sprites.FirstOrDefault(s => s != null && s.name == name);
        }
    }
}

namespace UnityEngine.Networking
{
    public partial class UnityWebRequest
    {
        /// <summary>
        /// Unity reports fractional progress between 0 and 1 while the body downloads. Here it
        /// stays 0 until the request is done, then jumps to 1.
        /// </summary>
        public float downloadProgress => isDone ? 1f : 0f;

        public ulong downloadedBytes => (ulong)(downloadHandler?.data?.Length ?? 0);
    }

    public class DownloadHandlerAssetBundle : DownloadHandler
    {
        private readonly uint _crc;
        private AssetBundle _bundle;

        public DownloadHandlerAssetBundle(uint crc) { _crc = crc; }

        /// <summary>Null when nothing was downloaded, the file is no bundle or its crc differs.</summary>
        public AssetBundle assetBundle
        {
            get
            {
                if (_bundle != null || data == null || data.Length == 0) return _bundle;
                if (_crc != 0 && Crc32(data) != _crc) return null;
                try { _bundle = AssetBundle.LoadFromMemory(data); }
                catch (InvalidDataException) { return null; }
                return _bundle;
            }
        }

        internal static uint Crc32(byte[] bytes)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in bytes)
            {
                crc ^= b;
                for (int i = 0; i < 8; i++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return ~crc;
        }
    }

    public static class UnityWebRequestAssetBundle
    {
        /// <summary>The hash names the bundle's version in Unity's cache; every request downloads here.</summary>
        public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerAssetBundle(crc) };
        }
    }
}
