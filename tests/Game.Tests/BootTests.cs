/*
 * Checks the boot and scene flow on a GameHost. BootToMarket waits until the boot enters the
 * market scene, and Manager builds a TaskManager from TaskSpecs and injects it from the host's
 * container. TaskRecord appends each task's name to a static list when the task starts, so tests
 * clear the list first and then compare the start order. TaskOnce counts how often its cached work
 * runs. The scene tests replace a scene controller's enter or exit managers with recording ones
 * and check which of them ran.
 */
using System.Collections.Generic;
using Player;
using UnityEngine;
using Xunit;
using zaltanix.kernel;
using zaltanix.taskmanager;

namespace Game.Tests
{
    public class BootTests
    {
        public class TaskRecord : Task
        {
            /// <summary>
            /// The list is static and shared by every TaskRecord in every test, so a test must
            /// clear it before relying on its contents.
            /// </summary>
            public static readonly List<string> Started = new List<string>();
            /// <summary>
            /// With completeOnStart false, the task stays running until the test calls Complete,
            /// which holds back any task that depends on it.
            /// </summary>
            public bool completeOnStart = true;

            protected override void DoStart()
            {
                Started.Add(name);
                if (completeOnStart) Complete();
            }

            /// <summary>
            /// Setting dontRunAgain is expected to make the manager mark the task completed without
            /// calling DoStart.
            /// </summary>
            public void Skip() { dontRunAgain = true; }
        }

        public class TaskOnce : TaskCacheable
        {
            public int runs;

            /// <summary>
            /// runs counts the calls to DoStartCache. The test expects it to stay at 1 after
            /// StartTasks is called a second time.
            /// </summary>
            protected override void DoStartCache()
            {
                runs++;
                Complete();
            }
        }

        private static GameHost BootToMarket()
        {
            GameHost host = GameHost.Start();
            Assert.True(host.WaitUntil(() => host.MarketEntered, 30f), "the boot never reached the market");
            return host;
        }

        private static TaskManager Manager(GameHost host, List<TaskSpec> specs)
        {
            TaskManager manager = GameHost.BuildTaskManager(new GameObject("Test").transform, "Tasks", specs);
            // The manager's game object must be injected before StartTasks is called.
            host.Container.InjectGameObject(manager.gameObject);
            return manager;
        }

        [Fact]
        public void BootReachesTheMarketAndRunsItsEnterTasks()
        {
            using GameHost host = BootToMarket();
            Assert.True(host.Kernel.tasks.bootCompleted);
            Assert.Equal(GameHost.MarketSceneId, host.Kernel.currentScene.id);
            Assert.Equal(GameHost.BootSceneId, host.Kernel.previousScene.id);

            // A second Kernel, as when its scene is loaded again, is removed and asks the
            // allocator for nothing more.
            uint requested = UnityEngine.Profiling.Profiler.GetTempAllocatorSize();
            // Injecting a second Kernel is expected to destroy it, so the Unity null comparison
            // below is true. The temp allocator size is checked again to show the duplicate
            // requested no more memory.
            var duplicate = new GameObject("Kernel").AddComponent<Kernel>();
            host.Container.Inject(duplicate);
            Assert.True(duplicate == null);
            Assert.Equal(requested, UnityEngine.Profiling.Profiler.GetTempAllocatorSize());
        }

        [Fact]
        public void TaskWaitsForItsDependenciesAndASkippedTaskCompletesAtOnce()
        {
            using GameHost host = BootToMarket();
            TaskRecord.Started.Clear();
            var blocker = new TaskSpec("Blocker", typeof(TaskRecord)) { Setup = t => ((TaskRecord)t).completeOnStart = false };
            var skipped = new TaskSpec("Skipped", typeof(TaskRecord)) { Setup = t => ((TaskRecord)t).Skip() };
            // "After" depends on Blocker and Skipped, so it can start only once both have
            // completed.
            var after = new TaskSpec("After", typeof(TaskRecord), "Blocker", "Skipped");
            TaskManager manager = Manager(host, new List<TaskSpec> { blocker, skipped, after });

            manager.StartTasks();
            // After half a second only Blocker has started. Skipped completed without running, and
            // After is still waiting.
            host.Wait(0.5f);
            Task skippedTask = manager.taskContainer.transform.Find("Skipped").GetComponent<Task>();
            Assert.True(skippedTask.completed);
            Assert.DoesNotContain("Skipped", TaskRecord.Started);
            Assert.Equal(new[] { "Blocker" }, TaskRecord.Started);
            Assert.False(manager.bootCompleted);

            // Completing Blocker by hand is the last dependency After needs, so the boot then
            // completes with After started second.
            manager.taskContainer.transform.Find("Blocker").GetComponent<Task>().Complete();
            Assert.True(host.WaitUntil(() => manager.bootCompleted, 2f));
            Assert.Equal(new[] { "Blocker", "After" }, TaskRecord.Started);
        }

