/*
 * Boots the Player to the market and checks what the scenes part adds. It maps the local platform
 * bundle into PlayerPrefs, ticks the server clock and restarts the game on long pauses, inactivity
 * or a sync error. It also covers localized scene texts, pooled views, camera swipe and pinch,
 * scene restarts behind the loading screen, decoration scenes and the evolution animation. Two
 * small checks, on EnumBaseType parsing and message bus isolation, close the file. Some tests
 * change static state (PlayerPrefs, Language, Application.systemLanguage) and restore it in
 * finally blocks where they do.
 */
using System.Collections.Generic;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;
using Zaltanix.Kernel;
using Zaltanix.Messaging;
using zaltanix.corebase;
using zaltanix.coreserver.controllers;
using zaltanix.kernel;

namespace Game.Tests
{
    /// <summary>
    /// What ScenesPart joins to the start: the boot's local bundles, the restart triggers, the
    /// server clock's seconds.
    /// </summary>
    public class ScenesTests
    {
        /// <summary>
        /// Shared boot. The caller disposes the returned host.
        /// </summary>
        private static GameHost BootToMarket()
        {
            GameHost host = GameHost.Start();
            Assert.True(host.WaitUntil(() => host.MarketEntered, 30f), "the boot never reached the market");
            return host;
        }

        /// <summary>
        /// A restart counts once the TaskStopKernel in the restart manager's task list has
        /// completed. First throws if that list holds no such task.
        /// </summary>
        private static bool Restarted(GameHost host)
        {
            var restart = host.Container.Resolve<RestartManager>();
            return restart.restartTasks.taskContainer.GetComponentsInChildren<zaltanix.taskmanager.Task>().First(t => t is TaskStopKernel).completed;
        }

        [Fact]
        public void BootMapsTheAssetsOfTheLocalPlatformBundle()
        {
            // Clearing the prefs ensures the checked keys were written by this boot.
            PlayerPrefs.DeleteAll();
            using GameHost host = BootToMarket();
            // The "marketsign" key holds the name of a second key, whose stored value is read
            // next.
            Assert.Equal("market_android", PlayerPrefs.GetString("marketsign", ""));
            Assert.Equal("5c1e6f0a2b3d4e5f60718293a4b5c6d7", PlayerPrefs.GetString("market_android", ""));
        }

        [Fact]
        public void ServerClockSendsASecondElapsedEventEachSecond()
        {
            using GameHost host = BootToMarket();
            var clock = host.Container.Resolve<ServerTimeController>();
            // Counts SecondElapsedEvent notifications during a 3 s wait. Two or three may arrive
            // depending on where the first tick falls.
            int seconds = 0;
            host.Container.Resolve<IMessageBus>().Subscribe<ServerTimeController.SecondElapsedEvent>(e => seconds++);
            System.DateTime before = clock.GetServerTime();
            host.Wait(3f);
            Assert.InRange(seconds, 2, 3);
            // The clock advances by as many whole seconds as events arrived; for example, 3 events
            // match 3 s.
            Assert.Equal(seconds, (int)(clock.GetServerTime() - before).TotalSeconds);
        }

        [Fact]
        public void BackFromTheBackgroundPastTheMaximumRestartsTheGame()
        {
            using GameHost host = BootToMarket();
            // With a 2 s limit, a 1 s pause does not restart the game but a 3 s pause does.
            host.KernelSettings.maxMinimizedDuration = 2;
            Application.SendPause(true);
            host.Wait(1f);
            Application.SendPause(false);
            host.Wait(0.5f);
            // The half-second wait gives the resume handling time to run before the check.
            Assert.False(Restarted(host));

            Application.SendPause(true);
            host.Wait(3f);
            Application.SendPause(false);
            host.Wait(0.5f);
            Assert.True(Restarted(host));
            Assert.True(host.WaitUntil(() => host.MarketEntered, 30f), "the restart never reached the market");
        }

        [Fact]
        public void NoTouchForLongerThanTheInactivityLimitRestartsTheGame()
        {
            using GameHost host = BootToMarket();
            // With a 3 s limit, the touch at 2 s resets the count. 2 s after the touch there is no
            // restart; at 3.5 s after it the game restarts.
            host.KernelSettings.maxInactivityDuration = 3;
            host.Wait(2f);
            Assert.True(host.Click("FRUIT"));   // a touch starts the count again
            host.Wait(2f);
            Assert.False(Restarted(host));
            host.Wait(1.5f);
            Assert.True(Restarted(host));
            Assert.True(host.WaitUntil(() => host.MarketEntered, 30f), "the restart never reached the market");
        }

        [Fact]
        public void SyncErrorRestartsTheGame()
        {
            using GameHost host = BootToMarket();
            // The event goes through the global subscriber rather than the scene bus.
            host.Container.Resolve<IMessageBusGlobalSubscriber>().Notify(new SyncErrorEvent(1));
            host.Wait(0.5f);
            Assert.True(Restarted(host));
        }

