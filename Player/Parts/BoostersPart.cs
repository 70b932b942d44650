using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Zenject;
using Zaltanix.IdleMarket;
using Zaltanix.IdleMarket.Behaviours;
using Zaltanix.IdleMarket.Boosters.Bus;
using Zaltanix.IdleMarket.Boosters.Checkouts;
using Zaltanix.IdleMarket.Pool;
using Zaltanix.IdleMarket.UI;
using Zaltanix.IdleMarket.UI.Buttons;
using Zaltanix.IdleMarket.UI.Popups;

namespace Player
{
    /// <summary>
    /// The market's boosters: the bus and checkouts booster systems in the market scene, which
    /// GameplaySystem inits with the market and ticks each frame; the bus's HUD button (under the
    /// main menu), the watch button of the booster's video popup, and the pool's bus prefab.
    /// </summary>
    public class BoostersPart : HostPart
    {
        /// <summary>After the market part (the pool, the audio system, the UI).</summary>
        public override int Order { get { return 310; } }

        public override void BuildMarketScene(Transform root, DiContainer container)
        {
            container.BindAllInterfacesAndSelf<BusBoosterSystem>().To<BusBoosterSystem>().AsSingle();
            container.BindAllInterfacesAndSelf<CheckoutsBoosterSystem>().To<CheckoutsBoosterSystem>().AsSingle();

            // The pool's bus: its spline movement, the animated body whose position is where the
            // shoppers step off, and the body's mesh.
            GameObjectPool pool = root.GetComponentInChildren<GameObjectPool>(true);
            Transform holder = root.Find("Prefabs");
            Transform bus = Child(holder, "BusBoosterView");
            BusBoosterView view = bus.gameObject.AddComponent<BusBoosterView>();
            SetField(view, "_movable", bus.gameObject.AddComponent<SplineMovable>());
            Transform body = Child(bus, "Body");
            SetField(view, "_animator", body.gameObject.AddComponent<Animator>());
            SetField(view, "_bodyMeshFilter", body.gameObject.AddComponent<MeshFilter>());
            var prefabs = (GameObject[])GetField(pool, "_prefabs");
            SetField(pool, "_prefabs", prefabs.Concat(new[] { bus.gameObject }).ToArray());

            // The HUD's bus booster button, shown while the offer is open.
            Transform mainMenu = root.GetComponentInChildren<UISystem>(true).GetMainMenu().transform;
            Transform button = Child(mainMenu, "BusBoosterButton");
            button.gameObject.AddComponent<CanvasGroup>();
            SetField(root.GetComponentInChildren<GameplaySystem>(true), "_busBoosterButton", button.gameObject.AddComponent<BoosterButton>());

            // The booster popup's watch button; the scene holds the popup inactive (PopupsSystem
            // does not hide it at start, and shows it when an offer is accepted).
            WatchVideoForBoosterPopup popup = root.GetComponentInChildren<WatchVideoForBoosterPopup>(true);
            popup.gameObject.SetActive(false);
            popup.OnCloseButtonClicked = new UnityEngine.Events.UnityEvent();
            SetField(popup, "_watchButton", Child(popup.transform, "WatchVideoForBoosterPopupWatch").gameObject.AddComponent<MarketButton>());
        }

        private static Transform Child(Transform parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go.transform;
        }

        private static FieldInfo Field(object target, string field)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (info != null) return info;
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        private static object GetField(object target, string field) { return Field(target, field).GetValue(target); }

        private static void SetField(object target, string field, object value) { Field(target, field).SetValue(target, value); }
    }
}
