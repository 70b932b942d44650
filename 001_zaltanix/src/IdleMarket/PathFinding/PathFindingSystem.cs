/*
 * Wraps the A* Pathfinding graph scanning: Init subscribes to the post-scan event and runs a first
 * scan, Manage forces a full rescan and clears the invalidation flag, and every completed scan
 * bumps gridVersion. Dispose removes the event handler that Init added, so the two are meant to be
 * called as a pair.
 */
using UnityEngine;
using Pathfinding;
using Zenject;
using Zaltanix.Core.Game.Messages;
using Zaltanix.IdleMarket;
using Zaltanix.IdleMarket.Model;

namespace Zaltanix.IdleMarket.PathFinding
{
    class PathFindingSystem
    {
        public int gridVersion { get; private set; }

        bool pathfindingInvalidated = false;

        Vector3 _safePathFrom;
        Vector3 _safePathTo;

        GraphUpdateObject guo;

        public void Init() {
            gridVersion = 0;
            AstarPath.OnPostScan += OnRebuildEnds;
            ResetPathfinding();
        }

        /// <summary>
        /// The bounds box is created once and reused on later calls; every call also triggers a
        /// full graph scan.
        /// </summary>
        private void ResetPathfinding()
        {
            if(guo == null) {
                guo = new GraphUpdateObject(new Bounds(new Vector3(0, 0, 0), new Vector3(100, 100, 100)));
            }

            guo.setTag = 0;
            guo.modifyTag = true;

            AstarPath.active.Scan();
        }

        public void Dispose()
        {
            AstarPath.OnPostScan -= OnRebuildEnds;
        }

        public void InvalidatePathFinding()
        {
            pathfindingInvalidated = true;
        }

        public void Manage()
        {                       
            Debug.Log("Rebuilding...");
            AstarPath.active.Scan();
            pathfindingInvalidated = false;
        }

        /// <summary>
        /// A copy of gridVersion held elsewhere can be compared with the current value to tell
        /// whether a rescan has completed since it was taken.
        /// </summary>
        void OnRebuildEnds(AstarPath script)
        {
            Debug.Log("Rebuild complete!");
            gridVersion++;
        }
    }
}
