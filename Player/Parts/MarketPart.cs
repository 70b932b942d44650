/*
 * Builds the market scene's object tree in code, binds its systems into the Zenject container, and
 * adds the save-loading boot task and the welcome-back market-enter task. BuildMarketScene creates
 * a "Gameplay" branch with audio, a pool filled by BuildPrefabs, the market, car, checkout and van
 * systems, then the UI from BuildUi, a tutorials controller wired by Fill, and an A* object.
 * Private serialized fields are set by name through SetField, which throws MissingFieldException
 * when no type in the chain declares the name. RegisterArt fills Resources.registered with
 * factories keyed by art path, so views that load by path get generated objects, and prefixed
 * evolution paths are aliased to the unprefixed art.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using Zenject;
using Zaltanix.Frameworks.Assertion.Installers;
using Zaltanix.Frameworks.Assertion.Systems;
using Zaltanix.Core.Game.Audio;
using Zaltanix.IdleMarket;
using Zaltanix.IdleMarket.Calls;
using Zaltanix.IdleMarket.Cars;
using Zaltanix.IdleMarket.Checkout;
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Parking;
using Zaltanix.IdleMarket.Parking.MoneyVans;
using Zaltanix.IdleMarket.People;
using Zaltanix.IdleMarket.Pool;
using Zaltanix.IdleMarket.PremiumResearch;
using Zaltanix.IdleMarket.Quests;
using Zaltanix.IdleMarket.Saves;
using Zaltanix.IdleMarket.Tutorial;
using Zaltanix.IdleMarket.UI;
using Zaltanix.IdleMarket.UI.Buttons;
using Zaltanix.IdleMarket.UI.Popups;
using Zaltanix.IdleMarket.Utils;
using Zaltanix.IdleMarket.VIP;
using Zaltanix.UnitWalk;

namespace Player
{
    /// <summary>
    /// The market scene as the Unity scene holds it: GameplaySystem, MarketSystem with its
    /// MarketView and Timer, the car, checkout, money-van and save systems, the UI root
    /// (UISystem with its popups, effects, main and welcome-back menus, the world camera), the
    /// pool "gameplay" with the generator prefabs (shop, checkout desk, parking), and the market
    /// and parking art the views load from Resources (registered here with their visual models:
    /// market places, waiting boxes, parking lanes and paths).
    /// </summary>
    public class MarketPart : HostPart
    {
        /// <summary>
        /// Returns 300. GachaPanelPart, which returns 450, finds the UISystem made in BuildUi with
        /// GetComponentInChildren, so this part's scene must already be built when that runs.
        /// </summary>
        public override int Order { get { return 300; } }

        /// <summary>The assertion system the market's systems check their state with.</summary>
        public override void BindProject(DiContainer container, Transform project)
        {
            // The default settings are bound only when none exist yet. An instance bound elsewhere
            // keeps precedence, and the type never gets a second binding.
            if (!container.HasBinding<AssertionSystemSettings>())
                container.Bind<AssertionSystemSettings>().FromInstance(new AssertionSystemSettings());

        }

        public override void AddBootTasks(List<TaskSpec> tasks)
        {
            // The third argument names TaskLoginOrRegister as the task this one follows, the same
            // pattern the enter task below uses with TaskLoadDecorations.
            tasks.Add(new TaskSpec("TaskLoadSave", typeof(TaskLoadSave), "TaskLoginOrRegister"));
        }

        public override void AddProjectInstallers(ProjectContext context, Transform project)
        {
            // The installer lives as a component on the project object and is listed in
            // ProjectContext.Installers, so Zenject runs it when the project context installs.
            context.Installers.Add(project.gameObject.AddComponent<DiAssertionSystemInstaller>());
        }

        /// <summary>Back in the market: what it earned while the player was away.</summary>
        public override void AddMarketEnterTasks(List<TaskSpec> tasks)
        {
            // The market starts once its decorations scene is loaded.
            tasks.Add(new TaskSpec("TaskShowWelcomeBackMenu", typeof(zaltanix.idlechoco.TaskShowWelcomeBackMenu), "TaskLoadDecorations"));
        }

        public override void BuildMarketScene(Transform root, DiContainer container)
        {
            // Every system object below is parented under this "Gameplay" node; root keeps the UI,
            // tutorials and A* objects.
            var gameplay = Child(root, "Gameplay");

            AudioSystem audio = Child(gameplay, "AudioSystem").gameObject.AddComponent<AudioSystem>();
            // Missing art is a blank placeholder: a blank clip under each name the code plays, and a music track.
            var clips = new List<AudioClip>();
            // The six one-off effect names, each wrapped in an otherwise empty clip so lookups by
            // name find something.
            foreach (string clip in new[] { "bus_horn", "ui_open_popup", "ui_close_popup", "ui_win_resource", "ui_count_resource", "dialog_text_write" }) clips.Add(new AudioClip { name = clip });
            // i runs from 1 to 4 over three prefixes, adding 12 numbered clips from
            // "cash_register_1" to "collect_truck_4", so _clips holds 18 in all.
            for (int i = 1; i <= 4; i++)
            {
                foreach (string clip in new[] { "cash_register_", "happy_client_", "collect_truck_" }) clips.Add(new AudioClip { name = clip + i });
            }
            // The field is private, so it is written through reflection by name; a rename in
            // AudioSystem makes this throw MissingFieldException.
            SetField(audio, "_clips", clips.ToArray());
            SetField(audio, "_music", new[] { new AudioClip { name = "music" } });
            container.BindInstance(audio);

            GameObjectPool pool = Child(gameplay, "GameplayPool").gameObject.AddComponent<GameObjectPool>();
            // The pool is bound under the id "gameplay", so only injections that ask for that id
            // receive it.
            container.Bind<GameObjectPool>().WithId("gameplay").FromInstance(pool);
            // BuildPrefabs also creates the inactive "Prefabs" holder under root; the pool
            // receives the list as an array.
            SetField(pool, "_prefabs", BuildPrefabs(root).ToArray());
            // MarketGameStaticModel must already be bound when this runs, since Resolve is called
            // immediately to read the evolution prefixes.
            RegisterArt(container.Resolve<Zaltanix.IdleMarket.Model.MarketGameStaticModel>());

            // The plain systems the scene's objects share.
            container.Bind<PremiumResearchRuntimeModel>().AsSingle();
            // AsSingle gives one shared instance per binding to everything injected with it.
            container.Bind<PeopleSystem>().AsSingle();
            container.Bind<VIPSystem>().AsSingle();
            // PathFindingSystem is internal to the game: bound by its type.
            container.Bind(typeof(MarketSystem).Assembly.GetType("Zaltanix.IdleMarket.PathFinding.PathFindingSystem")).AsSingle();
            container.Bind<UnitWalkSystem>().AsSingle();
            container.Bind<QuestController>().AsSingle();
            // The quests warehouse QuestController reads (the quests' own installer is not in the build).
            if (!container.HasBinding<Zaltanix.Core.Game.Base.Warehouses.IWarehouse<Zaltanix.Core.Game.Base.Model.Quests.Quest>>())
            {
                // The factory and the warehouse are bound together inside the guard, so an
                // existing warehouse binding leaves both untouched.
                container.BindFactory<Zaltanix.Core.Game.Base.Model.Quests.QuestStaticModel, Zaltanix.Core.Game.Base.Model.Quests.QuestDynamicModel,
                    Zaltanix.Core.Game.Base.Model.Quests.Quest, Zaltanix.Core.Game.Base.Model.Quests.Quest.Factory>();
                container.Bind<Zaltanix.Core.Game.Base.Warehouses.IWarehouse<Zaltanix.Core.Game.Base.Model.Quests.Quest>>()
                    .To<Zaltanix.Frameworks.Quests.Warehouses.QuestsWarehouse>().AsSingle();
            }
            // The tutorial's settings asset with its installer on the scene's SceneContext.
            var tutorial = ScriptableObject.CreateInstance<TutorialInstaller>();
            // With an empty Tutorials array the settings name no tutorial.
            SetField(tutorial, "_settings", new TutorialSystem.Settings { Tutorials = new Zaltanix.IdleMarket.Tutorial.Tutorial[0] });
            // root must carry a SceneContext, because GetComponent is dereferenced directly; the
            // installer is added to that context's ScriptableObjectInstallers.
            root.GetComponent<SceneContext>().ScriptableObjectInstallers.Add(tutorial);
            // Each factory takes a CarModel and builds a controller of the matching kind, plain or
            // VIP, with its view.
            container.BindFactory<CarModel, CarView, CarController, CarController.Factory>();
            container.BindFactory<CarModel, CarVIPView, CarVIPController, CarVIPController.Factory>();

            // The scene's systems (MonoBehaviours).
            container.BindInstance(Child(gameplay, "CarSystem").gameObject.AddComponent<CarSystem>());
            container.BindInstance(Child(gameplay, "CheckoutSystem").gameObject.AddComponent<CheckoutSystem>());
            MoneyVanSystem vans = Child(gameplay, "MoneyVanSystem").gameObject.AddComponent<MoneyVanSystem>();
            // An empty array gives the van system no pooled van views.
            SetField(vans, "_vansPool", new MoneyVanView[0]);
            container.BindInstance(vans);

            var market = Child(gameplay, "MarketSystem");
            MarketSystem marketSystem = market.gameObject.AddComponent<MarketSystem>();
            MarketView view = Child(market, "MarketView").gameObject.AddComponent<MarketView>();
            // The view's two anchor transforms are children of the MarketSystem object, at its
            // origin.
            SetField(view, "marketPosition", Child(market, "MarketPosition"));
            SetField(view, "parkingPosition", Child(market, "ParkingPosition"));
            view.CheckoutsContainer = Child(market, "Checkouts").gameObject.AddComponent<MovableStatic>();
            var timer = Child(market, "Timer");
            Timer timerComponent = timer.gameObject.AddComponent<Timer>();
            SetField(timerComponent, "_label", Child(timer, "TimerLabel").gameObject.AddComponent<TextMeshProUGUI>());
            // MarketSystem receives the view and timer built just above, so these lines must come
            // after them.
            SetField(marketSystem, "_view", view);
            SetField(marketSystem, "_timer", timerComponent);
            marketSystem.VisualFeedback = Child(market, "VisualFeedback").gameObject.AddComponent<MarketVisualFeedbackSystem>();
            container.BindInstance(marketSystem);

            // BuildUi must run before the tutorials step, which looks for the
            // CameraMovementController created there.
            container.BindInstance(BuildUi(root));

            // The tutorials' controller with its canvas, cover, dialog and pointers (no tutorial
            // plays: their PlayMaker graphs belong to the tutorial).
            var tutorials = Child(root, "TutorialsController");
            TutorialsController tutorialsController = tutorials.gameObject.AddComponent<TutorialsController>();
            // GetComponentInChildren searches everything under root and finds the WorldCamera's
            // CameraMovementController added at the end of BuildUi.
            SetField(tutorialsController, "_worldCamera", root.GetComponentInChildren<CameraMovementController>());
            // An empty settings array means the controller starts with no tutorial settings.
            SetField(tutorialsController, "_settings", new TutorialsController.Setting[0]);
            // Each unset serialized component field gets its own child object. Fields typed as
            // TutorialDialog, TutorialPointer or TutorialWorldPointer are then filled the same way
            // in turn.
            Fill(tutorialsController, typeof(TutorialDialog), typeof(TutorialPointer), typeof(TutorialWorldPointer));

            // The A* graph the people's seekers path on.
            Child(root, "AStar").gameObject.AddComponent<Pathfinding.AstarPath>();

            // GameplaySystem is added last, after every system it can be injected with has been
            // bound.
            container.BindInstance(Child(gameplay, "GameplaySystem").gameObject.AddComponent<GameplaySystem>());
        }

        /// <summary>The UI root: popups, effects, the main and welcome-back menus, the world camera.</summary>
        private static UISystem BuildUi(Transform root)
        {
            // The UI node sits directly under root, beside Gameplay.
            var ui = Child(root, "UI");
            UISystem uiSystem = ui.gameObject.AddComponent<UISystem>();

            var popupsObject = Child(ui, "Popups");
            PopupsSystem popups = popupsObject.gameObject.AddComponent<PopupsSystem>();
            SetField(popups, "_background", Child(popupsObject, "PopupsBackground").gameObject.AddComponent<CanvasGroup>());
            // Each popup is a hidden child of "Popups" with a CanvasGroup and a close button,
            // built by Popup.
            SetField(popups, "_watchVIPVideoPopup", Popup<WatchVIPVideoPopup>(popupsObject, "WatchVIPVideoPopup"));
            SetField(popups, "_waitingServerResponsePopup", Popup<WaitingServerResponsePopup>(popupsObject, "WaitingServerResponsePopup"));
            // The extra names become both field names and child suffixes, so this creates children
            // "LabelPopup_titleLabel" and "LabelPopup_descriptionLabel".
            SetField(popups, "_labelPopup", Popup<LabelPopup>(popupsObject, "LabelPopup", "_titleLabel", "_descriptionLabel"));
            SetField(popups, "_binaryChoicePopup", Popup<BinaryChoicePopup>(popupsObject, "BinaryChoicePopup"));
            SetField(popups, "_watchVideoForBoosterPopup", Popup<WatchVideoForBoosterPopup>(popupsObject, "WatchVideoForBoosterPopup"));
            SetField(popups, "_faqPopup", Popup<FAQPopup>(popupsObject, "FAQPopup"));
            SetField(popups, "_userPopup", Popup<UserPopup>(popupsObject, "UserPopup"));
            SetField(popups, "_privacyPopup", Popup<PrivacyPopup>(popupsObject, "PrivacyPopup"));
            SetField(popups, "_quantitiesPopup", Popup<QuantitiesPopup>(popupsObject, "QuantitiesPopup"));
            SetField(uiSystem, "_popups", popups);

            var effects = Child(ui, "Effects");
            UiEffectsSystem effectsSystem = effects.gameObject.AddComponent<UiEffectsSystem>();
            // The canvas sits on the Effects object itself, and the particle objects below are its
            // children.
            SetField(effectsSystem, "_uiCanvas", effects.gameObject.AddComponent<Canvas>());
            foreach (string particles in new[] { "_gemsExplosion", "_gemsTrail", "_gemsTarget", "_moneyExplosion", "_moneyTrail", "_moneyTarget" })
            {
                // TrimStart drops the leading underscore for the child name, so field
                // "_gemsExplosion" gets a child named "gemsExplosion".
                SetField(effectsSystem, particles, Child(effects, particles.TrimStart('_')).gameObject.AddComponent<ParticleSystem>());
            }
            SetField(uiSystem, "_effects", effectsSystem);

            var mainMenu = Child(ui, "MainMenu");
            mainMenu.gameObject.AddComponent<CanvasGroup>();
            SetField(uiSystem, "_mainMenu", mainMenu.gameObject.AddComponent<MainMenu>());

            var welcome = Child(ui, "WelcomeBackMenu");
            // The menu starts fully transparent and, further on, inactive.
            welcome.gameObject.AddComponent<CanvasGroup>().alpha = 0;
            WelcomeBackMenu welcomeMenu = welcome.gameObject.AddComponent<WelcomeBackMenu>();
            SetField(welcomeMenu, "_moneyEarnedLabel", Child(welcome, "WelcomeBackMoney").gameObject.AddComponent<TextMeshProUGUI>());
            SetField(welcomeMenu, "_timeElapsedLabel", Child(welcome, "WelcomeBackTime").gameObject.AddComponent<TextMeshProUGUI>());
            SetField(welcomeMenu, "_collectButton", Child(welcome, "WelcomeBackCollect").gameObject.AddComponent<MarketButton>());
            welcome.gameObject.SetActive(false);
            SetField(uiSystem, "_welcomeBackMenu", welcomeMenu);

            // The world camera is a child of root, not of UI, and both the effects system and
            // UISystem reference it.
            var camera = Child(root, "WorldCamera");
            camera.gameObject.AddComponent<Camera>();
            SetField(effectsSystem, "_worldCamera", camera.GetComponent<Camera>());
            SetField(uiSystem, "_worldCameraMovement", camera.gameObject.AddComponent<CameraMovementController>());
            return uiSystem;
        }

        /// <summary>
        /// Builds a hidden popup object of type T under parent. The close button and each named
        /// label are created as children called name plus a suffix and stored in the field of that
        /// name.
        /// </summary>
        private static T Popup<T>(Transform parent, string name, params string[] labels) where T : MarketPopup
        {
            var popup = Child(parent, name);
            popup.gameObject.AddComponent<CanvasGroup>();
            T component = popup.gameObject.AddComponent<T>();
            // The child gets the "Close" suffix, for example "FAQPopupClose", and is stored in the
            // popup's CloseButton field.
            SetField(component, "CloseButton", Child(popup, name + "Close").gameObject.AddComponent<MarketButton>());
            foreach (string label in labels)
            {
                SetField(component, label, Child(popup, name + label).gameObject.AddComponent<TextMeshProUGUI>());
            }
            component.OnCloseButtonClicked = new UnityEngine.Events.UnityEvent();   // a serialized event is never null in a scene
            popup.gameObject.SetActive(false);   // hidden until shown, as the scene holds it (a shown popup is initialized)
            return component;
        }

        /// <summary>
        /// The pool's prefabs, held under an inactive object of the scene as a scene's prefab
        /// references are: a shop, a checkout desk and the parking (controller and view each).
        /// </summary>
        private static List<GameObject> BuildPrefabs(Transform root)
        {
            var holder = Child(root, "Prefabs");
            // Because the holder is inactive, its children stay inactive in the hierarchy and
            // Unity does not run their Awake or Start while they serve as templates.
            holder.gameObject.SetActive(false);
            var prefabs = new List<GameObject>();

            var shop = Child(holder, "GeneratorController");
            GeneratorView shopView = shop.gameObject.AddComponent<GeneratorView>();
            // The shop view gets three product paths, indices 0 to 2; the checkout desk below gets
            // one.
            SetField(shopView, "_productPrefabPaths", new[] { "SuperMarket/shops/shop_product_0", "SuperMarket/shops/shop_product_1", "SuperMarket/shops/shop_product_2" });
            // The controller and its view sit on the same object, and the controller is given that
            // view through _view.
            SetField(shop.gameObject.AddComponent<GeneratorController>(), "_view", shopView);
            prefabs.Add(shop.gameObject);

            var checkout = Child(holder, "CheckoutController");
            GeneratorView checkoutView = checkout.gameObject.AddComponent<GeneratorView>();
            SetField(checkoutView, "_productPrefabPaths", new[] { "SuperMarket/checkout/checkout" });
            SetField(checkout.gameObject.AddComponent<CheckoutController>(), "_view", checkoutView);
            // The checkout desk gets its own AudioSource on a child object.
            Child(checkout, "CheckoutAudio").gameObject.AddComponent<AudioSource>();
            prefabs.Add(checkout.gameObject);

            var parking = Child(holder, "ParkingController");
            ParkingView parkingView = parking.gameObject.AddComponent<ParkingView>();
            SetField(parking.gameObject.AddComponent<ParkingController>(), "_view", parkingView);
            prefabs.Add(parking.gameObject);

            // The car and customer templates come from the shared builders, so their structure
            // matches what other callers of those builders get.
            prefabs.Add(CarPrefab<CarView>(holder, "CarView").gameObject);
            prefabs.Add(PeoplePrefab<PeopleView>(holder, "PeopleView").gameObject);

            var feedback = Child(holder, "MoneyFeedback");
            // Unlike the UI labels, this label is a world-space TextMeshPro.
            SetField(feedback.gameObject.AddComponent<MoneyFeedback>(), "_label", Child(feedback, "MoneyFeedbackLabel").gameObject.AddComponent<TextMeshPro>());
            prefabs.Add(feedback.gameObject);

            return prefabs;
        }

        /// <summary>A car: its view and movement (spline, walk controller with a seeker), and the
        /// animated body whose park-in and park-out clips end with the binder's events.</summary>
        internal static T CarPrefab<T>(Transform holder, string name) where T : CarView
        {
            // Builds a car template under holder. Its movement view links a spline mover, a walk
            // controller with a seeker, an animator binder and two mesh filters, and the view of
            // type T is returned.
            var car = Child(holder, name);
            T view = car.gameObject.AddComponent<T>();
            CarMovementView movement = car.gameObject.AddComponent<CarMovementView>();
            SetField(view, "_movementView", movement);
            SetField(movement, "_movable", car.gameObject.AddComponent<Zaltanix.IdleMarket.Behaviours.SplineMovable>());
            UnitWalkController walk = car.gameObject.AddComponent<UnitWalkController>();
            SetField(walk, "_seeker", car.gameObject.AddComponent<Pathfinding.Seeker>());
            // Sets the walk controller's speedForPath value to 10.
            walk.speedForPath = 10f;
            SetField(movement, "_unitWalkController", walk);
            var body = Child(car, "Body");
            Animator animator = body.gameObject.AddComponent<Animator>();
            // Each state is a one-second clip whose end calls the named function, which the binder
            // on the same Body object receives.
            animator.states["ParkIn"] = new AnimationClip { name = "ParkIn", length = 1f, endEventFunction = "FinishParkIn" };
            animator.states["ParkOut"] = new AnimationClip { name = "ParkOut", length = 1f, endEventFunction = "FinishParkOut" };
            CarAnimatorBinder binder = body.gameObject.AddComponent<CarAnimatorBinder>();
            binder.Animator = animator;
            SetField(movement, "_animatorBinder", binder);
            SetField(movement, "_bodyMeshFilter", body.gameObject.AddComponent<MeshFilter>());
            SetField(movement, "_wheelsMeshFilter", Child(body, "Wheels").gameObject.AddComponent<MeshFilter>());
            // One visual setup pairs an empty body mesh with an empty wheels mesh for the two mesh
            // filters.
            SetField(movement, "_visuals", new[] { new CarMovementView.VisualSetup { Body = new Mesh(), Wheels = new Mesh() } });
            return view;
        }

        /// <summary>A customer: the view, the walking man (walk controller with a seeker, idle and
        /// walk clips, a mesh) and the pay effects.</summary>
        internal static T PeoplePrefab<T>(Transform holder, string name) where T : PeopleView
        {
            // Builds a customer template under holder with the walking Man on a "Man" child, and
            // returns the view of type T.
            var person = Child(holder, name);
            T view = person.gameObject.AddComponent<T>();
            var manObject = Child(person, "Man");
            Man man = manObject.gameObject.AddComponent<Man>();
            UnitWalkController walk = manObject.gameObject.AddComponent<UnitWalkController>();
            SetField(walk, "_seeker", manObject.gameObject.AddComponent<Pathfinding.Seeker>());
            SetField(man, "_walkController", walk);
            Animation animation = manObject.gameObject.AddComponent<Animation>();
            var idle = new AnimationClip { name = "Idle", length = 1f };
            var walkClip = new AnimationClip { name = "Walk", length = 1f };
            // Clips are added under their own names, so the animation can play them by "Idle" and
            // "Walk".
            animation.AddClip(idle, idle.name);
            animation.AddClip(walkClip, walkClip.name);
            SetField(man, "_animation", animation);
            SetField(man, "_idleClip", idle);
            SetField(man, "_walkClip", walkClip);
            SetField(man, "_meshFilter", manObject.gameObject.AddComponent<MeshFilter>());
            SetField(man, "_visualMeshes", new[] { new Mesh() });
            SetField(view, "_man", man);
            SetField(view, "_visualMan", manObject);
            // Each effect gets a child named without the underscore, for example "payFx", holding
            // a ParticleSystem.
            foreach (string fx in new[] { "_payFx", "_angryFx", "_angryOfWaitingFx", "_sickFx", "_respawnFromCabinFx" })
            {
                SetField(view, fx, Child(person, fx.TrimStart('_')).gameObject.AddComponent<ParticleSystem>());
            }
            // The customer has one pay sound, an empty clip, and its own AudioSource.
            SetField(view, "_paySounds", new[] { new AudioClip() });
            SetField(view, "_audio", person.gameObject.AddComponent<AudioSource>());
            return view;
        }

        /// <summary>
        /// The market and parking art the views load by path: the market of each level with its
        /// visual model (an exit, the waiting boxes, one place per zone), the parking with its
        /// paths and lanes of slots.
        /// </summary>
        private static void RegisterArt(Zaltanix.IdleMarket.Model.MarketGameStaticModel data)
        {
            // Market art is registered for levels 1 to 3 and parking art for levels 0 to 3, each
            // under the unprefixed path.
            for (int level = 1; level <= 3; level++)
            {
                string path = ResourcesUtils.GenerateMarketPrefabPath(string.Empty, level);
                // path is declared inside the loop, so each lambda keeps its own level's path.
                // Each call builds a new object.
                Resources.registered[path] = () => MarketArt(path);
            }
            for (int level = 0; level <= 3; level++)
            {
                string path = ResourcesUtils.GenerateParkingPrefabPath(string.Empty, level);
                Resources.registered[path] = () => ParkingArt(path);
            }
            // Each later evolution's art under its prefix (the data's prefab_prefix): the first
            // evolution's art as the other parts complete it, under the prefixed name.
            for (int evolution = 1; evolution < data.EvolutionCounts; evolution++)
            {
                string prefix = data.GetMarketEvolutionFor(evolution).prefabPrefix;
                // An empty prefix would give the unprefixed path itself, replacing its factory
                // with an alias that calls itself.
                if (string.IsNullOrEmpty(prefix)) continue;
                for (int level = 0; level <= 3; level++)
                {
                    // Market aliases cover levels 0 to 3, while unprefixed market art is
                    // registered here only for 1 to 3, so the level-0 alias returns null unless
                    // another part registers that path.
                    Alias(ResourcesUtils.GenerateMarketPrefabPath(prefix, level), ResourcesUtils.GenerateMarketPrefabPath(string.Empty, level));
                    Alias(ResourcesUtils.GenerateParkingPrefabPath(prefix, level), ResourcesUtils.GenerateParkingPrefabPath(string.Empty, level));
                }
            }
        }

        /// <summary>
        /// Registers a factory under path that calls the factory registered under of and renames
        /// its result. The lookup of "of" happens when the alias is called, so a later registration
        /// of "of" is used.
        /// </summary>
        private static void Alias(string path, string of)
        {
            Resources.registered[path] = () =>
            {
                // With no entry for "of", the alias returns null instead of throwing.
                if (!Resources.registered.ContainsKey(of)) return null;
                var art = (GameObject)Resources.registered[of]();
                // The copy is named after the last segment of its own path, so a prefixed load
                // gets the prefixed name.
                art.name = System.IO.Path.GetFileName(path);
                return art;
            };
        }

        /// <summary>
        /// Each zone gets a place child named zone plus "Place", stored in the model's
        /// zone2Transform under the zone name.
        /// </summary>
        private static readonly string[] Zones = { "FRUIT", "BAKERY", "MEAT", "CHECKOUT1", "CHECKOUT2", "PARKING" };

        private static GameObject MarketArt(string path)
        {
            var art = Prefab(path);
            MarketVisualModel model = art.AddComponent<MarketVisualModel>();
            model.exit = Child(art.transform, "Exit");
            model.waitZone = Child(art.transform, "WaitZone").gameObject.AddComponent<BoxCollider>();
            model.waitZone.size = new Vector3(4, 1, 4);
            model.checkoutWaitZone = Child(art.transform, "CheckoutWaitZone").gameObject.AddComponent<BoxCollider>();
            // The checkout wait box is half as deep on z as the general wait box.
            model.checkoutWaitZone.size = new Vector3(4, 1, 2);
            model.generalManager = Child(art.transform, "GeneralManager");
            var alert = Child(model.generalManager, "ManagerNotification");
            model.managerNotification = alert.gameObject.AddComponent<WorldNotificationAlert>();
            SetField(model.managerNotification, "_animator", alert.gameObject.AddComponent<Animator>());
            // Places start at x = -10 and step by 4, so the six zones sit at -10, -6, -2, 2, 6 and
            // 10, all at z = 5.
            float x = -10;
            foreach (string zone in Zones)
            {
                Transform place = Child(art.transform, zone + "Place");
                place.localPosition = new Vector3(x, 0, 5);
                x += 4;
                model.zone2Transform[zone] = place;
            }
            return art;
        }

        private static GameObject ParkingArt(string path)
        {
            var art = Prefab(path);
            ParkingVisualModel model = art.AddComponent<ParkingVisualModel>();
            // Cars spawn at x = -30, follow two entry points, and leave through two exit points
            // toward a despawn at x = 30.
            model.CarSpawnPoint = Point(art.transform, "CarSpawn", new Vector3(-30, 0, -20));
            model.EntryPath = new[] { Point(art.transform, "Entry0", new Vector3(-20, 0, -20)), Point(art.transform, "Entry1", new Vector3(-10, 0, -15)) };
            model.CarDespawnPoint = Point(art.transform, "CarDespawn", new Vector3(30, 0, -20));
            model.ExitPath = new[] { Point(art.transform, "Exit0", new Vector3(10, 0, -15)), Point(art.transform, "Exit1", new Vector3(20, 0, -20)) };
            model.BusPoint = Point(art.transform, "Bus", new Vector3(0, 0, -18));
            model.VipPoint = Point(art.transform, "Vip", new Vector3(-5, 0, -12));
            model.VipClientPoint = Point(art.transform, "VipClient", new Vector3(-5, 0, -8));
            model.OnFootEntryPathContainer = Child(art.transform, "OnFootEntry");
            // Both on-foot containers hold a single point at the same local position.
            Point(model.OnFootEntryPathContainer, "OnFootEntry0", new Vector3(0, 0, -5));
            var exit = Child(art.transform, "OnFootExit");
            Point(exit, "OnFootExit0", new Vector3(0, 0, -5));
            model.OnFootExitPathContainers = new[] { exit };
            var usage = Child(art.transform, "ParkingUsage");
            model.UsageDisplayer = usage.gameObject.AddComponent<ParkingUsageDisplayer>();
            SetField(model.UsageDisplayer, "_label", usage.gameObject.AddComponent<TextMeshPro>());
            var lane = Child(art.transform, "Lane0");
            ParkingLane parkingLane = lane.gameObject.AddComponent<ParkingLane>();
            parkingLane.InPoint = Point(lane, "LaneIn", new Vector3(-10, 0, -12));
            parkingLane.OutPoint = Point(lane, "LaneOut", new Vector3(10, 0, -12));
            // One lane with six slots at x = -8 + 3i, which is -8, -5, -2, 1, 4 and 7. Each slot
            // has an In point 2 units toward -z and a Parked point at its own origin.
            for (int i = 0; i < 6; i++)
            {
                var slot = Point(lane, "Slot" + i, new Vector3(-8 + i * 3, 0, -10));
                ParkingSlot parkingSlot = slot.gameObject.AddComponent<ParkingSlot>();
                parkingSlot.InPoint = Point(slot, "In", new Vector3(0, 0, -2));
                parkingSlot.ParkedPoint = Point(slot, "Parked", Vector3.zero);
            }
            return art;
        }

        private static GameObject Prefab(string path)
        {
            // Each call makes a new inactive root object "Art", not parented under the scene root,
            // so the returned art stays inactive in the hierarchy.
            var holder = new GameObject("Art");
            holder.SetActive(false);
            // The art object takes the file-name part of the path, the text after the last
            // separator.
            var art = Child(holder.transform, System.IO.Path.GetFileName(path)).gameObject;
            return art;
        }

        /// <summary>
        /// The position is local, so points under a lane or slot move with that parent.
        /// </summary>
        private static Transform Point(Transform parent, string name, Vector3 position)
        {
            Transform t = Child(parent, name);
            t.localPosition = position;
            return t;
        }

        /// <summary>
        /// Passing false keeps the new object at its parent's origin with no local offset.
        /// </summary>
        private static Transform Child(Transform parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go.transform;
        }

        /// <summary>
        /// Gives each unset serialized component (or asset) field of the component an object of
        /// its own under it, as a scene's prefab wires its children; components listed in
        /// nested are filled the same way.
        /// </summary>
        private static void Fill(Component component, params Type[] nested)
        {
            // Walks from the concrete type up to MonoBehaviour, so Unity's own base fields are
            // never filled. DeclaredOnly on each step means every field is visited once.
            for (Type type = component.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (FieldInfo info in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    // Only fields Unity would serialize are filled: public ones or those marked
                    // SerializeField.
                    if (!info.IsPublic && info.GetCustomAttribute<SerializeField>() == null) continue;
                    // A field already holding a Unity object is left as it is, for example
                    // _worldCamera set before the call. Non-Unity values pass this check and are
                    // tested further down.
                    if (info.GetValue(component) as UnityEngine.Object != null) continue;
                    Type fieldType = info.FieldType;
                    // Abstract component types are skipped because AddComponent needs a concrete
                    // type.
                    if (typeof(Component).IsAssignableFrom(fieldType) && !fieldType.IsAbstract)
                    {
                        // The child is named after the owning type plus the field, so a field
                        // named _canvas on TutorialsController gets a child
                        // "TutorialsController_canvas".
                        Transform child = Child(component.transform, component.GetType().Name + info.Name);
                        Component value = child.gameObject.AddComponent(fieldType);
                        info.SetValue(component, value);
                        // Recursion happens only when the field's exact type is in nested. Their
                        // own fields then get children named after that nested type.
                        if (Array.IndexOf(nested, fieldType) >= 0) Fill(value, nested);
                    }
                    else if (typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(fieldType) && info.GetValue(component) == null)
                    {
                        // An event field is created only when it is null, so an event that already
                        // has listeners is kept.
                        info.SetValue(component, Activator.CreateInstance(fieldType));
                    }
                    else if (fieldType == typeof(Sprite) || fieldType == typeof(AudioClip) || fieldType == typeof(Mesh))
                    {
                        // Sprite, AudioClip and Mesh fields get a new empty instance.
                        info.SetValue(component, Activator.CreateInstance(fieldType));
                    }
                }
            }
        }

        /// <summary>
        /// Writes the named field on target. It searches from the runtime type up through base
        /// types, so private fields of base classes are found, and the first, most derived match
        /// wins.
        /// </summary>
        private static void SetField(object target, string field, object value)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (info != null)
                {
                    info.SetValue(target, value);
                    return;
                }
            }
            // Reached only when no type in the chain declares the name, so a misspelled or renamed
            // field fails here during the build.
            throw new MissingFieldException(target.GetType().Name, field);
        }
    }
}
