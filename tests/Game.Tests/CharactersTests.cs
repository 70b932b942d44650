using Newtonsoft.Json;
using Player;
using Xunit;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.RPG.Stats;
using zaltanix.core.model.character;
using zaltanix.corebase;

namespace Game.Tests
{
    /// <summary>
    /// Characters (job 44): CharacterFactory builds a character whose owner-affecting inventory's
    /// items change its stats.
    /// </summary>
    public class CharactersTests
    {
        private class Warehouse<T> : DataWarehouse<T> { }

        [Fact]
        public void CharacterFactoryEquipsTheInventoryItemsOnItsStats()
        {
            using GameHost host = GameHost.Start();
            var item = new Item(JsonConvert.DeserializeObject<ItemStaticModel>("{\"id\":\"amulet\",\"type\":\"ITEM\",\"categories\":[\"NONE\"]}"),
                new ItemDynamicModel { id = "a1", templateId = "amulet", quantity = 1, stats_modified = new[] { "MAX_HP" }, stats_modified_values = new[] { "%10" } });
            var items = new Warehouse<Item>();
            items.Register("a1", item);
            var bag = new Inventory(JsonConvert.DeserializeObject<InventoryStaticModel>("{\"id\":\"bag\",\"affect_owner\":true,\"size\":[4],\"upgrade_cost\":[0],\"slot_groups\":[\"NONE\"]}"),
                JsonConvert.DeserializeObject<InventoryDynamicModel>("{\"id\":\"inv1\",\"templateId\":\"bag\",\"slots\":[{\"position\":0,\"itemId\":\"a1\"}]}"), items, null);
            var inventories = new Warehouse<Inventory>();
            inventories.Register("inv1", bag);

            var container = new Zenject.DiContainer(host.Container);
            container.Bind<IGameStaticModel>().FromInstance(new AssetsTests.StaticModel());
            container.Bind<IWarehouse<Inventory>>().FromInstance(inventories);
            var factory = container.Instantiate<CharacterFactory>();
            Character hero = factory.Create(JsonConvert.DeserializeObject<CharacterStaticModel>("{\"id\":\"hero\",\"max_level\":10,\"hp_curve\":\"none\",\"hp\":[50,100]}"),
                new CharacterDynamicModel { id = "c1", templateId = "hero", level = 1, inventories = new[] { "inv1" } });

            Assert.Equal(110, hero.GetStat(StatType.MAX_HP).GetValue(EStatValueType.Equipped));
            Assert.Equal(100, hero.GetStatValue(StatType.HP));
            hero.UnEquipitem(item);
            Assert.Equal(100, hero.GetStatValue(StatType.MAX_HP));
        }
    }
}
