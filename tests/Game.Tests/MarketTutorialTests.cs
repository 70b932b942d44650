/*
 * Each test boots the game and resolves the market scene's TutorialSystem. It then either runs a
 * tutorial through real play, or swaps a PlayMaker FSM's states for a small test graph built from
 * the tutorial actions, starts that tutorial and checks what the actions drive: money, input
 * filter, camera lock, pointers, dialog and main menu. ProgressCalls counts the progress requests
 * the local server has received, so a test compares the count before and after a step.
 */
using System.Collections.Generic;
using System.Linq;
using HutongGames.PlayMaker;
using Player;
using UnityEngine;
using Xunit;
using Zaltanix.IdleMarket;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Tutorial;
using Zaltanix.IdleMarket.Utils;
using zaltanix.input;

namespace Game.Tests
{
    /// <summary>The market's tutorials (TutorialSystem, TutorialsController, their PlayMaker actions) in the Player's market.</summary>
    public class MarketTutorialTests
    {
        /// <summary>
        /// Unlike the other helpers, this one does not wait for the market model; it hands back the
        /// tutorial system from the market scene's container.
        /// </summary>
        private static GameHost Market(out GameplaySystem gameplay, out TutorialSystem tutorials)
        {
            GameHost host = GameHost.Start();
            Assert.True(host.WaitUntil(() => host.MarketEntered, 30f));
            gameplay = host.Find<GameplaySystem>();
            tutorials = host.SceneContainer(GameHost.MarketSceneName).Resolve<TutorialSystem>();
            return host;
        }

        private static int ProgressCalls(GameHost host)
        {
            // Half a second lets pending requests reach the local server; the count is taken under
            // a lock on its received list.
            host.Wait(0.5f);
            lock (ServerPart.LocalServer.Received) return ServerPart.LocalServer.Received.Count(c => c.Contains("Progress/Set"));
        }

        [Fact]
        public void ANewGameStartsTheFirstTutorialWhichTheFirstShopFinishesAndWhichNeverStartsAgain()
        {
            using GameHost host = Market(out GameplaySystem gameplay, out TutorialSystem tutorials);
            TutorialsController controller = tutorials.Controller;
            Assert.Equal(ETutorial.Basic, controller.CurrentTutorial);
            Assert.Equal("BuildShop", controller.CurrentController.ActiveStateName);
            // The Basic preference holds 1 once the tutorial starts; completing step 2 later sets
            // it to 2.
            Assert.Equal(1, PlayerPrefs.GetInt("Basic"));
            // The FSM's variables hold the scene's objects.
            Assert.Same(gameplay.MarketSystem.View.GeneralManager, controller.GetSceneObjectReference("GENERAL_MANAGER"));
            Assert.NotNull(controller.GetSceneObjectReference("CHECKOUT"));

            // The shop built reaches the FSM through TutorialEvents; the chain runs to its end.
            gameplay.GetMarketModel().money = 1e9;
            Assert.True(gameplay.MarketSystem.LevelUpGenerator("FRUIT"));
            // Building the first shop runs the chain from Basic through MoneyVans within 3 s.
            // After that nothing plays and Basic is not offered again.
            Assert.True(host.WaitUntil(() => tutorials.IsCompleted(ETutorial.MoneyVans), 3f));
            Assert.True(tutorials.IsCompleted(ETutorial.Basic));
            Assert.False(controller.IsPlayingAnyTutorial);
            Assert.False(tutorials.ShouldStartTutorial(ETutorial.Basic));
        }

        [Fact]
        public void CompletingTheLastStepTwiceSendsCallProgressSetOnce()
        {
            using GameHost host = Market(out GameplaySystem gameplay, out TutorialSystem tutorials);
            int before = ProgressCalls(host);
            tutorials.CompleteStep(ETutorial.Basic, 2);
            // The repeated completion of step 2 must not send a second Progress/Set request.
            tutorials.CompleteStep(ETutorial.Basic, 2);
            Assert.Equal(before + 1, ProgressCalls(host));
            Assert.True(tutorials.IsCompleted(ETutorial.Basic));
            Assert.Equal(2, PlayerPrefs.GetInt("Basic"));
        }

        [Fact]
        public void AStartedTutorialsBakeryVariableHoldsTheBuiltBakery()
        {
            using GameHost host = Market(out GameplaySystem gameplay, out TutorialSystem tutorials);
            // Enough money that the bakery build is not refused.
            gameplay.GetMarketModel().money = 1e12;
            Assert.True(gameplay.MarketSystem.LevelUpGenerator("BAKERY"));
            // The bakery is built before the tutorial starts, so its BAKERY_SHOP variable is
            // filled from the existing shop.
            tutorials.StartTutorial(ETutorial.BuildBackery);
            Assert.Same(gameplay.MarketSystem.FindController("BAKERY").View.VisualElement,
                tutorials.Controller.GetSceneObjectReference("BAKERY_SHOP"));
        }