        [Fact]
        public void SceneTextsFollowTheLanguage()
        {
            using GameHost host = BootToMarket();
            Assert.True(host.Click("OfficeManagerButton"));
            host.Wait(0.2f);
            TMPro.TMP_Text research = GameObject.Find("FruitTitle").GetComponent<TMPro.TextMeshProUGUI>();
            TMPro.TMP_Text sign = GameObject.Find("MarketSign").GetComponent<TMPro.TextMeshPro>();
            Assert.Equal("Fruit research", research.text);
            Assert.Equal("Corner shop", sign.text);
            // Language is static, so English is restored even if an assertion fails, so that other
            // tests see the default.
            try
            {
                Assert.True(Language.SwitchLanguage(LanguageCode.ES));
                Assert.Equal("Investigación de fruta", research.text);
                Assert.Equal("Tienda de barrio", sign.text);
            }
            finally
            {
                Language.SwitchLanguage(LanguageCode.EN);
            }
        }

        [Fact]
        public void OnADeviceLanguageWithNoTableTheTextsAreTheDefaultLanguages()
        {
            // A device language with no table falls back to English. The static setting is
            // restored afterwards.
            Application.systemLanguage = SystemLanguage.French;
            try
            {
                using GameHost host = BootToMarket();
                Assert.Equal(LanguageCode.EN, Language.CurrentLanguage());
                Assert.Equal("Corner shop", GameObject.Find("MarketSign").GetComponent<TMPro.TextMeshPro>().text);
                Assert.True(host.Click("OfficeManagerButton"));
                host.Wait(0.2f);
                Assert.Equal("Fruit research", GameObject.Find("FruitTitle").GetComponent<TMPro.TextMeshProUGUI>().text);
            }
            finally
            {
                Application.systemLanguage = SystemLanguage.English;
            }
        }

        [Fact]
        public void BootInitializesThePooledViewsByType()
        {
            using GameHost host = BootToMarket();
            var controller = host.Container.Resolve<Zaltanix.Frameworks.MVC.PooledByTypeController>();
            // After the boot, the "user" pool holds one element. Show reuses it, so the count
            // stays at one.
            var pool = controller.FindPool("user");
            Assert.Single(pool.Pool.pooledElements);

            var user = host.Container.Resolve<zaltanix.corebase.user.UserModel>("localplayer");
            var view = (zaltanix.corebase.user.UserView)controller.Show("user", user);
            Assert.Same(user, view.Model);
            Assert.True(view.gameObject.activeSelf);
            Assert.Single(pool.Pool.pooledElements);
            // "chest" has no pool, so Show returns null.
            Assert.Null(controller.Show("chest", user));

            // FreeView deactivates the view's game object.
            Assert.True(controller.FreeView(user));
            Assert.False(view.gameObject.activeSelf);
        }

        [Fact]
        public void SwipeMovesAndPinchZoomsTheWorldCamera()
        {
            using GameHost host = BootToMarket();
            var camera = host.Find<Zaltanix.IdleMarket.Utils.CameraInputHandler>().GetComponent<Camera>();
            Vector3 start = camera.transform.position;
            // A 100 px swipe to the right moves the camera toward lower x and leaves z unchanged
            // to 3 decimals.
            HedgehogTeam.EasyTouch.EasyTouch.Swipe(new Vector2(100, 100), new Vector2(200, 100));
            host.Wait(1f);
            Assert.True(camera.transform.position.x < start.x);
            Assert.Equal(start.z, camera.transform.position.z, 3);

            // A positive pinch brings the orthographic size below 18, and a negative pinch grows
            // it again.
            HedgehogTeam.EasyTouch.EasyTouch.Pinch(50f);
            Assert.True(camera.orthographicSize < 18f);
            float zoomed = camera.orthographicSize;
            HedgehogTeam.EasyTouch.EasyTouch.Pinch(-100f);
            Assert.True(camera.orthographicSize > zoomed);
        }

        [Fact]
        public void SwitchingBetweenNonInitialScenesShowsTheLoadingScreenUntilTheEnterTasksEnd()
        {
            using GameHost host = BootToMarket();
            // The loading screen is hidden at rest and becomes visible as soon as RestartScene
            // starts.
            var loading = host.KernelSettings.defaultLoadingScreen;
            Assert.NotNull(loading);
            Assert.False(loading.gameObject.activeSelf);

            host.Kernel.RestartScene();
            Assert.True(loading.GetComponent<DoozyUI.UIElement>().isVisible);
            Assert.True(host.WaitUntil(() => host.MarketEntered, 30f), "the market was never entered again");
            Assert.False(loading.gameObject.activeSelf);
            // After the restart, the previous scene is the market itself.
            Assert.Equal(GameHost.MarketSceneId, host.Kernel.previousScene.id);

            // A restart asked for while the switch still runs starts the switch again.
            host.Kernel.RestartScene();
            // A second restart during the switch is accepted, and the switch is still running.
            host.Kernel.RestartScene();
            Assert.True(host.Kernel.changingMainScene, "the second restart was refused");
            Assert.True(host.WaitUntil(() => host.MarketEntered, 30f), "the market was never entered after the second restart");
            Assert.False(loading.gameObject.activeSelf);
        }

