/*
 * Tests tutorials built as PlayMaker FSMs. Boot waits until the market is entered, then wraps the
 * host container in a child DiContainer whose analytics binding records every event sent. Tutorial
 * builds a disabled FSM and a TutorialController on a new GameObject and injects them. InitTask
 * puts that tutorial into a one-task TaskManager that runs TaskInitTutorial, so a test can either
 * start it as a scene's task graph would or call Enable directly. Progress is written through the
 * local player's model, and ProgressCalls counts Progress/Set commands on the local server.
 */
using System.Collections.Generic;
using System.Linq;
using HutongGames.PlayMaker;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zaltanix.Core.Analytics;
using Zaltanix.Core.Game.Base.Model.Progress;
using zaltanix.corebase.user;
using zaltanix.input;
using zaltanix.taskmanager;
using zaltanix.tutorial;
using zaltanix.tutorial.actions;
using Zenject;

namespace Game.Tests
{
    public class TutorialTests
    {
        /// <summary>Records what the game reports to analytics.</summary>
        private class Analytics : IAnalyticsProvider
        {
            public readonly List<IEvent> Sent = new List<IEvent>();
            public void Initialize() { }
            public void SetUserId(string userId) { }
            public void SetCurrencyCode(string currencyCode) { }
            public void Pause() { }
            public void Resume() { }
            /// <summary>
            /// Every event counts as sent successfully and is kept in order in Sent.
            /// </summary>
            public bool SendEvent(IEvent analyticsEvent) { Sent.Add(analyticsEvent); return true; }
        }

        /// <summary>A graph's resumable step that is ready to resume (as a game's own step would decide).</summary>
        private class ReadyStep : ResumableTutorialStep
        {
            /// <summary>
            /// Always reports itself ready, so the tutorial resumes at this step.
            /// </summary>
            public override bool ShouldResume() { return true; }
        }

        private class SkippableStep : ReadyStep
        {
            public bool skipped;
            /// <summary>
            /// Records the call instead of skipping anything, so a test can check which steps were
            /// skipped.
            /// </summary>
            public override void SkipTutorialStep() { skipped = true; }
        }

        private class Setup
        {
            public GameHost Host;
            public DiContainer Container;
            public Analytics Analytics = new Analytics();
            public Zaltanix.Game.GameDynamicModel Model;
            public UserModel User;
        }

        private static Setup Boot()
        {
            var s = new Setup { Host = GameHost.Start() };
            Assert.True(s.Host.WaitUntil(() => s.Host.MarketEntered, 30f));
            // The child container keeps every host binding but replaces IAnalyticsProvider, so
            // only objects injected through it report to the recording Analytics.
            s.Container = new DiContainer(s.Host.Container);
            s.Container.Bind<IAnalyticsProvider>().FromInstance(s.Analytics);
            s.Model = s.Container.Resolve<Zaltanix.Game.GameDynamicModel>("localplayer");
            s.User = s.Container.Resolve<UserModel>("localplayer");
            return s;
        }

        /// <summary>
        /// Without onFinished the state has no transitions; otherwise Fsm.FinishedEvent leads to
        /// the named state.
        /// </summary>
        private static FsmState State(string name, string onFinished, params FsmStateAction[] actions)
        {
            var state = new FsmState(name, actions);
            if (onFinished != null) state.Transitions = new[] { new FsmTransition(Fsm.FinishedEvent, onFinished) };
            return state;
        }

        /// <summary>A tutorial object as a scene holds it: the FSM (disabled until enabled) and its controller.</summary>
        private static TutorialController Tutorial(Setup s, params FsmState[] states)
        {
            var go = new GameObject("Tutorial");
            var fsm = go.AddComponent<PlayMakerFSM>();
            // The FSM starts disabled so it runs only once the controller enables it.
            fsm.enabled = false;
            fsm.Fsm.States = states;
            var tutorial = go.AddComponent<TutorialController>();
            tutorial.fsm = fsm;
            // With the id "intro", progress is stored under "tutorial_intro" and tracking under
            // "tutorial_track_intro", as the tests below use.
            tutorial.tutorialId = "intro";
            // Injecting through the child container gives the controller the recording analytics.
            s.Container.InjectGameObject(go);
            return tutorial;
        }

