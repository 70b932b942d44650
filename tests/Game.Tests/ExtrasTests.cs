/*
 * Two separate checks. The first boots to the market and checks the frame rate and a snapshot
 * camera that is off until TakeSnapshot and off again shortly after. The second checks VoxelCell's
 * span list, where a span overlapping an existing one merges with it and the others stay in order.
 */
using Pathfinding.Voxels;
using Player;
using UnityEngine;
using Xunit;
using Zaltanix.Core.Utils;

namespace Game.Tests
{
    public class ExtrasTests
    {
        [Fact]
        public void BootSetsTheFrameRateAndTheSnapshotCameraClosesAfterItsExposure()
        {
            using GameHost host = GameHost.Start();
            Assert.True(host.WaitUntil(() => host.MarketEntered, 30f));
            Assert.Equal(60, Application.targetFrameRate);

            var snapshot = host.Find<SnapshotCamera>();
            var camera = snapshot.GetComponent<Camera>();
            Assert.False(camera.enabled);
            // The snapshot's target texture is half the screen's width.
            Assert.Equal(Screen.width / 2, snapshot.targetTexture.width);
            snapshot.TakeSnapshot();
            Assert.True(camera.enabled);
            host.Wait(0.2f);
            // After 0.2 s of frames the camera is off again.
            Assert.False(camera.enabled);
        }

        [Fact]
        public void VoxelSpansMergeWhenTheyTouchAndStaySortedOtherwise()
        {
            var cell = new VoxelCell();
            cell.AddSpan(10, 20, 1, 2);
            cell.AddSpan(0, 5, 1, 2);
            // 18..30 overlaps 10..20, so the two merge into 10..30, while 0..5 stays a separate
            // first span.
            cell.AddSpan(18, 30, 3, 2);

            Assert.Equal(0u, cell.firstSpan.bottom);
            Assert.Equal(5u, cell.firstSpan.top);
            VoxelSpan merged = cell.firstSpan.next;
            Assert.Equal(10u, merged.bottom);
            Assert.Equal(30u, merged.top);
            Assert.Null(merged.next);
        }
    }
}
