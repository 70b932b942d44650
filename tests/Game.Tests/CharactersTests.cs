using Player;
using Xunit;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.RPG.Stats;
using zaltanix.core.model.character;
using zaltanix.corebase;

namespace Game.Tests
{
    /// <summary>
    /// Characters: the boot's TaskInitWarehouses makes the main character through
    /// CharacterFactory, and the items of its owner-affecting bag change its stats.
    /// </summary>
    public class CharactersTests
    {
        [Fact]
        public void TheBootsMainCharacterWearsItsBagsItems()
        {
            using GameHost host = GameHost.Start();
            var characters = host.Container.Resolve<IWarehouse<Character>>();
            // The login's data keeps the main character under "MAIN_PLAYER-" plus the user id.
            Character Hero() => characters.Find("MAIN_PLAYER-" + host.Container.Resolve<zaltanix.corebase.user.UserController>().GetIdUser());
            Assert.True(host.WaitUntil(() => Hero() != null, 30f), "the warehouses were never filled");
            Character hero = Hero();

            Assert.Equal(110, hero.GetStat(StatType.MAX_HP).GetValue(EStatValueType.Equipped));
            Assert.Equal(100, hero.GetStatValue(StatType.HP));
            hero.UnEquipitem(host.Container.Resolve<IWarehouse<Item>>().Find("amulet1"));
            Assert.Equal(100, hero.GetStatValue(StatType.MAX_HP));
        }
    }
}
