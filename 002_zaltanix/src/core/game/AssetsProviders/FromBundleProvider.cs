/*
 * Loads assets from Unity asset bundles. Each asset's bundle is found through a PlayerPrefs entry
 * keyed by the lowercase asset name. Open bundles are kept in openedBundles with a count of loads
 * per bundle; UnloadResource lowers that count and unloads the bundle when it reaches zero. Assets
 * requested with ON_EXIT_SCENE are queued, and each queued entry is released once when an
 * ExitSceneEvent arrives on the message bus. A miss on load, or an unknown name on unload, goes to
 * the next provider.
 */
using System.Collections.Generic;
using Zaltanix.Core.Game.Kernel.Event;
using Zaltanix.Messaging;
using UnityEngine;
using UnityEngine.Networking;

namespace Zaltanix.Core.Game.AssetsProviders
{
    internal class FromBundleProvider : AssetProvider
    {
        private class BundleData
        {
            public AssetBundle bundle;
            /// <summary>
            /// Loads served from this bundle that no UnloadResource call has matched yet.
            /// </summary>
            public int assetsCount;
        }

        private IMessageBus bus;
        private zaltanix.corebase.IGameStaticModel gameModel;

        private Dictionary<string, BundleData> openedBundles = new Dictionary<string, BundleData>();

        /// <summary>
        /// Holds lowercase asset keys, one entry per ON_EXIT_SCENE request, so a key loaded twice
        /// is unloaded twice.
        /// </summary>
        private List<string> toCleanOnExitSceneBundles = new List<string>();

        public FromBundleProvider
        (
            AssetProvider next,
            IMessageBus bus,
            zaltanix.corebase.IGameStaticModel gameModel
        )
            : base(next)
        {
            this.bus = bus;
            bus.Subscribe<ExitSceneEvent>(OnExitScene);

            this.gameModel = gameModel;
        }

        private void OnExitScene(IMessageBusEvent obj)
        {
            // Each entry undoes one load. For example, two ON_EXIT_SCENE loads of "hero" from
            // bundle "units" leave a count of 2 and two queued keys; the two unloads bring the
            // count to 0 and unload the bundle.
            foreach (string bundle in toCleanOnExitSceneBundles)
            {
                UnloadResource(bundle);
            }
            toCleanOnExitSceneBundles.Clear();
        }


        public override T ProvideResourceByName<T>(string resourceName, bool closeBundle, CleanType cleanType)
        {
            // Lowercasing matches the PlayerPrefs keys and the key used in UnloadResource. The
            // next provider still gets the name exactly as given.
            string key = resourceName.ToLower();

            T asset = TryResolveResource<T>(key, closeBundle);
            if (asset == null && nextProvider != null)
            {
                return nextProvider.ProvideResourceByName<T>(resourceName, closeBundle, cleanType);
            }
            else
            {
                if (cleanType == CleanType.ON_EXIT_SCENE)
                {
                    // The asset key is queued; UnloadResource finds its bundle. This line runs even
                    // when the asset is null.
                    toCleanOnExitSceneBundles.Add(key);
                }

                return asset;
            }
        }

        /// <summary>
        /// Returns null when the name has no bundle mapping or the bundle lacks the asset. A bundle
        /// opened only to find a miss is unloaded again with Unload(false).
        /// </summary>
        private T TryResolveResource<T>(string resourceName, bool closeBundle)
            where T : UnityEngine.Object
        {
            string bundleName = PlayerPrefs.GetString(resourceName, "");

            T asset = null;

            if (openedBundles.ContainsKey(bundleName)) //if asset is already loaded
            {
                BundleData data = openedBundles[bundleName];
                data.assetsCount++;
                asset = data.bundle.LoadAsset<T>(resourceName);
            }
            else
            {
                BundleData data = OpenBundle(resourceName);

                if (data == null) return null;

                asset = data.bundle.LoadAsset<T>(resourceName);

                if (asset != null)
                {
                    // closeBundle drops the bundle but keeps the loaded asset. The bundle isn't
                    // tracked, so a later UnloadResource for this name finds no entry and passes
                    // the name on.
                    if (closeBundle) data.bundle.Unload(false);
                    else
                    {
                        data.assetsCount++;
                        openedBundles.Add(bundleName, data);
                    }
                }
                else data.bundle.Unload(false);
            }

            return asset;
        }


        private BundleData OpenBundle(string resourceName)
        {
            BundleData data = null;
            AssetBundle bundle = null;

            // An unmapped name gives an empty bundle name, and for that this method returns null.
            string bundleName = PlayerPrefs.GetString(resourceName);

            if (openedBundles.ContainsKey(bundleName))
                return openedBundles[bundleName];

            if (!bundleName.Equals(""))
            {
                var bundleModel = gameModel.GetBundleModel(bundleName);
                // A "local" bundle ships with the game, where TaskLoadBundles reads it.
                string url = bundleModel.URL.ToLower().Contains("local") ? "file:///" + Application.dataPath + "/Bundles/Build/Android/" + bundleModel.name : bundleModel.URL;
                UnityWebRequest www = UnityWebRequestAssetBundle.GetAssetBundle(url, bundleModel.HASH,
                    bundleModel.CRC);

                var res = www.Send();


                // Spins until the request finishes, so the load is synchronous and blocks the
                // caller.
                while (!res.isDone) { }

                bundle = ((DownloadHandlerAssetBundle)www.downloadHandler).assetBundle;

                data = new BundleData
                {
                    bundle = bundle,
                    assetsCount = 0
                };
            }


            return data;
        }

        /// <summary>
        /// Names of instantiated objects have "(clone)" cut off. For example, "Hero(Clone)" becomes
        /// "hero". The asset's bundle is the one PlayerPrefs maps its name to.
        /// </summary>
        public override bool UnloadResource(string name)
        {
            name = name.ToLower();

            if (name.Contains("(clone)"))
            {
                name = name.Substring(0, name.IndexOf("(clone)"));
            }

            string bundleName = PlayerPrefs.GetString(name, "");

            // Names with no PlayerPrefs mapping and bundles loaded with closeBundle both land
            // here.
            if (!openedBundles.ContainsKey(bundleName))
            {
                if (nextProvider == null)
                {
                    return false;
                }
                else
                {
                    return nextProvider.UnloadResource(name);
                }
            }
            else
            {
                BundleData bd = openedBundles[bundleName];
                bd.assetsCount -= 1;
                if (bd.assetsCount <= 0)
                {
                    // Unload(true) also destroys the assets loaded from the bundle, so objects
                    // still using them lose them.
                    bd.bundle.Unload(true);
                    openedBundles.Remove(bundleName);
                }

                return true;
            }
        }

        public override void Dispose()
        {
            // Unloads every open bundle and its loaded assets whatever their count, then stops
            // listening for scene exits.
            foreach (BundleData data in openedBundles.Values)
            {
                data.bundle.Unload(true);
            }

            bus.UnSubscribe<ExitSceneEvent>(OnExitScene);

            openedBundles.Clear();
            openedBundles = null;
        }
    }
}
