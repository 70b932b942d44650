/*
 * Boots the game from cleared preferences and compares the commands the local server received
 * before and after, to see which calls the boot made. A first boot registers once and fills the
 * dynamic and static models, and a restart logs the stored user in instead of registering again. A
 * served bundle whose hash differs from the shipped one forces one download and is stored. A
 * dynamic model is also copied through the JSON system and compared.
 */
using System;
using System.IO;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;
using zaltanix.corebase;
using zaltanix.core.model.character;
using zaltanix.json;

namespace Game.Tests
{
    /// <summary>
    /// The login in the boot: register on a first run, login after; the reply fills the player's
    /// dynamic model and names the data bundle the static model is filled from.
    /// </summary>
    public class LoginDataTests
    {
        private static GameHost BootFresh()
        {
            // DeleteAll removes any stored user and bundle cache, so the boot behaves as a first
            // run.
            PlayerPrefs.DeleteAll();
            GameHost host = GameHost.Start();
            Assert.True(host.WaitUntil(() => host.Kernel.tasks.bootCompleted, 30f), "the boot never completed");
            return host;
        }

        /// <summary>
        /// Received accumulates across tests, so callers compare counts taken before and after
        /// rather than absolute numbers.
        /// </summary>
        private static int Count(string command)
        {
            return ServerPart.LocalServer.Received.Count(c => c == command);
        }

        [Fact]
        public void BootRegistersOnAFirstRunThenLogsInAndFillsTheModelsFromTheReply()
        {
            int registers = Count("User/Register"), logins = Count("User/Login");
            using GameHost host = BootFresh();
            string userId = host.Container.Resolve<IGameStaticModel>().LocalUserId;
            Assert.Equal(registers + 1, Count("User/Register"));
            Assert.NotNull(host.Container.Resolve<IGameDynamicModel>("localplayer").GetPlayer(userId));
            Assert.Equal(10, host.Container.Resolve<IGameStaticModel>().GetConfiguration().max_daily_video_ads);

            // The restart boots again: the stored user logs in.
            host.Container.Resolve<zaltanix.kernel.RestartManager>().Restart();
            // The restart is judged by exactly one more login; the next line shows the register
            // count did not rise again.
            Assert.True(host.WaitUntil(() => Count("User/Login") == logins + 1, 10f));
            Assert.Equal(registers + 1, Count("User/Register"));
            Assert.Equal(userId, host.Container.Resolve<IGameStaticModel>().LocalUserId);
        }

        [Fact]
        public void ShippedBundleWhoseMd5DoesNotMatchTheLoginCrcIsRefusedAndFetchedFromTheServer()
        {
            string shipped = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Bundles", "gamedata.json"));
            // Changing 10 to 7 gives a served bundle whose MD5 no longer matches the shipped text.
            string served = shipped.Replace("\"max_daily_video_ads\": 10", "\"max_daily_video_ads\": 7");
            Assert.NotEqual(shipped, served);
            ServerPart.LocalServer.PutBundle("gamedata", served);
            try
            {
                int downloads = Count("Bundles/gamedata");
                using GameHost host = BootFresh();
                // Exactly one download was made, the served value 7 is in use, and gdc holds the
                // served text's MD5.
                Assert.Equal(downloads + 1, Count("Bundles/gamedata"));
                Assert.Equal(7, host.Container.Resolve<IGameStaticModel>().GetConfiguration().max_daily_video_ads);
                Assert.Equal(GameServer.GameServer.Md5(served), PlayerPrefs.GetString("gdc", ""));
            }
            finally
            {
                // The shipped bundle is put back even if an assertion fails, so other tests still
                // see 10.
                ServerPart.LocalServer.PutBundle("gamedata", shipped);
            }
        }

        [Fact]
        public void DynamicModelRoundTripsThroughTheJsonSystemAndListsCharactersButTheMainOne()
        {
            var json = new JsonSystem();
            var model = new Zaltanix.Game.GameDynamicModel();
            var container = new Zenject.DiContainer();
            container.BindInstance<IJsonSystem>(json);
            // Both models receive the same container injection before they are filled.
            container.Inject(model);

            json.PopulateObject("{\"main_player_id\":\"HERO\",\"players\":{\"u1\":{\"ownedCharactersId\":[\"HERO\",\"SIDEKICK\"]}},"
                + "\"characters\":{\"HERO\":{\"id\":\"HERO\",\"level\":3},\"SIDEKICK\":{\"id\":\"SIDEKICK\"}}}", model);
            var copy = new Zaltanix.Game.GameDynamicModel();
            container.Inject(copy);
            // The copy is filled only from the serialized original, so any field lost in
            // serialization would show in the asserts below.
            json.PopulateObject(json.SerializeObject(model), copy);

            Assert.Equal(new[] { "HERO", "SIDEKICK" }, copy.GetPlayer("u1").ownedCharactersId);
            Assert.Equal(3, copy.GetMainCharacter().level);
            // The main character is the one main_player_id names, not the seeded "MAIN_PLAYER".
            Assert.Equal(new[] { "MAIN_PLAYER", "SIDEKICK" }, model.Characters.OrderBy(c => c));
            // The copy lists the same characters as the original, so the seeded entry survives the
            // round trip too.
            Assert.Equal(model.Characters.OrderBy(c => c), copy.Characters.OrderBy(c => c));
        }
    }
}
