using System.Collections.Generic;
using UnityEngine;
using Zenject;
using Zaltanix.Core.Game.Authentication;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Frameworks.Achievements.Installer;
using Zaltanix.Frameworks.Achievements.Model;
using Zaltanix.Frameworks.Achievements.Systems;
using Zaltanix.Frameworks.Statistics;
using Zaltanix.Game.Warehouses;
using Zaltanix.IdleMarket.Tasks;

namespace Player
{
    /// <summary>
    /// Progress: the server-defined statistics (StatisticsSystem over the statistics warehouse)
    /// and the platform achievements (the Android system, which the achievement installer binds
    /// in the Android build, over the Social stand-in); the market's enter task that raises the reached
    /// evolution statistic.
    /// </summary>
    public class ProgressPart : HostPart
    {
        /// <summary>
        /// The project's map of game achievement ids to the platform's ids. On the local platform
        /// an achievement is known by the game's own id.
        /// </summary>
        public class LocalAchievementsContainer : IAchievementsContainer
        {
            public string GetAchivementNativeId(string id)
            {
                return id;
            }
        }

        /// <summary>
        /// The project's achievement installer: the platform's achievement system (the
        /// framework's installer binds the Android one in the Android build) and the map of ids.
        /// </summary>
        public class AchievementsInstaller : DiAchievementSystemInstaller
        {
            protected override void InstallAndroidContainer()
            {
                Container.Bind<IAchievementsContainer>().To<LocalAchievementsContainer>().AsSingle();
            }

            protected override void InstalliOSContainer()
            {
                Container.Bind<IAchievementsContainer>().To<LocalAchievementsContainer>().AsSingle();
            }
        }

        public override void BindProject(DiContainer container, Transform project)
        {
            container.Bind<IWarehouse<Statistic>>().To<StatisticsWarehouse>().AsSingle();
            // On Android the boot's TaskAuthenticate signs in through Google Play (the Social
            // platform the achievements are reported to); elsewhere the editor's sign-in stays.
            if (Application.platform == RuntimePlatform.Android)
            {
                container.Unbind<IAuthenticationSystem>();
                container.Bind<IAuthenticationSystem>().To<AndroidAuthenticationSystem>().AsSingle();
            }
        }

        public override void AddMarketEnterTasks(List<TaskSpec> tasks)
        {
            // The market starts once its decorations scene is loaded.
            tasks.Add(new TaskSpec("TaskCheckStatistics", typeof(TaskCheckStatistics), "TaskLoadDecorations"));
        }

        public override void AddProjectInstallers(ProjectContext context, Transform project)
        {
            context.Installers.Add(project.gameObject.AddComponent<DIStatisticsSystemInstaller>());
            context.Installers.Add(project.gameObject.AddComponent<AchievementsInstaller>());
        }
    }
}