        [Fact]
        public void TutorialActionsRunFromTheirFsmStates()
        {
            using GameHost host = Market(out GameplaySystem gameplay, out TutorialSystem tutorials);
            MarketModel model = gameplay.GetMarketModel();
            // Below the action's 500, so EnsureMinimumMoney has to top it up to exactly 500.
            model.money = 320;
            var fsm = tutorials.Controller.GetComponentsInChildren<PlayMakerFSM>(true).Single(f => f.name == "UpgradeCheckoutTutorial");
            FsmGameObject van = fsm.FsmVariables.GetFsmGameObject("MONEY_VAN");
            // The tutorial's own states are replaced by a two-state graph: Money runs its actions
            // and finishes into Dialog through the FINISHED event.
            var money = new FsmState("Money", new EnsureMinimumMoney { Money = 500 }, new SpawnMoneyVanParked { VanReferenceOutput = van }, new PauseSystems())
            {
                Transitions = new[] { new FsmTransition(Fsm.FinishedEvent, "Dialog") },
            };
            var dialog = new FsmState("Dialog", new ShowDialog { MessageKey = "k", MessageSheet = "s", HideOnExit = false, UnlockInputOnExit = true, UnlockCameraOnExit = true });
            fsm.Fsm.States = new[] { money, dialog };

            host.Wait(1f); // the controller's start hides the dialog (an animation)
            tutorials.StartTutorial(ETutorial.UpgradeCheckout);
            host.Wait(1f);
            Assert.Equal(500, model.money);
            // SpawnMoneyVanParked stores the van in MONEY_VAN, and the van it parks must accept
            // taps.
            Assert.True(van.Value.GetComponentInParent<Zaltanix.IdleMarket.Parking.MoneyVans.MoneyVanView>().IsInteractable);
            float elapsed = model.elapsedTime;
            host.Wait(0.5f);
            // PauseSystems stops the market clock, so half a second adds nothing to elapsed time.
            Assert.Equal(elapsed, model.elapsedTime);
            Assert.Equal("Dialog", fsm.ActiveStateName);
            // While the dialog shows, input is filtered to the tutorial background button and the
            // camera is locked.
            Assert.Equal("TutorialBackgroundButton", host.Container.Resolve<FilteredInputModule>().clickableObject);
            Assert.True(tutorials.Controller.IsCameraLocked);
            Assert.True(tutorials.Controller.GetComponentInChildren<TutorialDialog>(true).IsVisible);

            // The line read, a tap on the dialog dismisses it: input and camera are free again.
            host.Wait(1f);
            // A fresh button outside the filter's target, created only to be tapped.
            new GameObject("OtherButton").AddComponent<UnityEngine.UI.Button>();
            // Any other button is refused by the input filter until the background is tapped.
            Assert.False(host.Click("OtherButton"));
            Assert.True(host.Click("TutorialBackgroundButton"));
            Assert.Null(host.Container.Resolve<FilteredInputModule>().clickableObject);
            Assert.False(tutorials.Controller.IsCameraLocked);
        }

