/*
 * Keeps named asset-bundle repositories and serves assets from them. BundleRepositories maps each
 * bundle name to one BundleRepository built from a RepositoryConfig. Each repository downloads its
 * bundle through UnityWebRequest inside a coroutine task. Its Initialized state turns true only
 * after a download succeeds, and turns false again when its resources are freed. The lookup
 * methods hand requests to the repository and return null, or an empty list, for unknown names.
 */
using Zaltanix.Kernel.Tasking;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Zaltanix.Core.Game.Bundles
{
	public class BundleRepositories
	{
		private Dictionary<string, BundleRepository> bundles = new Dictionary<string, BundleRepository>();

		/// <summary>
		/// A duplicate name returns null and keeps the existing repository. The new repository is
		/// not downloaded until the caller runs its InitializeRepositoryTask.
		/// </summary>
		public BundleRepository CreateNewBundleRepositoryWithConfig(RepositoryConfig config)
		{
			if (!bundles.ContainsKey(config.bundleName))
			{
				BundleRepository br = new BundleRepository(config);
				bundles.Add(config.bundleName, br);
				return br;
			}
			return null;
		}

		public bool IsRepositoryInitializated(string name)
		{
			if (!string.IsNullOrEmpty(name) && bundles.ContainsKey(name))
			{
				return bundles[name].Initialized;
			}
			return false;
		}

		/// <summary>
		/// Only drops the map entry and reports whether it existed. FreeResources is not called
		/// here.
		/// </summary>
		public bool UnloadRepository(string name)
		{
			return bundles.Remove(name);
		}

		/// <summary>
		/// Only checks that the name is known. The repository must already have a downloaded
		/// bundle, because GetResourceByName reads assetBundle directly.
		/// </summary>
		public GameObject GetResourceFromBundle(string bundleName, string resourceName)
		{
			if (bundles.ContainsKey(bundleName) && bundles[bundleName] != null)
			{
				return bundles[bundleName].GetResourceByName(resourceName);
			}
			return null;
		}

		public T GetResourceFromBundle<T>(string bundleName, string resourceName) where T : UnityEngine.Object
		{
			if (bundles.ContainsKey(bundleName) && bundles[bundleName] != null)
			{
				return bundles[bundleName].GetResourceByType<T>(resourceName);
			}
			return default(T);
		}

		public T[] GetResourcesFromBundle<T>(string bundleName) where T : UnityEngine.Object
		{
			if (bundles.ContainsKey(bundleName) && bundles[bundleName] != null)
			{
				return bundles[bundleName].GetResourcesByType<T>();
			}
			return null;
		}

		/// <summary>
		/// The only lookup that checks Initialized. Example: with three prefabs loaded and one
		/// carrying a T component, the list holds that one prefab.
		/// </summary>
		public List<GameObject> GetResourcesFromBundleWithComponent<T>(string bundleName) where T : UnityEngine.Object
		{
			if (bundles.ContainsKey(bundleName) && bundles[bundleName] != null && bundles[bundleName].Initialized)
			{
				GameObject[] allLoadedPrefabs = bundles[bundleName].GetResourcesByType<GameObject>();
				List<GameObject> resources = new List<GameObject>();
				for (int i = 0; allLoadedPrefabs != null && i < allLoadedPrefabs.Length; i++)
				{
					if (allLoadedPrefabs[i].GetComponent<T>() != null)
					{
						resources.Add(allLoadedPrefabs[i]);
					}
				}
				return resources;
			}
			else
			{
				return new List<GameObject>();
			}
		}

		public void FreeBundleResourcesByName(string bundleName)
		{
			if (bundles.ContainsKey(bundleName) && bundles[bundleName] != null)
			{
				bundles[bundleName].FreeResources();
			}
		}

		public void FreeBundlesResources()
		{
			foreach (BundleRepository br in bundles.Values)
			{
				br.FreeResources();
			}
		}

		/// <summary>
		/// Reads 0 both for an unknown name and after a download ends, because DownloadBundle sets
		/// www back to null.
		/// </summary>
		public float GetBundleProgress(string bundleName)
		{
			if (bundles.ContainsKey(bundleName) && bundles[bundleName] != null)
			{
				return bundles[bundleName].Progress;
			}
			return 0.0f;
		}
	}

	/// <summary>
	/// Zaltanix asset repository.
	///
	/// This class load and unload bundles from URL and allow find resources in it.
	/// </summary>
	public class BundleRepository
	{
		/// <summary>
		/// Starts true, so Initialized stays false until a download succeeds.
		/// </summary>
		private bool error = true;
		private RepositoryConfig config;

		UnityWebRequest www;
		AssetBundle assetBundle;

		public string Name
		{
			get
			{
				if (config.bundleName == null)
				{
					return "";
				}
				else
				{
					return config.bundleName;
				}
			}
		}

		public uint Version
		{
			get
			{
				return config.version;
			}
		}

		public bool Initialized
		{
			get
			{
				return !error;
			}
		}

		public float Progress 
		{ 
			get
			{ 
				if (www != null)
				{
					return www.downloadProgress;
				}
				else
				{
					return 0.0f;
				}
			} 
		}


		public BundleRepository(RepositoryConfig config)
		{
			this.config = config;
		}

		/// <summary>
		/// Runs DownloadBundle as a coroutine on config.monoB, with config.taskOnError as its
		/// failure callback.
		/// </summary>
		public Promise InitializeRepositoryTask()
		{
			return MicroTaskFactory.CreateCoroutineMicroTask(config.monoB, DownloadBundle, config.taskOnError);
		}

		public IEnumerator DownloadBundle(Action<object> taskOnError)
        {
			// Wait for Caching system to be initialized
			while (!Caching.ready)
			{
				yield return null;
			}

			// The hash and crc from the config go to Unity's asset-bundle request, which uses the
			// hash to pick a cached copy.
			www = UnityWebRequestAssetBundle.GetAssetBundle(config.url, config.hash, config.crc);
			yield return www.Send();

			// On failure the repository stays uninitialized and taskOnError gets an exception
			// naming the url. Either way, the request is disposed and cleared.
			if (www.error != null)
			{
				error = true;
				taskOnError(new Exception("WWW download had an error:" + www.error + " (url:" + config.url +")"));
			}
			else
			{
				error = false;
				assetBundle = ((DownloadHandlerAssetBundle)www.downloadHandler).assetBundle;
			}
			www.Dispose();
			www = null;
		}

		/// <summary>
		/// Assumes a successful download has set assetBundle.
		/// </summary>
		public string[] GetAssetNames()
		{
			return assetBundle.GetAllAssetNames();
		}

		public GameObject GetResourceByName(string name)
		{
			if (assetBundle.Contains(name))
			{
				return assetBundle.LoadAsset(name) as GameObject;
			}
			return null;
		}

		public T GetResourceByType<T>(string name) where T : UnityEngine.Object
		{
			if (assetBundle.Contains(name))
			{
				return assetBundle.LoadAsset<T>(name);
			}
			return null;
		}

		public T[] GetResourcesByType<T>() where T : UnityEngine.Object
		{
			if (assetBundle != null)
			{
				return assetBundle.LoadAllAssets<T>();
			}
			return null;
		}

		public void FreeResources()
		{
			if (assetBundle != null)
			{
				// Passing false keeps assets already loaded from the bundle alive. The reference
				// is kept, and the repository is no longer initialized.
				assetBundle.Unload(false);
				error = true;
			}
		}
	}

	/// <summary>
	/// bundleName keys the registry, and url, hash and crc drive the download. monoB hosts the
	/// coroutine and taskOnError receives download failures. version is only read back through
	/// Version.
	/// </summary>
	public class RepositoryConfig
	{
		public MonoBehaviour monoB;
		public string bundleName;
		public string url;
		public Hash128 hash;
		public uint version;
		public uint crc;
		public Action<object> taskOnError;
	}
}
