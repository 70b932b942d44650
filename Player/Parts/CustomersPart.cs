using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Zenject;
using Zaltanix.IdleMarket.Cars;
using Zaltanix.IdleMarket.Parking.MoneyVans;
using Zaltanix.IdleMarket.Pool;
using Zaltanix.IdleMarket.Tutorial;
using Zaltanix.IdleMarket.VIP;

namespace Player
{
    /// <summary>
    /// The market scene's vehicles beside the customers' cars: the money vans the scene holds
    /// (each a view with its animated body, parking in and out on its "IsParked" bool), the
    /// pool's VIP car and VIP person prefabs, the VIP video popup's watch button, and the money-van tutorial's entry (the scene ships
    /// no graph for it, so it stands completed and the vans and VIPs come on their timers).
    /// Runs after MarketPart, whose systems and pool it fills.
    /// </summary>
    public class CustomersPart : HostPart
    {
        /// <summary>The vans the scene holds (the MoneyVanSystem's pool).</summary>
        public const int Vans = 2;

        public override int Order { get { return 320; } }

        public override void BuildMarketScene(Transform root, DiContainer container)
        {
            // The scene's event system (taps over the UI are told from taps on the world); Unity
            // makes the enabled one current.
            if (UnityEngine.EventSystems.EventSystem.current == null)
            {
                UnityEngine.EventSystems.EventSystem.current = Child(root, "EventSystem").gameObject.AddComponent<UnityEngine.EventSystems.EventSystem>();
            }

            MoneyVanSystem system = root.GetComponentInChildren<MoneyVanSystem>(true);
            var vans = Child(system.transform, "MoneyVans");
            var views = new MoneyVanView[Vans];
            for (int i = 0; i < Vans; i++)
            {
                views[i] = MoneyVan(vans, "MoneyVan" + i);
            }
            SetField(system, "_vansPool", views);

            GameObjectPool pool = root.GetComponentInChildren<GameObjectPool>(true);
            var holder = root.Find("Prefabs");
            CarVIPView car = MarketPart.CarPrefab<CarVIPView>(holder, "CarVIPView");
            SetField(car, "_bodyMeshFilter", car.GetComponentInChildren<MeshFilter>(true));
            // The VIP slot's park in and out, on the "ParkedInVIP" bool.
            Animator vipAnimator = car.GetComponentInChildren<Animator>(true);
            vipAnimator.states["ParkInVIP"] = new AnimationClip { name = "ParkInVIP", length = 1f, endEventFunction = "FinishParkIn" };
            vipAnimator.states["ParkOutVIP"] = new AnimationClip { name = "ParkOutVIP", length = 1f, endEventFunction = "FinishParkOut" };
            vipAnimator.boolTransitions["ParkedInVIP=True"] = "ParkInVIP";
            vipAnimator.boolTransitions["ParkedInVIP=False"] = "ParkOutVIP";
            var prefabs = ((GameObject[])GetField(pool, "_prefabs")).ToList();
            prefabs.Add(car.gameObject);
            prefabs.Add(MarketPart.PeoplePrefab<PeopleVIPView>(holder, "PeopleVIPView").gameObject);
            SetField(pool, "_prefabs", prefabs.ToArray());

            // The parking art's queue: two places by the entry where cars wait for a slot; its
            // underground level.
            for (int level = 0; level <= 3; level++)
            {
                string path = Zaltanix.IdleMarket.Utils.ResourcesUtils.GenerateParkingPrefabPath(string.Empty, level);
                if (!Resources.registered.TryGetValue(path, out var art)) continue;
                Resources.registered[path] = () =>
                {
                    var parking = (GameObject)art();
                    var queue = Child(parking.transform, "Queue");
                    for (int i = 0; i < 2; i++)
                    {
                        Transform place = Child(queue, "QueueSlot" + i);
                        place.localPosition = new Vector3(-25 + i * 3, 0, -20);
                        place.gameObject.AddComponent<Zaltanix.IdleMarket.Parking.ParkingQueueSlot>();
                    }
                    // The underground level (sized by the parking's staff), its ramp and walkway.
                    Transform underground = Child(parking.transform, "Underground");
                    underground.localPosition = new Vector3(20, 0, -20);
                    var lane = underground.gameObject.AddComponent<Zaltanix.IdleMarket.Parking.ParkingUndergroundLane>();
                    lane.EntryPath = new[] { Child(underground, "UndergroundEntry") };
                    lane.ExitPath = new[] { Child(underground, "UndergroundExit") };
                    lane.Walkway = new[] { Child(underground, "UndergroundWalkway") };
                    return parking;
                };
            }

            // The VIP video popup's watch button.
            var vipPopup = root.GetComponentInChildren<Zaltanix.IdleMarket.UI.Popups.WatchVIPVideoPopup>(true);
            SetField(vipPopup, "_watchButton", Child(vipPopup.transform, "WatchVIPVideoPopupWatch").gameObject.AddComponent<Zaltanix.IdleMarket.UI.Buttons.MarketButton>());

            foreach (var installer in root.GetComponent<SceneContext>().ScriptableObjectInstallers.OfType<TutorialInstaller>())
            {
                var settings = (TutorialSystem.Settings)GetField(installer, "_settings");
                if (settings.Tutorials.All(t => t.Id != ETutorial.MoneyVans))
                {
                    settings.Tutorials = settings.Tutorials.Append(new Zaltanix.IdleMarket.Tutorial.Tutorial { Id = ETutorial.MoneyVans, Steps = 0 }).ToArray();
                    SetField(installer, "_settings", settings);
                }
            }
        }

        /// <summary>A van: its view, the body whose animator parks it in and out (the clips end
        /// with the binder's events), and the tap effect.</summary>
        private static MoneyVanView MoneyVan(Transform parent, string name)
        {
            var van = Child(parent, name);
            MoneyVanView view = van.gameObject.AddComponent<MoneyVanView>();
            var body = Child(van, name + "Body");
            Animator animator = body.gameObject.AddComponent<Animator>();
            animator.states["ParkIn"] = new AnimationClip { name = "ParkIn", length = 1f, endEventFunction = "FinishParkIn" };
            animator.states["ParkOut"] = new AnimationClip { name = "ParkOut", length = 1f, endEventFunction = "FinishParkOut" };
            animator.boolTransitions["IsParked=True"] = "ParkIn";
            animator.boolTransitions["IsParked=False"] = "ParkOut";
            CarAnimatorBinder binder = body.gameObject.AddComponent<CarAnimatorBinder>();
            binder.Animator = animator;
            SetField(view, "_animatorBinder", binder);
            SetField(view, "_bodyMeshFilter", body.gameObject.AddComponent<MeshFilter>());
            SetField(view, "_clickedFx", Child(van, name + "ClickedFx").gameObject.AddComponent<ParticleSystem>());
            return view;
        }

        private static Transform Child(Transform parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go.transform;
        }

        private static FieldInfo Field(object target, string field)
        {
            for (System.Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (info != null) return info;
            }
            throw new System.MissingFieldException(target.GetType().Name, field);
        }

        private static object GetField(object target, string field) { return Field(target, field).GetValue(target); }

        private static void SetField(object target, string field, object value) { Field(target, field).SetValue(target, value); }
    }
}
