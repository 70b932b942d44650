using System;
using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using zaltanix.buildings;
using zaltanix.core.model.character;
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.coreserver.calls.buildingservice;
using zaltanix.coreserver.calls.gachas;
using zaltanix.game;
using zaltanix.game.ui;
using Zaltanix.Core.Game.Base.Events;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Game.Installers;

namespace Player
{
    /// <summary>
    /// Buildings and gacha: the Haxe rules controller and BuildingSystem, the user controller that
    /// holds the player's resources, the buildings events dispatcher, the gacha spin system, and the
    /// market scene's city buildings debug menu with its buttons.
    /// </summary>
    public class BuildingsPart : HostPart
    {
        /// <summary>After the data part (the static and dynamic models).</summary>
        public override int Order { get { return 110; } }

        public override void BindProject(DiContainer container, Transform project)
        {
            container.Bind<BuildingsController>().FromInstance(new BuildingsController());
            container.Bind<BuildingSystem>().AsSingle();
            container.Bind<Building>().AsTransient();
            if (!container.HasBinding<IWarehouse<Building>>())
                container.Bind<IWarehouse<Building>>().To<DataWarehouse<Building>>().AsSingle();
            if (!container.HasBinding<IWarehouse<Character>>())
                container.Bind<IWarehouse<Character>>().To<DataWarehouse<Character>>().AsSingle();
            foreach (Type call in new[] { typeof(CallCreate), typeof(CallCreateMainBuilding), typeof(CallCreateInstantly),
                typeof(CallLevelUp), typeof(CallLevelUpInstantly), typeof(CallFinishLevelUp), typeof(CallFinishLevelUpInstantly),
                typeof(CallCancelLevelUp), typeof(CallProduce), typeof(CallCollect), typeof(CallBoost), typeof(CallSpinLaunch) })
                container.Bind(call).AsTransient();
        }

        public override void AddProjectInstallers(ProjectContext context, Transform project)
        {
            // The user controller with its view in the scene (DIUserControllerInstaller's inspector
            // fields); the view shows the local player's model.
            var userObject = new GameObject("UserController");
            userObject.transform.SetParent(project, false);
            var viewObject = new GameObject("UserView");
            viewObject.transform.SetParent(userObject.transform, false);
            var view = viewObject.AddComponent<UserView>();
            view.BaseModel = context.Container.ResolveId<UserModel>("localplayer");
            var userController = userObject.AddComponent<UserController>();
            userController.InitialView = view;
            _userController = userController;

            var userInstaller = userObject.AddComponent<DIUserControllerInstaller>();
            userInstaller.userController = userController;
            context.Installers.Add(userInstaller);
            context.Installers.Add(userObject.AddComponent<DIBuildingsEventsDispatcher>());
            context.Installers.Add(userObject.AddComponent<DIGachaInstaller>());
        }

        private UserController _userController;

        public override void BuildBootScene(Transform root, DiContainer container)
        {
            // Zenject injects a bound instance before it initializes it (the host injects the
            // scene's objects after the IInitializables ran).
            container.Inject(_userController);
        }

        public override void BuildMarketScene(Transform root, DiContainer container)
        {
            var menuObject = new GameObject("CityBuildingMenu");
            menuObject.transform.SetParent(root, false);
            var menu = menuObject.AddComponent<CityBuildingMenu>();
            menu.timeLeftLabel = Label(menuObject, "TimeLeftLabel");
            menu.statsLabel = Label(menuObject, "StatsLabel");
            menu.resultLabel = Label(menuObject, "ResultLabel");
            menu.resourcesLabel = Label(menuObject, "ResourcesLabel");
            var dropdown = new GameObject("TemplateIdDropdown");
            dropdown.transform.SetParent(menuObject.transform, false);
            menu.templateIdDropdown = dropdown.AddComponent<TMP_Dropdown>();

            var scrollerObject = new GameObject("BuildingsScroller");
            scrollerObject.transform.SetParent(menuObject.transform, false);
            menu.buildingsScroller = scrollerObject.AddComponent<EnhancedScroller>();
            // The cell prefab: a button over the cell's text that selects its building.
            var cellPrefab = new GameObject("BuildingCell");
            cellPrefab.SetActive(false);
            var cell = cellPrefab.AddComponent<BuildingCellView>();
            cell.cellIdentifier = "BuildingCell";
            cell.text = cellPrefab.AddComponent<TextMeshProUGUI>();
            cellPrefab.AddComponent<CellViewClick>();
            menu.buildingsCellViewPrefab = cell;

            // The debug menu's open button reloads the templates and buildings into the menu.
            Button(root.gameObject, "CityButton", menu.Initialize);
            Button(menuObject, "CreateButton", menu.OnCreateButtonClick);
            Button(menuObject, "CreateInstantlyButton", menu.OnCreateInstantlyButtonClick);
            Button(menuObject, "BuildButton", menu.OnBuildButtonClick);
            Button(menuObject, "BuildInstantlyButton", menu.OnBuildInstantlyButtonClick);
            Button(menuObject, "CancelButton", menu.OnCancelButtonClick);
            Button(menuObject, "FinishBuildInstantlyButton", menu.OnFinishBuildInstantlyButtonClick);
            Button(menuObject, "CollectResourcesButton", menu.OnCollectResourcesButtonClick);
            Button(menuObject, "BoostProductionButton", menu.OnBoostProductionButtonClick);

            // The scene starts the menu (it loads the templates and the player's buildings into
            // BuildingSystem) and enables the buildings events dispatcher once its objects are injected.
            var start = menuObject.AddComponent<SceneStartEvent>();
            start.onStart.AddListener(menu.Initialize);
            start.onStart.AddListener(() => container.Resolve<BuildingsEventsDispatcher>().Enable());
        }

        private static TMP_Text Label(GameObject parent, string name)
        {
            var label = new GameObject(name);
            label.transform.SetParent(parent.transform, false);
            return label.AddComponent<TextMeshProUGUI>();
        }

        private static void Button(GameObject parent, string name, UnityEngine.Events.UnityAction action)
        {
            var button = new GameObject(name);
            button.transform.SetParent(parent.transform, false);
            button.AddComponent<Button>().onClick.AddListener(action);
        }
    }

    /// <summary>
    /// The cell prefab's button, whose click goes to the cell view of its own copy (Unity points a
    /// prefab's listeners at the copy's components).
    /// </summary>
    public class CellViewClick : MonoBehaviour, UnityEngine.EventSystems.IPointerClickHandler
    {
        public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
        {
            GetComponent<BuildingCellView>().OnCellViewClick();
        }
    }

    /// <summary>A scene object's start event (what a scene wires to run once its objects are up).</summary>
    public class SceneStartEvent : MonoBehaviour
    {
        public UnityEngine.Events.UnityEvent onStart = new UnityEngine.Events.UnityEvent();

        private void Start()
        {
            onStart.Invoke();
        }
    }
}
