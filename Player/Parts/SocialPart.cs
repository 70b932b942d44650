using UnityEngine;
using Zenject;
using zaltanix.core.game.chat;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.controllers;
using zaltanix.ranking;
using Zaltanix.Core.Game.Base.Model.Seasons;
using Zaltanix.Core.Game.Base.System;
using Zaltanix.Frameworks.Clans.Warehouses;
using Zaltanix.Frameworks.CombatLog.Warehouses;
using Zaltanix.Game.Scripts.Warehouses;

namespace Player
{
    /// <summary>
    /// The social frameworks: ranking, seasons, clans' and combat log's warehouses, chat settings.
    /// </summary>
    public class SocialPart : HostPart
    {
        public RankingSettings RankingSettings { get; private set; }
        public ChatSettings ChatSettings { get; private set; }

        public override void CreateSettings(DiContainer container)
        {
            // The assets as the project holds them (their serialized defaults).
            RankingSettings = ScriptableObject.CreateInstance<RankingSettings>();
            container.BindInstance(RankingSettings);
            ChatSettings = ScriptableObject.CreateInstance<ChatSettings>();
            container.BindInstance(ChatSettings);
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

            // Warehouses of the clans and the combat log.
            container.BindAllInterfacesAndSelf<ClanWarehouse>().To<ClanWarehouse>().AsSingle();
            container.BindAllInterfacesAndSelf<CombatLogEntryWarehouse>().To<CombatLogEntryWarehouse>().AsSingle();
        }

        public override void AddProjectInstallers(ProjectContext context, Transform project)
        {
            // The server part binds these; until it joins the start, the social systems get their own.
            DiContainer container = context.Container;
            if (!container.HasBinding<ServerTimeController>())
                container.BindAllInterfacesAndSelf<ServerTimeController>().To<ServerTimeController>().AsSingle();
            if (!container.HasBinding<CallFactory>())
                container.Bind<CallFactory>().AsSingle();
        }
    }
}
