/*
 * Exercises the client's server-call layer on a host booted against the local server or a given
 * URL. It covers registration then login, an error code reaching both the fail callback and the
 * global bus, three tries before a connection error, the scheduler's priority order, and the
 * restart tasks run on a lost session. Calls are made through the CallFactory and answer
 * asynchronously, so outcomes are polled with WaitUntil. Bus events are captured by the Recorded
 * helper, which subscribes before the call under test.
 */
using System.Collections.Generic;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;
using Zaltanix.Kernel;
using Zaltanix.Server.Engine.Events;
using zaltanix;
using zaltanix.corebase.user;
using zaltanix.coreserver;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.quests;
using zaltanix.coreserver.controllers;
using zaltanix.coreserver.engine;
using zaltanix.kernel;

namespace Game.Tests
{
    public class ServerCallsTests
    {
        /// <summary>
        /// A null URL keeps the host's default server. The half-second wait lets the boot progress
        /// without waiting for the market.
        /// </summary>
        private static GameHost Boot(string serverUrl = null)
        {
            GameHost host = GameHost.Start(new HostOptions { ServerUrl = serverUrl });
            host.Wait(0.5f);
            return host;
        }

        /// <summary>
        /// Subscribing before the call runs means every T raised afterwards lands in the returned
        /// list. Nothing here removes the subscription.
        /// </summary>
        private static List<T> Recorded<T>(GameHost host) where T : Zaltanix.Messaging.IMessageBusEvent
        {
            var seen = new List<T>();
            host.Container.Resolve<IMessageBusGlobalSubscriber>().SubscribeToGlobalBus<T>(e => seen.Add((T)e));
            return seen;
        }

        [Fact]
        public void RegisterThenLoginThroughTheEngineAndTheStandIn()
        {
            using GameHost host = Boot();
            var users = host.Container.Resolve<ICallUserController>();
            var settings = host.Container.Resolve<CoreServerSettings>();
            var staticModel = host.Container.Resolve<zaltanix.corebase.IGameStaticModel>();
            // Emptied so that any id read after Register can only have come from the registration.
            staticModel.LocalUserId = "";

            int done = 0;
            // done counts successes and drops to -1 on failure: 1 after Register, 2 after Login,
            // so each wait checks that it moved off its previous value.
            users.Register(() => done++, (r, e) => done = -1, null);
            Assert.True(host.WaitUntil(() => done != 0, 2f));
            string registered = staticModel.LocalUserId, firstSession = settings.session;
            Assert.Equal(1, done);
            Assert.NotEmpty(registered);

            users.Login(() => done++, (r, e) => done = -1, null);
            Assert.True(host.WaitUntil(() => done != 1, 2f));
            Assert.Equal(2, done);
            Assert.Equal(registered, staticModel.LocalUserId);
            Assert.Equal(registered, host.Container.Resolve<UserModel>("localplayer").id_user);
            Assert.NotEqual(firstSession, settings.session);
        }

        [Fact]
        public void ServerErrorCodeReachesFailCallbackAndServerErrorEvent()
        {
            using GameHost host = Boot();
            var errors = Recorded<CallServerErrorEvent>(host);
            // Expiring the boot's session makes the next call answer with ResultSessionNotFound.
            ServerPart.LocalServer.ExpireSessions();   // the boot's login session is gone
            int failedWith = 0;
            host.Container.Resolve<CallFactory>().Create<CallQuestsRefresh>().Call(ok => failedWith = -1, fail => failedWith = fail.errorCode);
            host.WaitUntil(() => failedWith != 0, 2f);

            Assert.Equal(ErrorCodes.ResultSessionNotFound, failedWith);
            Assert.Equal(ErrorCodes.ResultSessionNotFound, errors.First().ErrorCode);
        }

        [Fact]
        public void NetworkFailureIsTriedThreeTimesThenFailsWithConnectionError()
        {
            using GameHost host = Boot("http://127.0.0.1:" + GameServer.GameServer.FreePort() + "/");
            // Nothing listens on a fresh free port, so every attempt fails at the network. One
            // CallStartedEvent per attempt gives the count of 3.
            var started = Recorded<CallStartedEvent>(host);
            int failedWith = 0;
            host.Container.Resolve<CallFactory>().Create<CallEcho>().Call(null, fail => failedWith = fail.errorCode);
            host.WaitUntil(() => failedWith != 0, 2f);

            Assert.Equal(ErrorCodes.ConnectionError, failedWith);
            Assert.Equal(3, started.Count);
        }

        [Fact]
        public void SchedulerServesUrgentBeforeNormalAndNowBypassesIt()
        {
            // Urgent is added after normal yet comes out first: the scheduler orders by priority,
            // not by arrival.
            var scheduler = new WebCallDefaultScheduler();
            var normal = new CallBase { priority = CallBase.ePriority.PRIORITY_NORMAL };
            var urgent = new CallBase { priority = CallBase.ePriority.PRIORITY_URGENT };
            scheduler.AddRequest(normal);
            scheduler.AddRequest(urgent);
            Assert.Same(urgent, scheduler.GetNextCallToProcess());
            Assert.Same(normal, scheduler.GetNextCallToProcess());

            using GameHost host = Boot();
            var calls = host.Container.Resolve<CallFactory>();
            CallEcho queued = calls.Create<CallEcho>(), now = calls.Create<CallEcho>();
            // PRIORITY_NOW runs inside Call, so its callback has fired by the next assert. The
            // queued call, made earlier, completes only on a later pass within the one-second
            // wait.
            now.priority = CallBase.ePriority.PRIORITY_NOW;
            bool queuedDone = false, nowDone = false;
            queued.Call(ok => queuedDone = true, null);
            now.Call(ok => nowDone = true, null);
            Assert.True(nowDone);
            Assert.False(queuedDone);
            Assert.True(host.WaitUntil(() => queuedDone, 1f));
        }

        [Fact]
        public void LostSessionRunsTheRestartTasks()
        {
            using GameHost host = Boot();
            var restart = host.Container.Resolve<RestartManager>();
            ServerPart.LocalServer.ExpireSessions();
            // Null callbacks: the lost session is observed only through the restart tasks below.
            host.Container.Resolve<CallFactory>().Create<CallQuestsRefresh>().Call(null, null);   // session lost
            host.Wait(1f);

            // The restart tasks are components under the task container. Both the web-call engine
            // stop and the kernel stop must have completed within the second waited.
            var tasks = restart.restartTasks.taskContainer.GetComponentsInChildren<zaltanix.taskmanager.Task>();
            Assert.True(tasks.First(t => t is TaskStopWebCallEngine).completed);
            Assert.True(tasks.First(t => t is TaskStopKernel).completed);
        }
    }
}
