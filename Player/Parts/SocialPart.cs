using System.Collections.Generic;
using UnityEngine;
using Zenject;
using zaltanix.core.game.chat;
using zaltanix.core.game.chat.Tasks;
using zaltanix.core.model.character;
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.controllers;
using zaltanix.game;
using zaltanix.ranking;
using Zaltanix.Core.Game.Base.Model.Seasons;
using Zaltanix.Core.Game.Base.System;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Frameworks.Clans.Installers;
using Zaltanix.Frameworks.CombatLog.Installers;
using Zaltanix.Game.Installers;
using Zaltanix.Game.Scripts.Warehouses;

namespace Player
{
    /// <summary>
    /// The social frameworks: ranking, seasons, clans, combat log, chat, friends and inbox. The
    /// chat connects when the login succeeds and subscribes the region channel that
    /// TaskInitRegionChat names; the market's exit cleans it.
    /// </summary>
    public class SocialPart : HostPart
    {
        /// <summary>After the buildings part, which may already hold the user controller.</summary>
        public override int Order { get { return 120; } }

        public RankingSettings RankingSettings { get; private set; }
        public ChatSettings ChatSettings { get; private set; }

        private ChatController _chatController;
        private UserController _userController;

        public override void CreateSettings(DiContainer container)
        {
            // The assets as the project holds them (their serialized defaults).
            RankingSettings = ScriptableObject.CreateInstance<RankingSettings>();
            container.BindInstance(RankingSettings);
            // DIChatInstaller binds it.
            ChatSettings = ScriptableObject.CreateInstance<ChatSettings>();
        }

        public override void BindProject(DiContainer container, Transform project)
        {
            // Ranking (DIRankingInstaller binds the settings asset; the game binds its controller).
            container.BindAllInterfacesAndSelf<Zaltanix.Game.RankingController>().To<Zaltanix.Game.RankingController>().AsSingle();

            // Seasons.
            container.BindFactory<ISeason, SeasonFactory>().To<Season>();
            container.BindFactory<ISeasonReward, SeasonRewardFactory>().To<SeasonReward>();
            container.BindAllInterfacesAndSelf<SeasonRewardsWarehouse>().To<SeasonRewardsWarehouse>().AsSingle();
            container.BindAllInterfacesAndSelf<SeasonsWarehouse>().To<SeasonsWarehouse>().AsSingle();
            container.BindAllInterfacesAndSelf<SeasonSystem>().To<SeasonSystem>().AsSingle();

            // Friends (its calls go through the CallFactory).
            container.Bind<FriendsSystem>().AsSingle();

            // The characters the chat and the clans look the main player up in.
            if (!container.HasBinding<IWarehouse<Character>>())
                container.Bind<IWarehouse<Character>>().To<DataWarehouse<Character>>().AsSingle();
            // What the user controller injects, unless the buildings part bound it already.
            if (!container.HasBinding<zaltanix.buildings.BuildingSystem>())
            {
                container.Bind<zaltanix.buildings.BuildingsController>().FromInstance(new zaltanix.buildings.BuildingsController());
                container.Bind<zaltanix.buildings.BuildingSystem>().AsSingle();
                if (!container.HasBinding<IWarehouse<zaltanix.buildings.Building>>())
                    container.Bind<IWarehouse<zaltanix.buildings.Building>>().To<DataWarehouse<zaltanix.buildings.Building>>().AsSingle();
            }
        }

        public override void AddProjectInstallers(ProjectContext context, Transform project)
        {
            // The server part binds these; until it joins the start, the social systems get their own.
            DiContainer container = context.Container;
            if (!container.HasBinding<ServerTimeController>())
                container.BindAllInterfacesAndSelf<ServerTimeController>().To<ServerTimeController>().AsSingle();
            if (!container.HasBinding<CallFactory>())
                container.Bind<CallFactory>().AsSingle();

            // The user controller with its view (DIUserControllerInstaller's inspector fields),
            // unless another part put it in the project already.
            if (project.Find("UserController") == null)
            {
                var userObject = new GameObject("UserController");
                userObject.transform.SetParent(project, false);
                var viewObject = new GameObject("UserView");
                viewObject.transform.SetParent(userObject.transform, false);
                var view = viewObject.AddComponent<UserView>();
                view.BaseModel = container.ResolveId<UserModel>("localplayer");
                _userController = userObject.AddComponent<UserController>();
                _userController.InitialView = view;
                var userInstaller = userObject.AddComponent<DIUserControllerInstaller>();
                userInstaller.userController = _userController;
                context.Installers.Add(userInstaller);
            }

            // The social installers on one project object, the chat controller beside them.
            var social = new GameObject("Social");
            social.transform.SetParent(project, false);
            _chatController = social.AddComponent<ChatController>();
            var chatInstaller = social.AddComponent<DIChatInstaller>();
            chatInstaller.chatSettings = ChatSettings;
            chatInstaller.chatController = _chatController;
            context.Installers.Add(chatInstaller);
            context.Installers.Add(social.AddComponent<DiClanSystemInstaller>());
            // The JSON system reads clan members through the installer's converter.
            container.Bind<Newtonsoft.Json.JsonConverter>().To<Zaltanix.Frameworks.Clans.Json.ClanMemberJsonCreationConverter>().FromResolve();
            context.Installers.Add(social.AddComponent<DiCombatLogInstaller>());
            context.Installers.Add(social.AddComponent<DIInboxSystemInstaller>());
        }

        public override void BuildBootScene(Transform root, DiContainer container)
        {
            // Zenject injects a bound instance before it initializes it (the host injects the
            // scene's objects after the IInitializables ran).
            if (_userController != null) container.Inject(_userController);
            container.Inject(_chatController);
        }

        public override void AddBootTasks(List<TaskSpec> tasks)
        {
            // The region channel the chat subscribes once the login connected it.
            tasks.Add(new TaskSpec("TaskInitRegionChat", typeof(TaskInitRegionChat)));
        }

        public override void AddMarketExitTasks(List<TaskSpec> tasks)
        {
            tasks.Add(new TaskSpec("TaskCleanChat", typeof(TaskCleanChat)));
        }
    }
}