        [Fact]
        public void MarketEntryLoadsTheEvolutionsDecorationsWithTheirCameraBounds()
        {
            using GameHost host = BootToMarket();
            var market = host.Find<Zaltanix.IdleMarket.Market.MarketSystem>();
            var camera = host.Find<Zaltanix.IdleMarket.Utils.CameraMovementController>();
            // Entering the market loads decorations_0, whose camera bound is named cameraBound1.
            Assert.True(UnityEngine.SceneManagement.SceneManager.GetSceneByName("decorations_0").isLoaded);
            Assert.Equal("cameraBound1", camera.priorityBound1.name);

            // The evolution animation swaps to the new market, whose decorations replace the old ones.
            market.BuyEvolution();
            // Buying an evolution loads decorations_1 and unloads decorations_0.
            Assert.True(host.WaitUntil(() => UnityEngine.SceneManagement.SceneManager.GetSceneByName("decorations_1").isLoaded, 5f));
            Assert.False(UnityEngine.SceneManagement.SceneManager.GetSceneByName("decorations_0").isLoaded);

            var unloaded = new List<string>();
            zaltanix.taskmanager.TaskManager exitTasks = host.Kernel.currentScene.sceneController.exitTasks;
            // Names an unload " on exit" when it happens before the exit tasks complete. Exactly
            // one unload is expected, and it happens during exit.
            UnityEngine.SceneManagement.SceneManager.sceneUnloaded += scene => unloaded.Add(scene.name + (exitTasks.bootCompleted ? "" : " on exit"));
            host.Kernel.RestartScene();
            Assert.True(host.WaitUntil(() => host.MarketEntered && UnityEngine.SceneManagement.SceneManager.GetSceneByName("decorations_1").isLoaded, 30f));
            Assert.Equal(new[] { "decorations_1 on exit" }, unloaded);
            Assert.NotNull(camera.priorityBound2);
        }

        [Fact]
        public void EvolutionAnimationShowsTheNewLevelSwapsVisualsMidwayAndEnds()
        {
            using GameHost host = BootToMarket();
            var animation = host.Find<Zaltanix.IdleMarket.Evolution.EvolutionAnimationController>();
            int changed = 0, finished = 0;
            // Evolution level 1: the name, the multiplier and the mesh are set at once. The
            // finished callback fires within 0.5 s, and the changed callback fires later, by 2.5
            // s.
            animation.StartAnimation(host.Find<Zaltanix.IdleMarket.Market.MarketSystem>(), 1, () => changed++, () => finished++);
            Assert.Equal("Supermarket", GameObject.Find("EvolutionCityName").GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.Equal("x2", GameObject.Find("EvolutionMultiplier").GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.Equal("city_1", GameObject.Find("CityRow0").GetComponent<MeshFilter>().mesh.name);

            host.Wait(0.5f);
            Assert.Equal(1, finished);
            Assert.Equal(0, changed);
            host.Wait(2f);
            Assert.Equal(1, changed);
        }

        [Fact]
        public void EnumBaseParsesNamesIgnoringCaseAndFallsBackToTheDefault()
        {
            // Parsing trims spaces and ignores case. An unknown name gives NONE.
            Assert.Same(ItemCategory.WEAPON, Zaltanix.Lang.EnumBaseType.Parse<ItemCategory>(" weapon "));
            Assert.Same(ItemCategory.NONE, Zaltanix.Lang.EnumBaseType.Parse<ItemCategory>("TAIL"));
            var sorted = new List<ItemCategory> { ItemCategory.NONE, ItemCategory.HEAD, ItemCategory.WEAPON };
            // Sorting puts NONE after HEAD and WEAPON.
            sorted.Sort();
            Assert.Equal(new[] { ItemCategory.HEAD, ItemCategory.WEAPON, ItemCategory.NONE }, sorted);
        }

        /// <summary>
        /// An empty event type used only by the bus test.
        /// </summary>
        private class Ping : IMessageBusEvent { }

        [Fact]
        public void BusDropsAHandlerThatThrowsAndStillRunsTheOthers()
        {
            using GameHost host = GameHost.Start();
            var bus = host.Container.Resolve<IMessageBus>();
            int failing = 0, other = 0;
            // The throwing handler is dropped after its first throw. Over two notifications it
            // runs once, while the other handler runs twice.
            bus.Subscribe<Ping>(e => { failing++; throw new System.InvalidOperationException(); });
            bus.Subscribe<Ping>(e => other++);
            bus.Notify<Ping>(new Ping());
            bus.Notify<Ping>(new Ping());
            Assert.Equal(1, failing);
            Assert.Equal(2, other);
        }
    }
}
