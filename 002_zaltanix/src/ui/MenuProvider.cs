/*
 * Resolves a menu by name and hands it to a callback. A cached entry is reused first. Otherwise
 * the code searches this object's children, inactive ones included, for a BasicMenu with that
 * name. Failing that, it loads the UI settings' prefab from Resources and instantiates it inactive
 * under this object through the container. The result is cached by name. When nothing is found, an
 * error is logged and the callback is not called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace zaltanix.ui {
    /// <summary>
    /// Provides menus by name: one already under this canvas, or a new one made from the prefab
    /// that the UI settings name.
    /// </summary>
    public class MenuProvider : MonoBehaviour {
        [Inject]
        private UISettings _settings;

        [Inject]
        private DiContainer _container;

        private readonly Dictionary<string, BasicMenu> _menus = new Dictionary<string, BasicMenu>();

        public void GetMenu<T>(string menuName, Action<T> onMenuLoaded) where T : BasicMenu {
            BasicMenu menu;
            // A cached menu whose object was destroyed compares equal to null under Unity's
            // equality, so it is looked up again.
            if (!_menus.TryGetValue(menuName, out menu) || menu == null) {
                menu = FindLoadedMenu(menuName) ?? LoadMenu(menuName);
                if (menu == null) {
                    Debug.LogError("Menu not found: " + menuName);
                    return;
                }
                _menus[menuName] = menu;
            }

            if (onMenuLoaded != null) {
                // The as cast gives the callback null when the menu is not a T.
                onMenuLoaded(menu as T);
            }
        }

        private BasicMenu FindLoadedMenu(string menuName) {
            foreach (BasicMenu menu in GetComponentsInChildren<BasicMenu>(true)) {
                if (menu.name == menuName) {
                    return menu;
                }
            }
            return null;
        }

        private BasicMenu LoadMenu(string menuName) {
            MenuModel model = _settings.GetMenuByName(menuName);
            if (model == null) {
                return null;
            }
            GameObject prefab = Resources.Load<GameObject>(model.prefabPath);
            if (prefab == null) {
                return null;
            }
            GameObject instance = _container.InstantiatePrefab(prefab, transform);
            instance.name = menuName;
            instance.SetActive(false);
            return instance.GetComponent<BasicMenu>();
        }
    }
}
