/*
 * Unit tests, with no host: a binary search tree, a list whose entries expire on a clock the test
 * sets, micro-tasks chained with Then, and the assertion system's checks that return false instead
 * of throwing.
 */
using System;
using System.Collections.Generic;
using Xunit;
using Zaltanix.Collections.Trees.BinaryTree;
using Zaltanix.Core.Game.Utils;
using Zaltanix.Frameworks.Assertion.Systems;
using Zaltanix.Kernel.Collections;
using Zaltanix.Kernel.Tasking;

namespace Game.Tests
{
    /// <summary>
    /// Collections, utilities and the assertion system.
    /// </summary>
    public class CollectionsTests
    {
        /// <summary>
        /// A clock the test sets by hand, passed to the expirable list as its time source.
        /// </summary>
        private class Clock : ITimeProvider
        {
            public int Time { get; set; }
        }

        [Fact]
        public void BinaryTreeInsertsFindsRemovesAndThrows()
        {
            var tree = new BinaryTree<int>();
            // Inserted in this order, 5 is the root with 3 and 8 below it, and 1 and 4 hang under
            // 3.
            foreach (int i in new[] { 5, 3, 8, 1, 4 }) tree.Insert(i);
            Assert.Equal(4, tree.Find(4));
            Assert.Equal(1, tree.FindMin());
            Assert.Equal(8, tree.FindMax());
            tree.Remove(3);
            Assert.Equal(4, tree.Count());
            // Removing 3, a node with two children, leaves four items. Find now returns 0, the
            // default int, for the missing value.
            Assert.Equal(0, tree.Find(3));
            tree.RemoveMin();
            // Once 1 is removed as the minimum, 4 is the smallest value left.
            Assert.Equal(4, tree.FindMin());
            // Only the exception type names are checked, both for a duplicate insert and for
            // removing a value that is absent.
            Assert.Equal("DuplicateItemException", Assert.ThrowsAny<Exception>(() => tree.Insert(5)).GetType().Name);
            Assert.Equal("ItemNotFoundException", Assert.ThrowsAny<Exception>(() => tree.Remove(42)).GetType().Name);
            tree.Clear();
            // RemoveMin throws on an empty tree, and Count stays 0.
            Assert.ThrowsAny<Exception>(() => tree.RemoveMin());
            Assert.Equal(0, tree.Count());
        }

        [Fact]
        public void ExpirableListDropsWhatExpiredAndTracksReplacedItems()
        {
            var clock = new Clock { Time = 100 };
            // Entries live 30 time units from when they are added.
            var list = new ExpirablePartialUniqueList<string>(clock, 30);
            list.Add("a");
            clock.Time = 120;
            Assert.False(list.IsExpired("a"));
            // Added at 100 with a lifetime of 30, an entry has 130 − 120 = 10 units left at time
            // 120.
            Assert.Equal(10, list.CalculateTimeToExpire("a"));
            clock.Time = 130;
            // At 130 the age equals the lifetime and the entry already counts as expired, so the
            // bound is inclusive.
            Assert.True(list.IsExpired("a"));

            // Replacing through the indexer gives "b" a fresh lifetime and marks it as partial.
            list[0] = "b";
            Assert.False(list.IsExpired("b"));
            Assert.True(list.IsPartial("b"));
            list.Add("a");
            // Adding "a" again gives two entries, because the replaced "a" is no longer in the
            // list.
            Assert.Equal(2, list.Count);
        }

        [Fact]
        public void MicroTaskRunsItsFollowUpsOrReportsItsError()
        {
            var log = new List<string>();
            MicroTaskFactory.CreateMicroTask(() => log.Add("task")).Then(() => log.Add("then")).Run();
            Assert.Equal(new[] { "task", "then" }, log);

            object error = null;
            MicroTaskFactory.CreateMicroTask(() => throw new InvalidOperationException("no"), e => error = e)
                .Then(() => log.Add("skipped")).Run();
            // The error handler receives the thrown exception, and the Then step never runs, so
            // the log keeps its two entries.
            Assert.IsType<InvalidOperationException>(error);
            Assert.Equal(2, log.Count);
        }

        [Fact]
        public void AssertionsCompareBoxedValuesByValue()
        {
            var assertions = new AssertionSystem(new AssertionSystemSettings(), new Zaltanix.Core.Analytics.EditorAnalyticsProvider());
            // Two separately boxed 5s count as equal, so the comparison is by value.
            Assert.True(assertions.IsEqual((object)5, (object)5));
            Assert.False(assertions.IsNotEqual((object)5, (object)5));
            Assert.True(assertions.IsNotEqual(new object(), null));
            // A failed IsTrue check returns false instead of throwing.
            Assert.False(assertions.IsTrue(false, "fails without throwing"));
        }
    }
}
