/*
 * Places and swaps the market's visual prefab and its additive decoration scene, and answers
 * position queries against whichever visual model is loaded. Init stores the MarketModel.
 * RefreshVisuals then chooses a prefab from the evolution prefix and the shop count, instantiates
 * it at marketPosition and caches its MarketVisualModel, which the other methods read for exits,
 * wait zones, named zone transforms, VIP paths and the general manager. RefreshDecorations is a
 * coroutine that replaces the decoration scene for the current evolution and rebinds the camera
 * bounds. Most getters read _currentViewModel directly, so they expect RefreshVisuals to have run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zaltanix.Core.Analytics;
using Zaltanix.IdleMarket.Evolution;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.Parking;
using Zaltanix.IdleMarket.UI;
using Zaltanix.IdleMarket.Utils;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.Market
{
    public class MarketView : MonoBehaviour
    {
        /// <summary>
        /// Sentinel for _lastLevelLoaded meaning no prefab has been instantiated yet.
        /// </summary>
        private const int NO_LEVEL = -1;
        [Inject]
        private UISystem _uiSystem;
        [Inject]
        private MarketGameStaticModel _marketGameStaticModel;

        public MovableStatic CheckoutsContainer;

        private MarketModel _model;
        private Transform lastPrefabInstantiated;
        private int _lastLevelLoaded = NO_LEVEL;
        private string _lastPrefabLoadedPath = String.Empty;
        private string _lastLoadedDecorations = "";
        private MarketVisualModel _currentViewModel;

        [SerializeField] private Transform marketPosition;
        [SerializeField] private Transform parkingPosition;
        private EvolutionVisualsSetup _evolutionVisualSetup;

        public GameObject GeneralManager => _currentViewModel.generalManager.gameObject;
        public Cars.CarSystem.Visuals CarVisuals 
        {
            get {
                // Returns the default Visuals value when the scene has no setup.
                if (EvolutionVisualSetup == null) {
                    return default;
                }

                return EvolutionVisualSetup.CarVisuals;
            }
        }
        public EvolutionVisualsSetup EvolutionVisualSetup 
        {
            get {
                // The setup is looked up once and cached; Init clears the cache so the next access
                // searches the scene again.
                if (_evolutionVisualSetup == null) 
                {
                    _evolutionVisualSetup = FindObjectOfType<EvolutionVisualsSetup>();
                    
                    if (_evolutionVisualSetup == null) 
                    {
                        Debug.LogError("Missing EvolutionVisualSetup in the scene.");
                    }
                }

                return _evolutionVisualSetup;
            }
        }

        public void Init(MarketModel model)
        {
            _model = model;
            _evolutionVisualSetup = null;
        }

        public Transform GetExitTransform()
        {
            return _currentViewModel.exit;
        }

        public Vector3 GetRandomWaitingPosition()
        {
            if (_currentViewModel == null || _currentViewModel.waitZone == null)
            {
                // Without a loaded wait zone, this falls back to the view's own position.
                return transform.position;
            }
            
            var waitZone = _currentViewModel.waitZone;
            var position = waitZone.transform.position + waitZone.center;
            
            // Picks a random point within the zone's horizontal footprint around its center and
            // keeps y; a size.x of 4 gives an x offset between -2 and 2.
            position.x += UnityEngine.Random.Range(-waitZone.size.x / 2, waitZone.size.x / 2);
            position.z += UnityEngine.Random.Range(-waitZone.size.z / 2, waitZone.size.z / 2);
            
            return position;
        }

        public Vector3 GetRandomCheckoutWaitingPosition()
        {
            // Uses the same sampling as GetRandomWaitingPosition but has no fallback, so a visual
            // model with a checkout zone must be loaded.
            var position = _currentViewModel.checkoutWaitZone.transform.position + _currentViewModel.checkoutWaitZone.center;
            position.x += UnityEngine.Random.Range(-_currentViewModel.checkoutWaitZone.size.x / 2, _currentViewModel.checkoutWaitZone.size.x / 2);
            position.z += UnityEngine.Random.Range(-_currentViewModel.checkoutWaitZone.size.z / 2, _currentViewModel.checkoutWaitZone.size.z / 2);
            return position;
        }

        public Transform GetTransformFor(string zone)
        {
            // PARKING comes from this view's own serialized transform, not from the loaded prefab.
            if (zone == "PARKING")
            {
                return parkingPosition;
            }
            // Unknown zones and zones mapped to null both return null.
            if (_currentViewModel.zone2Transform.ContainsKey(zone) && _currentViewModel.zone2Transform[zone] != null)
            {
                return _currentViewModel.zone2Transform[zone];
            }

            return null;
        }

        private string GetVisualPrefabPath(int evolution, int level)
        {
            // Tries the prefix-specific path first, then the unprefixed path for the same level if
            // the first comes back null or empty.
            string path = ResourcesUtils.FindMarketPrefabPath(FindPrefabPrefix(evolution), level);

            if (string.IsNullOrEmpty(path))
            {
                path = ResourcesUtils.FindMarketPrefabPath(string.Empty, level);
            }

            return path;
        }

        private Transform LoadMarketVisualsPrefab(int evolution, int levelToLoad)
        {
            return ResourcesUtils.LoadPrefab<Transform>(GetVisualPrefabPath(evolution, levelToLoad));
        }

        public bool RefreshVisuals()
        {
            // A shop count of zero or less loads level 1; 3 shops load level 3.
            int levelToLoad = _model.shopsBuilded <= 0 ? 1 : _model.shopsBuilded;
            string newPrefabPath = GetVisualPrefabPath(_model.evolution, levelToLoad);
            
            bool levelLoaded = _lastLevelLoaded != NO_LEVEL;
            bool differentLevelLoaded = _lastLevelLoaded != levelToLoad;
            bool differentPrefabPath = newPrefabPath != _lastPrefabLoadedPath;
            
            // Reinstantiates only on the first call or when the level or resolved path has
            // changed; otherwise it returns false and keeps the current instance.
            if (!levelLoaded || differentLevelLoaded || differentPrefabPath)
            {
                if (lastPrefabInstantiated != null)
                {
                    // Deactivating first hides the old market this frame, because Destroy takes
                    // effect only after the current update.
                    lastPrefabInstantiated.gameObject.SetActive(false);
                    Destroy(lastPrefabInstantiated.gameObject);
                }

                Transform prefab = ResourcesUtils.LoadPrefab<Transform>(newPrefabPath);
                lastPrefabInstantiated = Instantiate(prefab);
                
                lastPrefabInstantiated.transform.position = marketPosition.position;
                lastPrefabInstantiated.transform.rotation = marketPosition.rotation;
                
                _currentViewModel = lastPrefabInstantiated.GetComponent<MarketVisualModel>();

                // Level and path are recorded even when the prefab has no MarketVisualModel, so
                // the next call does not reload the same prefab.
                _lastLevelLoaded = levelToLoad;
                _lastPrefabLoadedPath = newPrefabPath;

                if (_currentViewModel == null)
                {
                    Debug.LogError("Invalid MarketVisualModel in market level " + _model.shopsBuilded);
                }
                else
                {
                    _currentViewModel.Init();
                }
                                
                return true;
            }
            
            return false;
        }

        public int GetMaxCashiers()
        {
            return _currentViewModel.GetMaxCashiers();
        }
        
        internal Transform[] GetVIPGemsPathPoints()
        {
            return _currentViewModel.pointsVIPGems;
        }

        internal Transform[] GetVIPMoneyPathPoints()
        {
            return _currentViewModel.pointsVIPShops;
        }
        
        public IEnumerator RefreshDecorations(Action onCompleted)
        {
            // The previous decoration scene is unloaded before the next one loads additively; on
            // the first call there is nothing to unload.
            if (!String.IsNullOrEmpty(_lastLoadedDecorations))
            {
                yield return UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(_lastLoadedDecorations);
            }
            
            _lastLoadedDecorations = _marketGameStaticModel.GetMarketEvolutionFor(_model.evolution).scene;

            yield return UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(_lastLoadedDecorations, UnityEngine.SceneManagement.LoadSceneMode.Additive);
            // Ambient light is set to a fixed light grey after every decoration load.
            UnityEngine.RenderSettings.ambientLight = new Color(0.85f, 0.85f, 0.85f);


            // Camera bounds come from objects named cameraBound1 and cameraBound2 in the loaded
            // scenes; if one is missing, that bound is cleared rather than left at its old value.
            GameObject cameraBound1 = GameObject.Find("cameraBound1");
            GameObject cameraBound2 = GameObject.Find("cameraBound2");

            if(cameraBound1 != null)
            {
                _uiSystem.WorldCameraMovement.priorityBound1 = cameraBound1.transform;
            }
            else
            {
                _uiSystem.WorldCameraMovement.priorityBound1 = null;
            }
            
            if (cameraBound2 != null)
            {
                _uiSystem.WorldCameraMovement.priorityBound2 = cameraBound2.transform;
            }
            else
            {
                _uiSystem.WorldCameraMovement.priorityBound2 = null;
            }
            
            // Runs only after the scene load and the camera setup have finished.
            onCompleted?.Invoke();
        }

        public void ShowManagerInOffice()
        {
            // Expects RefreshVisuals to have loaded a visual model that has a general manager.
            _currentViewModel.generalManager.gameObject.SetActive(true);
        }

        public void HideManagerInOffice()
        {
            _currentViewModel.generalManager.gameObject.SetActive(false);
        }

        private string FindPrefabPrefix(int evolution)
        {
            return EvolutionVisualSetup.PrefabPrefix;
        }
        
        public void ShowManagerNotification()
        {
            // Before any visuals are loaded this returns silently; a loaded model without a
            // notification logs an error instead.
            if (_currentViewModel == null)
            {
                return;
            }
            
            if (_currentViewModel.managerNotification == null)
            {
                Debug.LogError("Current market view does not have a Manager Notification assigned. Notification operation ignored.");
                return;
            }

            _currentViewModel.managerNotification.Show();
        }

        public void HideManagerNotification()
        {
            if (_currentViewModel == null)
            {
                return;
            }
            
            if (_currentViewModel.managerNotification == null)
            {
                Debug.LogError("Current market view does not have a Manager Notification assigned. Notification operation ignored.");
                return;
            }

            _currentViewModel.managerNotification.Hide();
        }
    }
}
