/*
 * Builds a GameStaticModel through a Zenject container with an MD5 signer and an event recorder.
 * It then checks that the shipped gamedata bundle loads only when its hash matches, that a
 * tampered cached copy falls back to the shipped text, and that Clear empties every section. Each
 * model test first deletes the gdbn, gdc and gdf preferences, so no cache saved by an earlier test
 * is read. A small Node warehouse shows that a reference registered before its target stays failed
 * until the target arrives.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Xunit;
using Zaltanix.Core.Analytics;
using zaltanix.corebase;
using Zenject;

namespace Game.Tests
{
    /// <summary>
    /// The game data: the static model filled from the shipped data bundle under its MD5 check,
    /// and the warehouses' reference resolving.
    /// </summary>
    public class GameDataTests
    {
        /// <summary>
        /// Signs and checks by plain MD5 of the UTF-8 bytes, so the hash a test computes here
        /// follows the same rule as the signer bound in the container.
        /// </summary>
        private class Md5Signer : zaltanix.security.ISecuritySigner
        {
            public string Sign(string s) { return Md5(s); }
            public bool Check(string s, string sign) { return Md5(s) == sign; }
            public string Md5(string s)
            {
                // Each byte becomes two lowercase hex digits through x2, for example 0x0A gives
                // 0a, so a 16-byte digest gives 32 characters.
                return string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(s)).Select(b => b.ToString("x2")));
            }
        }

        /// <summary>
        /// Keeps every event passed to SendEvent in Sent and reports success; the other provider
        /// calls do nothing.
        /// </summary>
        private class RecordingAnalytics : IAnalyticsProvider
        {
            public readonly List<IEvent> Sent = new List<IEvent>();
            public void Initialize() { }
            public void SetUserId(string userId) { }
            public void SetCurrencyCode(string currencyCode) { }
            public void Pause() { }
            public void Resume() { }
            public bool SendEvent(IEvent analyticsEvent) { Sent.Add(analyticsEvent); return true; }
        }

        /// <summary>
        /// The preferences are deleted before anything is built, so a bundle saved by an earlier
        /// test cannot be picked up; the model is resolved last, after the JSON system, signer,
        /// analytics and server settings are bound.
        /// </summary>
        private static Zaltanix.Game.GameStaticModel NewStaticModel(RecordingAnalytics analytics)
        {
            foreach (string key in new[] { "gdbn", "gdc", "gdf" }) PlayerPrefs.DeleteKey(key);
            var container = new DiContainer();
            container.Bind<zaltanix.json.IJsonSystem>().To<zaltanix.json.JsonSystem>().AsSingle();
            container.Bind<zaltanix.security.ISecuritySigner>().To<Md5Signer>().AsSingle();
            container.BindInstance<IAnalyticsProvider>(analytics);
            // CoreServerSettings is a ScriptableObject, so Unity requires it to be created through
            // CreateInstance rather than new.
            container.BindInstance(ScriptableObject.CreateInstance<zaltanix.coreserver.CoreServerSettings>());
            container.Bind<Zaltanix.Game.GameStaticModel>().AsSingle();
            return container.Resolve<Zaltanix.Game.GameStaticModel>();
        }

        private static string BundleText()
        {
            // Reads the bundle copied into the test output folder under Resources/Bundles; the MD5
            // of this exact text is the crc the tests pass in.
            return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Bundles", "gamedata.json"));
        }

        [Fact]
        public void ShippedBundleFillsTheStaticModelWhenItsMd5MatchesAndIsRefusedOtherwise()
        {
            var analytics = new RecordingAnalytics();
            var model = NewStaticModel(analytics);
            string crc = new Md5Signer().Md5(BundleText());

            // A hash that is not the bundle's makes UseBundleInCache return false, and the
            // resources stay empty.
            Assert.False(model.UseBundleInCache(model, "gamedata", "0123456789abcdef0123456789abcdef"));
            Assert.Empty(model.Resources);

            // With the real MD5 the bundle is accepted, and its configuration, premium resource
            // and in-app definitions become readable.
            Assert.True(model.UseBundleInCache(model, "gamedata", crc));
            Assert.Equal(10, model.GetConfiguration().max_daily_video_ads);
            Assert.Equal("gems", model.GetPremiumResourceId());
            Assert.Equal("gems", model.GetInApp("GEMS_1").resource1);

            // A missing definition is null and reported to analytics.
            Assert.Null(model.GetResource("wood"));
            // Assert.Single also proves that loading the bundle sent no other event.
            Assert.Equal("MISSING_STATIC", Assert.IsType<ErrorEvent>(Assert.Single(analytics.Sent)).Name);
        }

        [Fact]
        public void CachedBundleWhoseContentNoLongerMatchesItsCrcFallsBackToTheShippedOne()
        {
            var model = NewStaticModel(new RecordingAnalytics());
            string text = BundleText();
            string crc = new Md5Signer().Md5(text);
            // After SetAndSave the saved copy is held under gdf, which the next step overwrites.
            Assert.True(model.SetAndSave(model, "gamedata", crc, text));

            // The saved copy is tampered with: its hash no longer matches, so the cache is refused.
            PlayerPrefs.SetString("gdf", text.Replace("\"max_daily_video_ads\": 10", "\"max_daily_video_ads\": 99"));
            // Clear drops the data in memory, so the following UseBundleInCache has to load again
            // instead of keeping the earlier values.
            model.Clear();
            // Still true: the cached copy fails its hash check, the shipped text whose MD5 is crc
            // is used, and the value reads 10 rather than 99.
            Assert.True(model.UseBundleInCache(model, "gamedata", crc));
            Assert.Equal(10, model.GetConfiguration().max_daily_video_ads);
        }

        [Fact]
        public void ClearEmptiesEverySectionIncludingArenas()
        {
            var model = NewStaticModel(new RecordingAnalytics());
            // One arena and one resource are set directly, so Clear has something to remove from
            // both sections.
            model.SetArena("BRONZE", new Zaltanix.Core.Game.Arenas.ArenaStaticModel { id = "BRONZE" });
            model.SetResource("gold", new zaltanix.resources.ResourceStaticModel { id = "gold" });

            model.Clear();

            Assert.Empty(model.Resources);
            Assert.Empty(model.Arenas);
        }

        /// <summary>
        /// A tree node that names its parent by id; the warehouse resolves that id into the parent
        /// field.
        /// </summary>
        private class Node
        {
            public string id;
            public string parentId;
            public Node parent;
        }

        private class NodeWarehouse : DataWarehouse<Node>
        {
            /// <summary>
            /// A node without a parentId resolves at once; otherwise it succeeds only if Find
            /// already knows the parent, and a false result keeps the node among FailedElements.
            /// </summary>
            protected override bool ResolveReferences(Node model)
            {
                if (model.parentId == null) return true;
                model.parent = Find(model.parentId);
                return model.parent != null;
            }
        }

        [Fact]
        public void WarehouseResolvesReferencesRegisteredOutOfOrderAndFindMissesUnknownIds()
        {
            var warehouse = new NodeWarehouse();
            var child = new Node { id = "B", parentId = "A" };
            var parent = new Node { id = "A" };

            // B is registered before A, so its parent lookup fails and B stays in FailedElements
            // with a null parent.
            warehouse.RegisterAndResolve("B", child);
            Assert.Null(child.parent);
            Assert.Equal(1, warehouse.FailedElements.Count);

            // Registering A also resolves the pending B: child.parent becomes this same object and
            // the failed list empties.
            warehouse.RegisterAndResolve("A", parent);
            Assert.Same(parent, child.parent);
            Assert.Equal(0, warehouse.FailedElements.Count);

            // Unknown ids and a null id both give null rather than throwing.
            Assert.Null(warehouse.Find("C"));
            Assert.Null(warehouse.Find((string)null));
        }
    }
}
