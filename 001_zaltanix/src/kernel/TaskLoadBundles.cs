/*
 * Downloads the game's asset bundles for one platform and records which bundle holds each asset.
 * It waits for Unity's cache, keeps the bundles whose names end with the platform suffix and sorts
 * them by priority. It then fetches each bundle whose stored hash in PlayerPrefs differs from the
 * model's hash. After a successful download it saves the hash and maps each asset's bare file name
 * to the bundle name in PlayerPrefs. The task completes once every bundle has been handled, even
 * if some failed.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using TMPro;
using Zaltanix.Messaging;
using Zenject;

namespace zaltanix.kernel
{
    using corebase;
    using zaltanix.game.ui;

    public class TaskLoadBundles : taskmanager.Task
    {
        public SplashScreen splashScreen;

        [Inject]
        private IGameStaticModel gameModel;

        [Inject]
        private IMessageBus bus;

        /// <summary>
        /// Bundle names are lowercased and checked for ending with this suffix, so "ui_android"
        /// qualifies and "ui_ios" does not.
        /// </summary>
        private string platform = "android";

        protected override void DoStart()
        {
            StartCoroutine(DownloadBundles());
        }

        IEnumerator DownloadBundles()
        {
            // Downloads cannot use Unity's cache before it is ready, so the coroutine checks again
            // each frame.
            while (!Caching.ready)
                yield return null;

            List<BundleModel> bundles = new List<BundleModel>();
            foreach (string bundleName in gameModel.Bundles)
            {
                if (bundleName.ToLower().EndsWith(platform))
                {
                    BundleModel model = gameModel.GetBundleModel(bundleName);
                    bundles.Add(model);
                }
            }
            // Ascending priority: bundles with priorities 2, 0 and 1 download in the order 0, 1,
            // 2.
            bundles.Sort((x, y) => x.priority - y.priority);

            foreach (BundleModel model in bundles)
            {
                // A bundle whose stored hash equals the model's hash is skipped; a missing entry
                // reads as empty and so is downloaded.
                if (!PlayerPrefs.GetString(model.name, "").Equals(model.hash))
                {
                    UnityWebRequest request;
                    // A URL containing "local" loads the bundle by name from the project's Android
                    // build folder instead of its URL.
                    if (model.URL.ToLower().Contains("local"))
                    {
                        string uri = "file:///" + Application.dataPath + "/Bundles/Build/Android/" + model.name;
                        request = UnityWebRequestAssetBundle.GetAssetBundle(uri, model.HASH, model.CRC);
                    }
                    else
                    {
                        request = UnityWebRequestAssetBundle.GetAssetBundle(model.URL, model.HASH, model.CRC);
                    }

                    // The coroutine resumes only when the request has finished.
                    yield return request.Send();

                    if (request.isNetworkError)
                    {
                        splashScreen.downloadingText.text = "Error " + request.error;
                        // On a network error the message is shown and the loop moves to the next
                        // bundle without saving its hash.
                        continue;
                    }

                    // The hash is stored only after the network error check, so a failed download
                    // is fetched again next time.
                    PlayerPrefs.SetString(model.name, model.hash);

                    AssetBundle bundle = (request.downloadHandler as DownloadHandlerAssetBundle).assetBundle;
                    string[] allOjectsName = bundle.GetAllAssetNames();
                    foreach (string objName in allOjectsName)
                    {
                        // For an asset "assets/ui/icon.png" the key becomes "icon" and the value
                        // the bundle's name; a file name used in two bundles keeps the bundle
                        // processed last.
                        string[] splitName = objName.Split(Convert.ToChar("/"));
                        string resultName = splitName[splitName.Length - 1];
                        resultName = resultName.Substring(0, resultName.LastIndexOf('.'));
                        PlayerPrefs.SetString(resultName, model.name);
                    }
                    // Passing false frees the bundle's data but keeps any objects already loaded
                    // from it.
                    bundle.Unload(false);
                }
            }
            Complete();
        }

        /// <summary>
        /// While the request runs, shows the bundle name and bytes downloaded so far on the splash
        /// screen each frame.
        /// </summary>
        IEnumerator UpdateProgress(string bundleName, UnityWebRequest request)
        {
            while (!request.isDone)
            {
                splashScreen.downloadingText.text = "Downloading: " + bundleName + " : " + request.downloadedBytes;
                yield return null;
            }
        }
    }
}
