/*
 * Drives UnitWalkController through UnitWalkSystem's job clock. Each walk is advanced by one
 * StartJob/EndJob pair, and the test reads the walker's x position afterwards. A controller moves
 * only through the system it was initialized with. Pathfinding moves can take a path from the
 * system's cache by its two names, while manual paths replace the walk in progress.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Zaltanix.UnitWalk;

namespace Game.Tests
{
    public class UnitWalkTests
    {
        /// <summary>
        /// Ignores the walk callbacks, because these tests check only the position.
        /// </summary>
        private class Receiver : IUnitWalkEvents
        {
            public void OnSegmentCompleted(Vector3 newDirection) { }

            public void OnPathCompleted() { }
        }

        [Fact]
        public void ACachedPathWalksOnTheWalkSystemsClock()
        {
            var system = new UnitWalkSystem();
            system.Initialize(100f);
            var cached = new UnitWalkModel();
            cached.Segments[0] = new UnitWalkSegment { inUse = 1, Start = Vector3.zero, End = new Vector3(4, 0, 0), Displacement = new Vector3(4, 0, 0) };
            // The cached path is stored under the same two names that MoveWithPathfinding uses
            // below, so the walk follows this one 4-unit segment.
            system.AddToCache("PARKING", "MARKET", cached);

            var walker = new GameObject("walker");
            var controller = walker.AddComponent<UnitWalkController>();
            controller.speedForPath = 2f;
            controller.Initialize(system, walker.transform, new Receiver());
            controller.MoveWithPathfinding(Vector3.zero, new Vector3(4, 0, 0), "PARKING", "MARKET");

            system.StartJob(1f);
            system.EndJob();

            // One second at speed 2 covers 2 of the segment's 4 units.
            Assert.Equal(2f, walker.transform.position.x, 3);
        }

        [Fact]
        public void AManualPathReplacesTheWalkInProgressAndIsNotCached()
        {
            var system = new UnitWalkSystem();
            system.Initialize(100f);
            var walker = new GameObject("walker");
            var controller = walker.AddComponent<UnitWalkController>();
            controller.speedForPath = 2f;
            controller.Initialize(system, walker.transform, new Receiver());

            controller.MoveWithPath(new List<Vector3> { Vector3.zero, new Vector3(4, 0, 0) });
            system.StartJob(1f);
            system.EndJob();
            Assert.Equal(2f, walker.transform.position.x, 3);

            controller.MoveWithPath(new List<Vector3> { new Vector3(10, 0, 0), new Vector3(14, 0, 0) });
            system.StartJob(1f);
            system.EndJob();
            // The second path starts at 10, so one second at speed 2 gives 12. This shows the
            // walker jumped to the new path instead of carrying on from 2.
            Assert.Equal(12f, walker.transform.position.x, 3);
            // A manual path doesn't put anything into the cache.
            Assert.Null(system.GetFromCache(null, null));
        }
    }
}