        [Fact]
        public void TutorialActionsSpawnACarPointAndMoveTheCamera()
        {
            using GameHost host = Market(out GameplaySystem gameplay, out TutorialSystem tutorials);
            var fsm = tutorials.Controller.GetComponentsInChildren<PlayMakerFSM>(true).Single(f => f.name == "UpgradeParkingTutorial");
            FsmGameObject car = fsm.FsmVariables.GetFsmGameObject("Car"), manager = fsm.FsmVariables.GetFsmGameObject("CHECKOUT");
            // SpawnCar writes the spawned car into the FSM's Car variable, and the camera locks on
            // the CHECKOUT object.
            var spawn = new FsmState("Car", new SpawnCar { SpawnedCar = car }, new LockCameraOnElement { SceneObject = manager },
                new ShowUiPointerOverElement { ElementName = "TutorialLauncher", Offset = Vector2.zero })
            {
                // Car finishes into World by itself; World waits for a NEXT event to reach
                // Release.
                Transitions = new[] { new FsmTransition(Fsm.FinishedEvent, "World") },
            };
            var world = new FsmState("World", new ShowWorldPointerOverElement { SceneElement = manager, Offset = Vector3.up },
                new MoveCameraOverElement { SceneObject = manager, Duration = 0.5f })
            {
                Transitions = new[] { new FsmTransition("NEXT", "Release") },
            };
            var release = new FsmState("Release", new UnlockCameraFromSceneElement(), new HideUiPointer(), new HideWorldPointer());
            fsm.Fsm.States = new[] { spawn, world, release };

            host.Wait(1f); // the controller's start hides the pointer a second later
            tutorials.StartTutorial(ETutorial.UpgradeParking);
            host.Wait(1f);
            // After a second the graph sits in World: the car is spawned, the camera is locked on
            // the CHECKOUT object, and both pointers are on.
            Assert.Equal("World", fsm.ActiveStateName);
            Assert.NotNull(car.Value);
            var camera = host.Find<CameraMovementController>();
            Assert.Same(manager.Value, camera.LockedElement);
            Assert.True(tutorials.Controller.GetComponentInChildren<TutorialPointer>(true).gameObject.activeSelf);
            Assert.True(tutorials.Controller.GetComponentInChildren<TutorialWorldPointer>(true).gameObject.activeSelf);

            fsm.SendEvent("NEXT");
            // Release frees the camera and hides both pointers; 1.5 s covers the hides.
            host.Wait(1.5f);
            Assert.False(camera.IsLocked);
            Assert.False(tutorials.Controller.GetComponentInChildren<TutorialPointer>(true).gameObject.activeSelf);
            Assert.False(tutorials.Controller.GetComponentInChildren<TutorialWorldPointer>(true).gameObject.activeSelf);

            // Shown again within the second a hide takes, the pointer stays on.
            tutorials.HideUiPointer();
            tutorials.Controller.ShowUiPointer(GameObject.Find("TutorialLauncher"), Vector2.zero);
            host.Wait(1.5f);
            Assert.True(tutorials.Controller.GetComponentInChildren<TutorialPointer>(true).gameObject.activeSelf);
        }

        [Fact]
        public void StartingATutorialWhoseFsmStillRunsRestartsItsGraph()
        {
            using GameHost host = Market(out GameplaySystem gameplay, out TutorialSystem tutorials);
            TutorialsController controller = tutorials.Controller;
            var fsm = controller.GetComponentsInChildren<PlayMakerFSM>(true).Single(f => f.name == "UpgradeShopTutorial");
            // A graph whose second state is reached only by GO makes a restart visible as a return
            // to A.
            fsm.Fsm.States = new[] { new FsmState("A") { Transitions = new[] { new FsmTransition("GO", "B") } }, new FsmState("B") };
            // Started on the controller directly; a tenth of a second lets the graph enter A
            // before GO is sent.
            controller.StartTutorial(ETutorial.UpgradeShop);
            host.Wait(0.1f);
            fsm.SendEvent("GO");
            // Finishing another tutorial by its id clears the current one but leaves its FSM running.
            controller.FinishTutorial(ETutorial.Evolution);
            // The FSM is still in B here, so reaching A after the second start shows the graph was
            // restarted.
            Assert.Equal("B", fsm.ActiveStateName);

            controller.StartTutorial(ETutorial.UpgradeShop);
            host.Wait(0.1f);
            Assert.Equal("A", fsm.ActiveStateName);
            Assert.Equal(ETutorial.UpgradeShop, controller.CurrentTutorial);
        }

        [Fact]
        public void MainMenuActionsHideAndShowTheMainMenu()
        {
            using GameHost host = Market(out GameplaySystem gameplay, out TutorialSystem tutorials);
            // A second's wait lets the main menu show before it is checked.
            host.Wait(1f);
            var menu = gameplay.UiSystem.GetMainMenu();
            Assert.True(menu.IsVisible);
            var fsm = tutorials.Controller.GetComponentsInChildren<PlayMakerFSM>(true).Single(f => f.name == "EvolutionTutorial");
            // Hide disables and hides the menu; NEXT leads to Show, which enables and shows it
            // again.
            var hide = new FsmState("Hide", new Zaltanix.IdleMarket.UI.DisableMainMenu(), new Zaltanix.IdleMarket.UI.HideMainMenu())
            {
                Transitions = new[] { new FsmTransition("NEXT", "Show") },
            };
            fsm.Fsm.States = new[] { hide, new FsmState("Show", new Zaltanix.IdleMarket.UI.EnableMainMenu(), new Zaltanix.IdleMarket.UI.ShowMainMenu()) };

            tutorials.StartTutorial(ETutorial.Evolution);
            host.Wait(0.5f);
            Assert.False(menu.IsVisible);
            // Disabling turns off the CanvasGroup's interactable flag, which is checked apart from
            // visibility.
            Assert.False(menu.GetComponent<CanvasGroup>().interactable);

            fsm.SendEvent("NEXT");
            host.Wait(0.5f);
            Assert.True(menu.IsVisible);
            Assert.True(menu.GetComponent<CanvasGroup>().interactable);
        }
    }
}
