/*
 * Checks asset, bundle and authentication services from a started GameHost. Bundles are served by
 * BundleServer, a loopback HTTP listener that answers every request with the same zip of empty
 * entries, and a StaticModel whose bundle entries point at it. PlayerPrefs links asset names to
 * bundle names, and the bundle tests read those links back. Each test opens its own host with a
 * using declaration, so the host and the server are disposed when the test ends.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Threading;
using Newtonsoft.Json;
using Player;
using UnityEngine;
using Xunit;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Authentication;
using Zaltanix.Core.Game.Bundles;
using Zaltanix.Core.Game.Kernel.Event;
using Zaltanix.Kernel;
using zaltanix.corebase;

namespace Game.Tests
{
    /// <summary>
    /// Assets, bundles and authentication from the Player's container.
    /// </summary>
    public class AssetsTests
    {
        /// <summary>Serves one bundle (a zip holding the given asset paths) over HTTP.</summary>
        private sealed class BundleServer : IDisposable
        {
            /// <summary>
            /// Closing the listener in Dispose makes the blocked GetContext call throw, which ends
            /// the serving thread's loop through its catch.
            /// </summary>
            private readonly HttpListener listener = new HttpListener();
            /// <summary>
            /// The URL ends with "/" because HttpListener prefixes must. Tests trim the slash or
            /// append a bundle name to it.
            /// </summary>
            public readonly string Url;

            public BundleServer(params string[] assets)
            {
                // The archive is created with leaveOpen true, so disposing it writes the zip's
                // directory while the MemoryStream stays readable for ToArray. The entries have no
                // content: only their paths are used.
                var zip = new MemoryStream();
                using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
                    foreach (string asset in assets) archive.CreateEntry(asset);
                byte[] bytes = zip.ToArray();
                // The server listens on the loopback address at a port taken from
                // GameServer.FreePort.
                Url = "http://127.0.0.1:" + GameServer.GameServer.FreePort() + "/";
                listener.Prefixes.Add(Url);
                listener.Start();
                // A background thread does not keep the test process alive if the server is never
                // disposed.
                new Thread(() =>
                {
                    try
                    {
                        while (true)
                        {
                            // Every request gets the same bytes, whatever its path, so one server
                            // can back several bundle names (heroes_android and heroes_ios below).
                            var context = listener.GetContext();
                            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                            context.Response.Close();
                        }
                    }
                    catch (Exception) { }
                }) { IsBackground = true }.Start();
            }

            public void Dispose() { listener.Close(); }
        }

        /// <summary>
        /// Closes GameStaticModel over the game's model types, so that a test can fill its bundles
        /// dictionary directly.
        /// </summary>
        internal class StaticModel : GameStaticModel<InAppStaticModel, InGameStaticModel, zaltanix.resources.ResourceStaticModel,
            zaltanix.core.model.character.CharacterStaticModel, LevelingStaticModel, ItemStaticModel, zaltanix.buildings.BuildingStaticModel,
            InventoryStaticModel, ConfigurationStaticModel, GachaSpinStaticModel, BundleModel, Zaltanix.Core.Game.Arenas.ArenaStaticModel,
            Zaltanix.Core.Game.Base.Model.Quests.QuestStaticModel, Zaltanix.Core.Game.Base.Model.Quests.QuestGroupStaticModel>
        {
        }

        [Fact]
        public void AssetManagerProvidesFromBundlesAndResourcesAndFreesBundlesOnSceneExit()
        {
            using GameHost host = GameHost.Start();
            using var server = new BundleServer("assets/heroes/hero.prefab");
            var model = new StaticModel();
            // The bundle's url is the server root without the trailing slash, and the test gives
            // it a fixed hash and crc.
            model.bundles["heroes"] = JsonConvert.DeserializeObject<BundleModel>(
                "{\"name\":\"heroes\",\"url\":\"" + server.Url.TrimEnd('/') + "\",\"hash\":\"0123456789abcdef0123456789abcdef\",\"crc\":\"0\"}");
            // Links the asset name "hero" to the bundle "heroes". The request below uses "Hero"
            // and expects an object named "hero", as in the entry path assets/heroes/hero.prefab.
            PlayerPrefs.SetString("hero", "heroes");
            var bus = host.Container.Resolve<IMessageBusGlobalSubscriber>();
            var assets = new AssetManager(bus, model, ScriptableObject.CreateInstance<CustomAtlasSettings>());

            GameObject hero = assets.ProvideResourceByName<GameObject>("Hero");
            Assert.Equal("hero", hero.name);
            // No bundle holds "Coin", so this call through the container's IAssetProvider is
            // expected to find it among resources.
            Sprite coin = host.Container.Resolve<IAssetProvider>().ProvideResourceByName<Sprite>("Coin");
            Assert.Equal("Coin", coin.name);

            // host.Wait lets the scene-exit handling run. The comparison with null uses Unity's
            // equality, which is true for a destroyed object while the reference is still held.
            bus.Notify(new ExitSceneEvent());
            host.Wait(0.1f);
            Assert.True(hero == null, "the bundle was not unloaded on scene exit");

            // Loaded again and freed by hand: a later scene exit leaves it, and the clone's name
            // frees it.
            GameObject again = assets.ProvideResourceByName<GameObject>("Hero", false, CleanType.MANUAL);
            bus.Notify(new ExitSceneEvent());
            host.Wait(0.1f);
            Assert.True(again != null, "a scene exit freed the bundle a second time");
            // Expects true: the clone's name, with its "(Clone)" suffix, still finds the manually
            // loaded resource.
            Assert.True(assets.UnloadResource("Hero(Clone)"));
            host.Wait(0.1f);
            Assert.True(again == null);
        }

        [Fact]
        public void BundleRepositoryDownloadsAndIsNoLongerInitializedOnceFreed()
        {
            using GameHost host = GameHost.Start();
            using var server = new BundleServer("assets/shop/shelf.prefab");
            var repositories = new BundleRepositories();
            object failure = null;
            // taskOnError stores any failure, so the test can assert below that none occurred.
            BundleRepository repository = repositories.CreateNewBundleRepositoryWithConfig(new RepositoryConfig
            {
                monoB = host.Kernel, bundleName = "shop", url = server.Url + "shop", taskOnError = e => failure = e,
            });
            // A second config for the same bundle name yields null, so one repository exists per
            // name.
            Assert.Null(repositories.CreateNewBundleRepositoryWithConfig(new RepositoryConfig { bundleName = "shop" }));

            // Run starts the download, and WaitUntil advances the host for up to 5 seconds until
            // the repository reports itself initialized.
            repository.InitializeRepositoryTask().Run();
            Assert.True(host.WaitUntil(() => repositories.IsRepositoryInitializated("shop"), 5f));
            Assert.Null(failure);
            // The resource name is the entry's file name without its folder or extension:
            // "assets/shop/shelf.prefab" gives "shelf".
            Assert.Equal("shelf", repositories.GetResourceFromBundle("shop", "shelf").name);

            // Once freed, the repository reports itself uninitialized and component queries return
            // an empty result.
            repositories.FreeBundleResourcesByName("shop");
            Assert.False(repositories.IsRepositoryInitializated("shop"));
            Assert.Empty(repositories.GetResourcesFromBundleWithComponent<Transform>("shop"));
        }

        [Fact]
        public void TaskLoadBundlesMapsThePlatformBundlesAssetsOnce()
        {
            using GameHost host = GameHost.Start();
            using var server = new BundleServer("assets/heroes/knight.prefab", "assets/heroes/sword.png");
            var model = new StaticModel();
            // A bundle whose download fails (nothing listens at its port) leaves no hash, so the next launch fetches it again.
            string deadUrl = "http://127.0.0.1:" + GameServer.GameServer.FreePort();
            // Three entries: two platform variants on the live server, and broken_android on a
            // free port where nothing listens. The assertions expect only the _android entries to
            // be fetched.
            foreach (string name in new[] { "heroes_android", "heroes_ios", "broken_android" })
                model.bundles[name] = JsonConvert.DeserializeObject<BundleModel>(
                    "{\"name\":\"" + name + "\",\"url\":\"" + (name == "broken_android" ? deadUrl : server.Url.TrimEnd('/')) + "\",\"hash\":\"0123456789abcdef0123456789abcdef\",\"crc\":\"0\"}");
            // A child container binds this model as IGameStaticModel, so the task is injected with
            // it rather than with the host's model.
            var container = new Zenject.DiContainer(host.Container);
            container.Bind<IGameStaticModel>().FromInstance(model);
            // Setup hands the task the host's SplashScreen, whose downloadingText is checked at
            // the end.
            var manager = GameHost.BuildTaskManager(new GameObject("Test").transform, "Tasks",
                new System.Collections.Generic.List<TaskSpec> { new TaskSpec("TaskLoadBundles", typeof(zaltanix.kernel.TaskLoadBundles))
                    { Setup = t => ((zaltanix.kernel.TaskLoadBundles)t).splashScreen = host.Find<zaltanix.game.ui.SplashScreen>() } });
            // Injection must happen before StartTasks, or the task would start without its
            // dependencies.
            container.InjectGameObject(manager.gameObject);

            manager.StartTasks();
            Assert.True(host.WaitUntil(() => manager.bootCompleted, 5f));
            // Each asset of the fetched bundle is linked by its lowercase file name: knight.prefab
            // and sword.png both point to heroes_android. The bundle's hash is then stored under
            // the bundle's own name.
            Assert.Equal("heroes_android", PlayerPrefs.GetString("knight", ""));
            Assert.Equal("heroes_android", PlayerPrefs.GetString("sword", ""));
            Assert.Equal("0123456789abcdef0123456789abcdef", PlayerPrefs.GetString("heroes_android", ""));
            Assert.Equal("", PlayerPrefs.GetString("heroes_ios", ""));
            Assert.Equal("", PlayerPrefs.GetString("broken_android", ""));
            // The failed download shows on the splash screen as text starting with "Error ".
            Assert.StartsWith("Error ", host.Find<zaltanix.game.ui.SplashScreen>().downloadingText.text);
        }

        [Fact]
        public void SignInReportsItsOutcome()
        {
            // Off Android the editor's sign-in stays.
            using GameHost host = GameHost.Start(new HostOptions { Platform = RuntimePlatform.LinuxPlayer });
            // On LinuxPlayer the resolved system fails. Assert.Fail in the success callback makes
            // any sign-in fail the test, and after the failure no user id is given.
            var authentication = host.Container.Resolve<IAuthenticationSystem>();
            string error = null;
            authentication.Authenticate(id => Assert.Fail("signed in"), e => error = e);
            Assert.Contains("Force user social is false", error);
            Assert.False(authentication.IsAuthenticated());
            Assert.Null(authentication.GetUserId());

            // The Android system is built directly through the container, so its path runs
            // whatever the host's platform is.
            var googlePlay = host.Container.Instantiate<AndroidAuthenticationSystem>();
            string user = null;
            googlePlay.Authenticate(id => user = id, e => Assert.Fail(e));
            // A successful sign-in passes the Social local user's id to the callback and sets the
            // HasBeenAuthenticated flag in PlayerPrefs to 1.
            Assert.Equal(Social.Active.localUser.id, user);
            Assert.True(googlePlay.IsAuthenticated());
            Assert.Equal(1, PlayerPrefs.GetInt("HasBeenAuthenticated", 0));
        }
    }
}
