using System.Collections.Generic;
using UnityEngine;
using Zenject;
using Zaltanix.Core.Analytics;
using Zaltanix.IdleMarket.Tasks;
using zaltanix.coreserver;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.controllers;
using zaltanix.coreserver.engine;
using zaltanix.kernel;
using zaltanix.security;

namespace Player
{
    /// <summary>
    /// Server calls: the CoreServerSettings asset pointed at the game server (--server URL, else
    /// the stand-in started in this process), the web call engine and what it injects, and the
    /// RestartManager with its restart tasks.
    /// </summary>
    public class ServerPart : HostPart
    {
        /// <summary>CoreServerSettings as the asset holds it, with the local entry set to a URL.</summary>
        public class LocalCoreServerSettings : CoreServerSettings
        {
            public void PointAt(string url)
            {
                // The client joins the command to the URL: http://127.0.0.1:N stands for its root.
                serverList[eSelectedServer.local] = url.EndsWith("/") ? url : url + "/";
                _curServerIndex = eSelectedServer.local;
            }
        }

        private static GameServer.GameServer _localServer;

        /// <summary>The file the local stand-in keeps its state in, from the first host that starts it.</summary>
        private static string _localServerStateFile;

        /// <summary>The stand-in this process runs when no --server URL is given (one per process).</summary>
        public static GameServer.GameServer LocalServer
        {
            get
            {
                if (_localServer == null)
                {
                    _localServer = new GameServer.GameServer(GameServer.GameServer.FreePort()) { StateFile = _localServerStateFile };
                    _localServer.Start();
                }
                return _localServer;
            }
        }

        public override void CreateSettings(DiContainer container)
        {
            if (string.IsNullOrEmpty(Host.Options.ServerUrl))
            {
                _localServerStateFile ??= Host.Options.ServerStateFile;
                Host.Options.ServerUrl = LocalServer.Url;
            }
            var settings = ScriptableObject.CreateInstance<LocalCoreServerSettings>();
            settings.PointAt(Host.Options.ServerUrl);
            container.Bind<CoreServerSettings>().FromInstance(settings);
        }

        public override void BindProject(DiContainer container, Transform project)
        {
            container.Bind<IWebCallScheduler>().To<WebCallDefaultScheduler>().AsSingle();
            container.Bind<ISecuritySigner>().To<CallSecuritySigner>().AsSingle();
            container.Bind<CallFactory>().AsSingle();
            container.BindAllInterfacesAndSelf<ServerTimeController>().To<ServerTimeController>().AsSingle();
            container.Bind<ICallUserController>().To<CallUserController>().AsSingle();
            container.Bind<ICallGeoIp>().To<CallGeoIp>().AsSingle();
            // Sends the engine's call events (started, success, server and client errors) to analytics.
            container.BindAllInterfacesAndSelf<Zaltanix.Server.Engine.Events.WebCallJsonEngineEventsHandler>()
                .To<Zaltanix.Server.Engine.Events.WebCallJsonEngineEventsHandler>().AsSingle();

            var engineObject = new GameObject("WebCallJsonEngine");
            engineObject.transform.SetParent(project, false);
            var engine = engineObject.AddComponent<WebCallJsonEngine>();
            container.BindInstance(engine);
            container.Bind<IWebCallEngine>().FromInstance(engine);
            // Downloads the static data bundle that the login reply names when no local copy matches.
            var downloader = engineObject.AddComponent<zaltanix.coreserver.downloader.GenericDownloader>();
            container.Bind<zaltanix.coreserver.downloader.IGenericDownloader>().FromInstance(downloader);

            var restartObject = new GameObject("RestartManager");
            restartObject.transform.SetParent(project, false);
            var restart = restartObject.AddComponent<RestartManager>();
            restart.restartTasks = GameHost.BuildTaskManager(restartObject.transform, "RestartTasks", new List<TaskSpec>
            {
                new TaskSpec("TaskStopWebCallEngine", typeof(TaskStopWebCallEngine)),
                new TaskSpec("TaskStopKernel", typeof(TaskStopKernel), "TaskStopWebCallEngine"),
                new TaskSpec("TaskEnterInitialScene", typeof(TaskEnterInitialScene), "TaskStopKernel"),
                new TaskSpec("TaskStartKernel", typeof(TaskStartKernel), "TaskEnterInitialScene"),
            });
            restart.inactivityTasks = GameHost.BuildTaskManager(restartObject.transform, "InactivityTasks", new List<TaskSpec>
            {
                new TaskSpec("TaskRestart", typeof(TaskRestart)),
            });
            container.BindInstance(restart);
        }

        public override void AddProjectInstallers(ProjectContext context, Transform project)
        {
            context.Installers.Add(project.gameObject.AddComponent<zaltanix.security.DISecurityInstaller>());
        }

        public override void AddBootTasks(List<TaskSpec> tasks)
        {
            tasks.Add(new TaskSpec("TaskRestartOnSessionLost", typeof(TaskRestartOnSessionLost)));
            // Registers on a first run and logs in after; the reply fills the dynamic model and names the data bundle.
            tasks.Add(new TaskSpec("TaskLoginOrRegister", typeof(TaskLoginOrRegister)));
        }
    }
}