        private static TaskManager InitTask(Setup s, TutorialController tutorial)
        {
            // The spec's Setup hands the tutorial to the task when it is created.
            var manager = GameHost.BuildTaskManager(new GameObject("Tasks").transform, "Tasks", new List<TaskSpec>
            {
                new TaskSpec("TaskInitTutorial", typeof(TaskInitTutorial)) { Setup = t => ((TaskInitTutorial)t).tutorial = tutorial },
            });
            s.Container.InjectGameObject(manager.gameObject);
            return manager;
        }

        private static int ProgressCalls(GameHost host)
        {
            // Waits half a second so pending server commands arrive, then counts Progress/Set
            // commands under the list's lock, which guards against appends made while counting.
            host.Wait(0.5f);
            lock (ServerPart.LocalServer.Received) return ServerPart.LocalServer.Received.Count(c => c.Contains("Progress/Set"));
        }

        [Fact]
        public void TaskInitTutorialRunsTheTutorialFromItsReadyStepUntilTheFilteredTapFinishesIt()
        {
            Setup s = Boot();
            using GameHost host = s.Host;
            new GameObject("OkButton").AddComponent<Button>();
            new GameObject("OtherButton").AddComponent<Button>();
            // Only OkButton is clickable while the filter is active, and no object is clickable
            // without a callback.
            var filter = new FilterInput { clickableObject = "OkButton", clickableWithoutCallbackObjects = new FsmString[0] };
            var wait = State("WaitTap", null, filter);
            // A handled touch moves WaitTap to End, where FinishTutorialOLD ends the tutorial.
            wait.Transitions = new[] { new FsmTransition("OnTouchHandled", "End") };
            TutorialController tutorial = Tutorial(s,
                State("Start", "Step"),
                State("Step", "WaitTap", new ReadyStep { tutorialStep = 1 }),
                wait,
                State("End", null, new FinishTutorialOLD()));
            TaskManager manager = InitTask(s, tutorial);

            manager.StartTasks();
            host.Wait(0.2f);
            // After 0.2 seconds the FSM has passed the ready step and waits for a tap, and the
            // user is marked as running a tutorial.
            Assert.Equal("WaitTap", tutorial.fsm.ActiveStateName);
            Assert.True(s.User.isTutorialRunning);
            // The filter blocks the tap on OtherButton, so the task stays incomplete.
            Assert.False(host.Click("OtherButton"));
            Assert.False(manager.taskContainer.GetComponentInChildren<TaskInitTutorial>().completed);

            // The allowed tap finishes the tutorial: the task completes, the FSM is disabled, the
            // input filter is turned off and exactly one completion event is sent.
            Assert.True(host.Click("OkButton"));
            Assert.True(host.WaitUntil(() => manager.taskContainer.GetComponentInChildren<TaskInitTutorial>().completed, 2f));
            Assert.False(s.User.isTutorialRunning);
            Assert.False(tutorial.fsm.enabled);
            Assert.False(s.Container.Resolve<FilteredInputModule>().isFilterEnabled);
            Assert.Single(s.Analytics.Sent.OfType<TutorialCompletionEvent>());
        }

        [Fact]
        public void ACompletedTutorialNeverStartsAgain()
        {
            Setup s = Boot();
            using GameHost host = s.Host;
            // Progress stored at the completed level makes the task complete at once, without the
            // tutorial running or entering any state.
            s.Model.SetProgress("tutorial_intro", new ProgressDynamicModel { id = "tutorial_intro", currentLevel = TutorialController.COMPLETED_PROGRESS_LEVEL });
            TutorialController tutorial = Tutorial(s, State("Step", null, new ReadyStep { tutorialStep = 1 }));
            TaskManager manager = InitTask(s, tutorial);

            manager.StartTasks();
            host.Wait(0.2f);
            Assert.True(manager.taskContainer.GetComponentInChildren<TaskInitTutorial>().completed);
            Assert.False(tutorial.isRunning);
            Assert.Null(tutorial.fsm.ActiveStateName);
        }

