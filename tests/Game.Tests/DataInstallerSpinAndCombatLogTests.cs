/*
 * Three host-based checks: how the project container binds the player's dynamic model, how the
 * server-rolled daily spin shows in the market's gacha panel, and how the combat log filters
 * entries registered by hand. Each test starts its own GameHost and resolves what it needs from
 * the project container.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using zaltanix.coreserver.calls.gachas;
using zaltanix.coreserver.gachas;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Frameworks.CombatLog.Model;
using Zaltanix.Frameworks.CombatLog.Systems;
using Zaltanix.IdleMarket.Model;
using zaltanix.corebase;
using Player;

namespace Game.Tests
{
    public class DataInstallerSpinAndCombatLogTests
    {
        /// <summary>The project's data installer runs in the project context: the untagged player
        /// model lookups are the "localplayer" instance the boot filled.</summary>
        [Fact]
        public void DataInstallerBindsTheUntaggedDynamicModelToTheLocalPlayerOne()
        {
            using GameHost host = GameHost.Start();
            var local = host.Container.ResolveId<MarketGameDynamicModel>("localplayer");
            // The Same checks show that the untagged, interface and "localplayer" lookups all
            // return the one object.
            Assert.Same(local, host.Container.Resolve<MarketGameDynamicModel>());
            Assert.Same(local, host.Container.Resolve<IGameDynamicModel>());
            Assert.Same(local, host.Container.ResolveId<IGameDynamicModel>("localplayer"));
        }

        /// <summary>The data's daily spin, rolled by the server from its gacha definition, shows its
        /// prizes in the market's gacha panel.</summary>
        [Fact]
        public void SpinPrizesRolledByTheServerShowInTheGachaPanel()
        {
            using GameHost host = GameHost.Start();
            Assert.True(host.WaitUntil(() => host.MarketEntered, 30f), "the boot never reached the market");
            // PurchaseRewardsTests' helper GoldFromTheServer runs on this host before the spin.
            PurchaseRewardsTests.GoldFromTheServer(host);
            // The true argument makes GetComponentInChildren include inactive objects, so the
            // panel is found even while hidden.
            GachaPanel panel = Object.FindObjectOfType<Zaltanix.IdleMarket.UI.UISystem>().GetComponentInChildren<GachaPanel>(true);
            GachaPrizesModel[] prizes = null;
            // On success the panel is shown and filled with the prizes. An error fails the test at
            // once.
            host.Container.Resolve<zaltanix.gacha.GachaSpinSystem>().LaunchSpin("DAILY", p =>
            {
                prizes = p;
                panel.Show();
                panel.OnShow();
                panel.Setup(p);
            }, e => Assert.Fail("spin error " + e));
            Assert.True(host.WaitUntil(() => prizes != null, 10f), "no spin reply");

            // The definition's chests: 100-200 gold (weight 3), or 200-400 gold and 5 gems (weight 1).
            Assert.Equal("gold", prizes[0].json);
            Assert.Equal(GachaType.RESOURCES, prizes[0].Type);
            Assert.InRange(prizes[0].value, 100, 400);
            // The gems prize only comes with the rarer chest, so a single prize passes. Otherwise
            // the second prize must be 5 gems and highlighted.
            Assert.True(prizes.Length == 1 || (prizes[1].json == "gems" && prizes[1].value == 5 && prizes[1].highlight));
            IconGachaView[] views = panel.GetComponentsInChildren<IconGachaView>();
            // Each icon's sprite name is its prize's json plus "Icon", in prize order.
            Assert.Equal(prizes.Select(p => p.json + "Icon"), views.Select(v => v.imgHolder.sprite.name));
            // The prize values appear among the screen texts in the same order.
            Assert.Equal(prizes.Select(p => "GachaPrizeValue: " + p.value), host.ScreenTexts().Where(t => t.StartsWith("GachaPrizeValue")));
        }

        /// <summary>The combat log's entries, made by its factory into its warehouse, filtered by
        /// outcome, by attack or defense and by context.</summary>
        [Fact]
        public void CombatLogFindsEntriesByVictoryTypeAndContext()
        {
            using GameHost host = GameHost.Start();
            // Only the boot tasks are awaited, not the market.
            Assert.True(host.WaitUntil(() => host.Kernel.tasks.bootCompleted, 30f), "the boot never completed");
            var factory = host.Container.Resolve<CombatLogEntryFactory>();
            var entries = host.Container.Resolve<IWarehouse<ICombatLogEntry>>();
            foreach (var data in new[]
            {
                new CombatLogEntryDynamicModel { id = "won-attack", isVictory = true, context = "arena" },
                new CombatLogEntryDynamicModel { id = "lost-defense", isDefense = true, context = "arena" },
                new CombatLogEntryDynamicModel { id = "won-defense", isVictory = true, isDefense = true, context = "raid" },
            })
            {
                // Each entry from the factory is tied to its data and registered under the data's
                // id.
                var entry = (CombatLogEntry)factory.Create();
                entry.AssociateWith(data);
                entries.Register(data.id, entry);
            }
            var log = host.Container.Resolve<ICombatLogSystem>();
            // Ids sorts the result, so the assertions do not depend on the order of the entries.
            string[] Ids(string context, EVictoryFilter victory, ETypeFilter type) => log.FindEntries(context, victory, type).Select(e => e.Id).OrderBy(i => i).ToArray();

            // An empty context with both filters at None returns all three entries, across both
            // contexts.
            Assert.Equal(new[] { "lost-defense", "won-attack", "won-defense" }, Ids("", EVictoryFilter.None, ETypeFilter.None));
            Assert.Equal(new[] { "won-attack", "won-defense" }, Ids("", EVictoryFilter.Victory, ETypeFilter.None));
            // Defeat matches lost-defense, the only entry without isVictory.
            Assert.Equal(new[] { "lost-defense" }, Ids("", EVictoryFilter.Defeat, ETypeFilter.None));
            // Attack matches won-attack, the only entry without isDefense.
            Assert.Equal(new[] { "won-attack" }, Ids("", EVictoryFilter.None, ETypeFilter.Attack));
            // The raid context together with Victory and Defense narrows the result to
            // won-defense.
            Assert.Equal(new[] { "won-defense" }, Ids("raid", EVictoryFilter.Victory, ETypeFilter.Defense));
        }
    }
}