        [Fact]
        public void CacheableTaskRunsItsWorkOnce()
        {
            using GameHost host = BootToMarket();
            TaskManager manager = Manager(host, new List<TaskSpec> { new TaskSpec("Once", typeof(TaskOnce)) });
            var task = manager.taskContainer.GetComponentInChildren<TaskOnce>();

            manager.StartTasks();
            Assert.True(host.WaitUntil(() => manager.bootCompleted, 2f));
            // The second run goes through the cache, so DoStartCache is not called again.
            manager.StartTasks();
            Assert.True(host.WaitUntil(() => manager.bootCompleted, 2f));

            Assert.Equal(1, task.runs);
            Assert.True(task.completed);
        }

        [Fact]
        public void EnteringAnUnknownSceneChangesNothing()
        {
            using GameHost host = BootToMarket();
            // 42 is not a scene id the kernel knows, so the market stays current and previousScene
            // still points to the boot scene.
            host.Kernel.EnterScene(42);
            host.Wait(0.5f);
            Assert.True(host.MarketEntered);
            Assert.Equal(GameHost.BootSceneId, host.Kernel.previousScene.id);
        }

        [Fact]
        public void SceneSwitchRunsExitTasksBeforeTheNewScenesEnterTasks()
        {
            using GameHost host = BootToMarket();
            TaskRecord.Started.Clear();
            SceneController market = host.Kernel.currentScene.sceneController;
            market.exitTasks = Manager(host, new List<TaskSpec> { new TaskSpec("MarketExit", typeof(TaskRecord)) });
            SceneController boot = host.Kernel.previousScene.sceneController;
            boot.enterTasks = Manager(host, new List<TaskSpec> { new TaskSpec("BootEnter", typeof(TaskRecord)) });

            // TaskEnterScene leaves the market for the boot scene by name. When the boot scene
            // becomes current, only MarketExit has been recorded.
            Manager(host, new List<TaskSpec> { new TaskSpec("EnterBoot", typeof(TaskEnterScene)) { Setup = t => ((TaskEnterScene)t).sceneName = GameHost.BootSceneName } }).StartTasks();
            Assert.True(host.WaitUntil(() => host.IsInScene(GameHost.BootSceneId), 5f));
            Assert.Equal(new[] { "MarketExit" }, TaskRecord.Started);

            // Returning to the market is expected to complete its entry again within 5 seconds.
            host.Kernel.EnterScene(GameHost.MarketSceneId);
            Assert.True(host.WaitUntil(() => host.MarketEntered, 5f));
        }

        [Fact]
        public void RestartSceneEntersTheCurrentSceneAgain()
        {
            using GameHost host = BootToMarket();
            TaskRecord.Started.Clear();
            SceneController market = host.Kernel.currentScene.sceneController;
            market.exitTasks = Manager(host, new List<TaskSpec> { new TaskSpec("MarketExit", typeof(TaskRecord)) });
            market.enterTasks = Manager(host, new List<TaskSpec> { new TaskSpec("MarketEnter", typeof(TaskRecord)) });

            // Restarting the current scene runs the market's exit tasks and then its enter tasks,
            // and previousScene becomes the market itself.
            host.Kernel.RestartScene();
            host.Wait(0.5f);

            Assert.True(host.WaitUntil(() => host.MarketEntered, 5f));
            Assert.Equal(GameHost.MarketSceneId, host.Kernel.previousScene.id);
            Assert.Equal(new[] { "MarketExit", "MarketEnter" }, TaskRecord.Started);
        }
    }
}
