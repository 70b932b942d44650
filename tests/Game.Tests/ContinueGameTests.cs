/*
 * Runs the game twice against shared files to check that a second start continues the first. The
 * shared files are a PlayerPrefs file in a per-test temp folder and a GameServer's state file, and
 * the market saves are sent on pause and on quit. Market starts a host and waits until the market
 * model and the FRUIT zone exist. Count tallies how often a server received a command, holding a
 * lock on its Received list. xUnit creates a new instance for each test and calls Dispose
 * afterwards, so each test gets a fresh folder that is deleted at the end.
 */
using System;
using System.IO;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;
using Zaltanix.IdleMarket;
using Zaltanix.IdleMarket.Market;
using Zaltanix.Frameworks.Clans.Model;
using Zaltanix.Frameworks.Clans.Systems;

namespace Game.Tests
{
    /// <summary>A second start continues the first: the PlayerPrefs file, the server stand-in's state file, the market saved on pause and quit.</summary>
    public class ContinueGameTests : IDisposable
    {
        /// <summary>
        /// The GUID suffix gives every test instance a folder of its own.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "zaltanix-continue-" + Guid.NewGuid().ToString("N"));

        private string Prefs => Path.Combine(_dir, "playerprefs.json");

        public void Dispose()
        {
            if (Directory.Exists(_dir)) Directory.Delete(_dir, true);
        }

        private static GameHost Market(HostOptions options, out MarketModel model)
        {
            GameHost host = GameHost.Start(options);
            Assert.True(host.WaitUntil(() => host.MarketEntered, 30f), "the boot never reached the market");
            GameplaySystem gameplay = host.Find<GameplaySystem>();
            Assert.True(host.WaitUntil(() => gameplay.GetMarketModel() != null && GameHost.FindActive("FRUIT") != null, 5f));
            model = gameplay.GetMarketModel();
            return host;
        }

        private static int Count(GameServer.GameServer server, string command)
        {
            lock (server.Received) return server.Received.Count(c => c == command);
        }

        [Fact]
        public void ASecondStartWithTheKeptPlayerPrefsLogsTheSameUserIn()
        {
            string user;
            // The first run creates the user and stores its id under "lpid". Register and login
            // counts are then read from the shared local server as a baseline.
            using (Market(new HostOptions { PrefsFile = Prefs }, out _)) user = PlayerPrefs.GetString("lpid");
            int registers = Count(ServerPart.LocalServer, "User/Register"), logins = Count(ServerPart.LocalServer, "User/Login");

            using (Market(new HostOptions { PrefsFile = Prefs }, out _)) Assert.Equal(user, PlayerPrefs.GetString("lpid"));
            Assert.Equal(registers, Count(ServerPart.LocalServer, "User/Register"));
            // The second run reads the same prefs file, so it must find the same id, register no
            // one and log in exactly once more.
            Assert.Equal(logins + 1, Count(ServerPart.LocalServer, "User/Login"));
        }

        [Fact]
        public void TheServerStandInKeepsUsersAndSavesInItsStateFileForItsNextRun()
        {
            // Both GameServers point at this one state file, so the second server has to load what
            // the first one wrote.
            string state = Path.Combine(_dir, "gameserver.json"), clanId = null;
            // FreePort gives each server a port of its own.
            using (var first = new GameServer.GameServer(GameServer.GameServer.FreePort()) { StateFile = state })
            {
                first.Start();
                using GameHost host = Market(new HostOptions { PrefsFile = Prefs, ServerUrl = first.Url }, out _);
                Assert.True(host.Click("FRUIT"));
                Assert.True(host.Click("ZoneBuildButton"));
                // A random 8-character suffix keeps the clan name unique across runs, and the
                // callback sets clanId from the clan it returns.
                host.Container.Resolve<ClanSystem>().Create("Kept" + Guid.NewGuid().ToString("N").Substring(0, 8), "", null, (c, e) => clanId = c?.Id);
                Assert.True(host.WaitUntil(() => clanId != null, 10f), "no clan was made");
                // A second of frames passes before the first server is disposed at the end of this
                // block.
                host.Wait(1f);
            }

            // A new server on a new port that loads the same state file.
            using var second = new GameServer.GameServer(GameServer.GameServer.FreePort()) { StateFile = state };
            second.Start();
            using (GameHost host = Market(new HostOptions { PrefsFile = Prefs, ServerUrl = second.Url }, out MarketModel model))
            {
                // The FRUIT level and the clan both come back through the second server, which
                // only has the state file.
                Assert.Equal(1, model.zones["FRUIT"].level);
                var clans = host.Container.Resolve<ClanSystem>();
                IClan clan = null;
                clans.GetClan(clanId, (c, e) => clan = c);
                Assert.True(host.WaitUntil(() => clan != null, 10f), "the clan was not kept");
                Assert.True(clans.IsLeader());
            }
            Assert.Equal(0, Count(second, "User/Register"));
            // The kept user is logged in on the second server and never registered again.
            Assert.Equal(1, Count(second, "User/Login"));
        }

        [Fact]
        public void TheMarketIsSavedOnPauseAndQuitAndTheNextStartWelcomesThePlayerBack()
        {
            // This host is not in a using block; the test ends it with Quit.
            GameHost host = Market(new HostOptions { PrefsFile = Prefs }, out MarketModel model);
            Assert.True(host.Click("FRUIT"));
            Assert.True(host.Click("ZoneBuildButton"));
            // Money is set to 100 before the second and third builds, and the level-3 check then
            // confirms all three builds went through.
            model.money = 100;
            Assert.True(host.Click("ZoneBuildButton"));
            Assert.True(host.Click("ZoneBuildButton"));
            Assert.Equal(3, model.zones["FRUIT"].level);
            host.Wait(1f);
            // After a second of frames, the current number of saves is taken as the baseline.
            int saves = Count(ServerPart.LocalServer, "Save/SaveData");

            Application.SendPause(true);
            host.Wait(1f);
            Application.SendPause(false);
            // The pause and resume send exactly one save.
            Assert.Equal(saves + 1, Count(ServerPart.LocalServer, "Save/SaveData"));
            // The player leaves an hour before the next start.
            var clock = host.Container.Resolve<zaltanix.coreserver.controllers.ServerTimeController>();
            clock.SetServerTime(clock.GetServerTimestamp() - 3600);
            host.Quit();
            // Quit sends one save more than the pause did.
            Assert.Equal(saves + 2, Count(ServerPart.LocalServer, "Save/SaveData"));

            using GameHost second = GameHost.Start(new HostOptions { PrefsFile = Prefs });
            // The second start reads the same prefs file. The welcome-back menu is awaited for up
            // to 30 s.
            Assert.True(second.WaitUntil(() => GameHost.FindActive("WelcomeBackMenu") != null, 30f), "no welcome-back menu");
            model = second.Find<GameplaySystem>().GetMarketModel();
            Assert.Equal(3, model.zones["FRUIT"].level);
            Assert.True(model.moneyPending > 0);
            // The on-screen amount is the pending money formatted with no decimals.
            Assert.Contains("WelcomeBackMoney: " + model.moneyPending.ToString("0"), second.ScreenTexts());
        }

        [Fact]
        public void TheServerUrlWithNoTrailingSlashIsTheServersRoot()
        {
            using GameHost host = GameHost.Start(new HostOptions { ServerUrl = ServerPart.LocalServer.Url.TrimEnd('/') });
            Assert.True(host.WaitUntil(() => host.MarketEntered, 30f), "the boot never reached the market");
        }
    }
}