        [Fact]
        public void ATutorialWithNoReadyStepIsStoredCompletedOnceOnTheServer()
        {
            Setup s = Boot();
            using GameHost host = s.Host;
            int before = ProgressCalls(host);
            // The base ResumableTutorialStep is not ready to resume, so Enable finds no step to
            // resume from.
            TutorialController tutorial = Tutorial(s, State("Step", null, new ResumableTutorialStep { tutorialStep = 1 }));

            tutorial.Enable();
            // Exactly one more Progress/Set command and one completion event show the tutorial was
            // stored as completed once.
            Assert.Equal(before + 1, ProgressCalls(host));
            Assert.Single(s.Analytics.Sent.OfType<TutorialCompletionEvent>());

            // Stored progress rises only; a completed tutorial is never changed.
            s.Model.SetProgress("tutorial_intro", new ProgressDynamicModel { id = "tutorial_intro", currentLevel = 3 });
            // With level 3 stored, 2 is refused and 4 is accepted; once the completed level is
            // stored, even that same level is refused.
            Assert.False(tutorial.SetProgress(2));
            Assert.True(tutorial.SetProgress(4));
            s.Model.SetProgress("tutorial_intro", new ProgressDynamicModel { id = "tutorial_intro", currentLevel = TutorialController.COMPLETED_PROGRESS_LEVEL });
            Assert.False(tutorial.SetProgress(TutorialController.COMPLETED_PROGRESS_LEVEL));
        }

        [Fact]
        public void TrackTutorialStepReportsEachStepNotYetTracked()
        {
            Setup s = Boot();
            using GameHost host = s.Host;
            // Tracking stored at level 2 means steps 1 and 2 were already reported.
            s.Model.SetProgress("tutorial_track_intro", new ProgressDynamicModel { id = "tutorial_track_intro", currentLevel = 2 });
            TutorialController tutorial = Tutorial(s,
                State("Start", null),
                State("Step", "Track", new ReadyStep { tutorialStep = 1 }),
                State("Track", null, new TrackTutorialStep { tutorialStep = 5 }));

            tutorial.Enable();
            // Reaching TrackTutorialStep with step 5 reports each step after the stored 2, so 3, 4
            // and 5 are reported, in that order, as design events.
            Assert.Equal(new[] { "3", "4", "5" }, s.Analytics.Sent.OfType<DesignEvent>().Select(e => e.Name).ToArray());
        }

        [Fact]
        public void TaskStopAllTutorialsStopsTheRunningTutorial()
        {
            Setup s = Boot();
            using GameHost host = s.Host;
            TutorialController tutorial = Tutorial(s, State("Step", null, new ReadyStep { tutorialStep = 1 }));
            InitTask(s, tutorial).StartTasks();
            host.Wait(0.2f);
            Assert.True(tutorial.isRunning);
            // The market's own enter graph ran its tutorial slot; its exit graph stops every tutorial.
            var market = host.Kernel.currentScene.sceneController;
            // The market's enter tasks include a TaskInitTutorial that completed with the scene
            // container's "tutorial_market" controller.
            TaskInitTutorial init = market.enterTasks.taskContainer.GetComponentInChildren<TaskInitTutorial>();
            Assert.True(init.completed);
            Assert.Same(init.tutorial, host.SceneContainer(GameHost.MarketSceneName).Resolve<TutorialController>("tutorial_market"));
            TaskStopAllTutorials stop = market.exitTasks.taskContainer.GetComponentInChildren<TaskStopAllTutorials>();

            // Running the market's exit tasks also stops this test's tutorial, which was started
            // outside the market's own graphs.
            market.exitTasks.StartTasks();
            Assert.True(host.WaitUntil(() => stop.completed, 2f));
            Assert.False(tutorial.isRunning);
            Assert.False(s.User.isTutorialRunning);
            Assert.Null(tutorial.fsm.ActiveStateName);
        }
    
        [Fact]
        public void SkipTutorialSkipsFromTheEarliestReadyStepAndFinishes()
        {
            Setup s = Boot();
            using GameHost host = s.Host;
            // Both steps are always ready and only record being skipped.
            SkippableStep first = new SkippableStep { tutorialStep = 1 }, second = new SkippableStep { tutorialStep = 2 };
            TutorialController tutorial = Tutorial(s,
                State("Start", null), State("First", null, first), State("Second", null, second), State("End", null, new FinishTutorialOLD()));
            tutorial.Enable();

            // SkipTutorial skips both ready steps, starting from the first, and then finishes the
            // tutorial, so it stops running for the controller and for the user.
            tutorial.SkipTutorial();
            Assert.True(first.skipped && second.skipped);
            Assert.False(tutorial.isRunning);
            Assert.False(s.User.isTutorialRunning);

            // With no ready step and no finish action there is nothing to skip or finish.
            TutorialController bare = Tutorial(s, State("Start", null, new ResumableTutorialStep { tutorialStep = 1 }));
            // The test only requires this call to return without throwing.
            bare.SkipTutorial();
        }
    }
}
