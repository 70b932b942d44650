/*
 * Checks how a Stat adds up modifiers on its Character, Equipped and Modified layers, how
 * StatModifierFactory turns text into modifiers, how the min/max locker decorators hold a value
 * inside bounds, and how a RatioBasedLinker adds a share of another stat. Each test builds fresh
 * stats and reads back values worked out by hand, so every expected number can be traced from the
 * steps before it.
 */
using UniRx;
using Xunit;
using Zaltanix.RPG.Stats;
using Zaltanix.RPG.Stats.Linking;

namespace Game.Tests
{
    /// <summary>
    /// RPG stats, the characters' rules: layered modifiers, the factory's parsing, the lockers' bounds
    /// and linked stats.
    /// </summary>
    public class StatsTests
    {
        /// <summary>
        /// xUnit makes a new test-class instance for each test method, so each test gets its own
        /// factory.
        /// </summary>
        private readonly StatModifierFactory factory = new StatModifierFactory();

        [Fact]
        public void ParsedModifiersStackOnTheirLayersAndComeOffAgain()
        {
            var stat = new Stat(StatType.HP, 100);
            // The Equipped layer reads 110 here because the "%10" text gives a 10% raise on a base
            // of 100.
            stat.AddModifier(factory.Parse("%10", StatType.HP, false, false, EStatValueType.Equipped));
            Assert.Equal(110, stat.GetValue(EStatValueType.Equipped));
            // The plain "5" lands on the default layer, so the current value reads 110 + 5 = 115.
            stat.AddModifier(factory.Parse("5", StatType.HP, false));
            Assert.Equal(115, stat.GetCurrentValue());
            StatModifier half = factory.Parse("*0.5", StatType.HP, false);
            stat.AddModifier(half);
            // The test expects 170 with the multiplier added. Deleting that same instance on the
            // next lines brings the value back to 115.
            Assert.Equal(170, stat.GetCurrentValue());
            stat.DeleteModifier(half);
            Assert.Equal(115, stat.GetCurrentValue());
            // The fourth argument asks for rounding. The test expects this 15% to add exactly 16.
            stat.AddModifier(factory.Parse("%15", StatType.HP, false, true));
            Assert.Equal(115 + 16, stat.GetCurrentValue());
            // None of the modifiers added so far reach the Character layer, so it keeps its base
            // of 100.
            Assert.Equal(100, stat.GetValue(EStatValueType.Character));

            // Text that doesn't parse gives back the shared NullModifier instead of throwing, and
            // adding that modifier leaves 131 as it was.
            Assert.Same(StatModifier.NullModifier, factory.Parse("ten", StatType.HP, false));
            stat.AddModifier(StatModifier.NullModifier);
            Assert.Equal(131, stat.GetCurrentValue());

            // Clearing the temporary layer takes the effects of its modifiers off too.
            stat.ClearModifiers(EStatValueType.Modified);
            // Only the Equipped 10% is left after the clear, which gives 110.
            Assert.Equal(110, stat.GetCurrentValue());

            // Each watcher of the decreases sees a drop.
            int first = 0, second = 0;
            stat.OnValueDecreased().Subscribe(v => first++);
            stat.OnValueDecreased().Subscribe(v => second++);
            stat.AddModifier(factory.CreateSubModifier(StatType.HP, "hit", 10));
            // A 10-point sub-modifier lowers the value, and each of the two subscriptions is told
            // once.
            Assert.Equal((1, 1), (first, second));
        }

        [Fact]
        public void RoundedPercentageOnTheEquippedLayerFollowsItsValueType()
        {
            var stat = new Stat(StatType.HP, 47);
            stat.AddModifier(factory.Parse("%15", StatType.HP, false, true, EStatValueType.Equipped));
            // With rounding on, 15% on top of 47 is expected to come out as exactly 54.
            Assert.Equal(54, stat.GetValue(EStatValueType.Equipped));
        }

        [Fact]
        public void ACharacterLayerModifierRaisesEveryLayer()
        {
            var stat = new Stat(StatType.HP, 100);
            stat.AddModifier(factory.CreateAddModifier(StatType.HP, "base", 10, false, EStatValueType.Character));
            // A Character-layer modifier shows up in both the Character reading and the current
            // value.
            Assert.Equal(110, stat.GetValue(EStatValueType.Character));
            Assert.Equal(110, stat.GetCurrentValue());
        }

        [Fact]
        public void LockersKeepTheValueWithinTheirBounds()
        {
            var hp = new Stat(StatType.HP, 100);
            var max = new MaxStatLockerDecorator(hp);
            hp.AddModifier(factory.CreateSubModifier(StatType.HP, "hit", 30));
            StatModifier heal = factory.CreateAddModifier(StatType.HP, "heal", 50);
            max.AddModifier(heal);
            // The hit brought HP to 70. A heal of 50 through the max locker only lifts it back to
            // 100, not to 120.
            Assert.Equal(100, hp.GetCurrentValue());
            max.DeleteModifier(heal);
            // Deleting the capped heal takes off only the 30 that was applied, so HP returns to
            // 70.
            Assert.Equal(70, hp.GetCurrentValue());
            // A modifier within the bound passes through unchanged, and comes off again.
            StatModifier smallHeal = factory.CreateAddModifier(StatType.HP, "small heal", 10);
            max.AddModifier(smallHeal);
            max.DeleteModifier(smallHeal);
            Assert.Equal(70, hp.GetCurrentValue());

            var floorAtFive = new MinStatLockerDecorator(new Stat(StatType.HP, 10), 5);
            StatModifier scratch = factory.CreateSubModifier(StatType.HP, "scratch", 2);
            floorAtFive.AddModifier(scratch);
            floorAtFive.DeleteModifier(scratch);
            Assert.Equal(10, floorAtFive.GetCurrentValue());
            floorAtFive.AddModifier(factory.CreateSubModifier(StatType.HP, "hit", 30));
            // A hit of 30 on 10 would go below the floor, so the value stops at 5.
            Assert.Equal(5, floorAtFive.GetCurrentValue());

            var both = new MaxAndMinStatLockerDecorator(new Stat(StatType.HP, 20));
            both.AddModifier(factory.CreateMultModifier(StatType.HP, "x", -3));
            // Multiplying 20 by -3 is held at 0 by the combined locker.
            Assert.Equal(0, both.GetCurrentValue());
        }

        [Fact]
        public void ALinkedStatAddsItsShareUntilRemoved()
        {
            var strength = new Stat(StatType.MAX_HP, 50);
            var hp = new Stat(StatType.HP, 10);
            var linker = new RatioBasedLinker(strength, 0.5f);
            hp.AddLinker(linker);
            // Half of the source's 50 is 25, and 10 + 25 gives 35.
            Assert.Equal(35, hp.GetCurrentValue());
            // The share taken off is the one added, though the source has grown since.
            strength.AddModifier(factory.CreateAddModifier(StatType.MAX_HP, "training", 20));
            hp.RemoveLinker(linker);
            // The source is now 70, but removing the linker takes off the 25 it added, not 35.
            Assert.Equal(10, hp.GetCurrentValue());
        }
    }
}
