using System.Linq;
using Player;
using UnityEngine;
using Xunit;
using Zaltanix.IdleMarket;
using Zaltanix.IdleMarket.Model;
using Zaltanix.Kernel;
using zaltanix.corebase;
using zaltanix.corebase.user;

namespace Game.Tests
{
    /// <summary>The restart from the Player: every trigger restarts the game, not only the first.</summary>
    public class RestartTests
    {
        /// <summary>Waits for the restarted market (a new GameplaySystem whose model is up) and checks what came back.</summary>
        private static GameplaySystem Back(GameHost host, GameplaySystem before, string user, ref int logins, string after)
        {
            GameplaySystem now = null;
            Assert.True(host.WaitUntil(() => host.MarketEntered && (now = host.Find<GameplaySystem>()) != before && now.GetMarketModel() != null, 60f),
                "the market never came back after " + after);
            int count = ServerPart.LocalServer.Received.ToArray().Count(c => c == "User/Login");
            Assert.True(count > logins, "no login after " + after);
            logins = count;
            Assert.Equal(user, host.Container.ResolveId<UserModel>("localplayer").id_user);
            Assert.Equal(3, host.Container.Resolve<MarketGameStaticModel>().EvolutionCounts);
            Assert.Equal(1, now.GetMarketModel().zones["FRUIT"].level);
            host.Wait(3f);   // the splash fades and its scene unloads
            return now;
        }

        [Fact]
        public void PauseSyncErrorLostSessionAndPauseAgainEachRestartTheSameGame()
        {
            using GameHost host = GameHost.Start();
            Assert.True(host.WaitUntil(() => host.MarketEntered, 30f), "the boot never reached the market");
            GameplaySystem market = host.Find<GameplaySystem>();
            Assert.True(host.WaitUntil(() => market.GetMarketModel() != null && GameHost.FindActive("FRUIT") != null, 5f));
            // The fruit shop, built with the tutorial's money, is saved on the server.
            Assert.True(host.Click("FRUIT"));
            Assert.True(host.Click("ZoneBuildButton"));
            host.Wait(3f);
            string user = host.Container.ResolveId<UserModel>("localplayer").id_user;
            int logins = ServerPart.LocalServer.Received.ToArray().Count(c => c == "User/Login");
            host.KernelSettings.maxMinimizedDuration = 2;
            host.KernelSettings.maxInactivityDuration = 1000;   // no touch while a restart comes back: only the trigger under test restarts

            Application.SendPause(true);
            host.Wait(3f);
            Application.SendPause(false);
            market = Back(host, market, user, ref logins, "the first pause");

            host.Container.Resolve<IMessageBusGlobalSubscriber>().Notify(new SyncErrorEvent(1));
            market = Back(host, market, user, ref logins, "the sync error");

            // The server forgets its sessions; claiming the quest the shop completed calls it.
            ServerPart.LocalServer.ExpireSessions();
            Assert.True(host.Click("QuestsButton"));
            host.Wait(1f);
            Assert.True(host.Click("QuestClaimButton"));
            market = Back(host, market, user, ref logins, "the lost session");

            // The kernel-wide push service and quests system hear the next login and calls too.
            PlayerPrefs.SetFloat("last_token_version", -1);
            Application.SendPause(true);
            host.Wait(3f);
            Application.SendPause(false);
            Back(host, market, user, ref logins, "the second pause");
            Assert.Equal(host.Container.Resolve<GameSettings>().APP_VERSION, PlayerPrefs.GetFloat("last_token_version"));
            Assert.True(ServerPart.LocalServer.AddQuest(user, "MARKET_QUESTS", "quest3", "Q_REACH_MONEY"));
            bool refreshed = false;
            host.Container.Resolve<Zaltanix.Core.Game.Base.Systems.QuestsSystem>().Refresh(c => refreshed = true, c => { });
            Assert.True(host.WaitUntil(() => refreshed, 10f));
            Assert.NotNull(host.Container.Resolve<Zaltanix.Core.Game.Base.Warehouses.IWarehouse<Zaltanix.Core.Game.Base.Model.Quests.Quest>>().Find("quest3"));
        }
    

        [Fact]
        public void ABuildingsCallThatFailsRestartsTheGame()
        {
            var server = new GameServer.GameServer(GameServer.GameServer.FreePort());
            server.Start();
            using GameHost host = GameHost.Start(new HostOptions { ServerUrl = server.Url });
            Assert.True(host.WaitUntil(() => host.MarketEntered, 30f), "the boot never reached the market");
            host.Container.Resolve<UserController>().AddResourceAmount("gold", 1000);
            var restart = host.Container.Resolve<zaltanix.kernel.RestartManager>().restartTasks;
            server.Stop();   // the create's call finds no server: the building system's check fails

            Assert.True(host.Click("CityButton"));
            Assert.True(host.Click("CreateButton"));
            Assert.True(host.WaitUntil(() => restart.taskContainer.GetComponentsInChildren<zaltanix.taskmanager.Task>().All(t => t.completed), 10f),
                "the sync error did not restart the game");
        }
    }
}
