// Stand-in for the A* Pathfinding Project plug-in: a Seeker answers each request with a plain
// path from start to end on the next frame; a scan raises OnPostScan; voxel spans hold their data.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public delegate void OnPathDelegate(Path p);

    public delegate void OnScanDelegate(AstarPath script);

    public class Path
    {
        private readonly HashSet<object> _claims = new HashSet<object>();

        public List<Vector3> vectorPath = new List<Vector3>();

        public bool error;

        public string errorLog = "";

        public void Claim(object o) { _claims.Add(o); }

        public void Release(object o) { _claims.Remove(o); }
    }

    public class ABPath : Path
    {
        public Vector3 startPoint;

        public Vector3 endPoint;

        public static ABPath Construct(Vector3 start, Vector3 end, OnPathDelegate callback = null)
        {
            var p = new ABPath { startPoint = start, endPoint = end };
            p.vectorPath.Add(start);
            p.vectorPath.Add(end);
            return p;
        }
    }

    public class Seeker : MonoBehaviour
    {
        public OnPathDelegate pathCallback;

        public Path StartPath(Vector3 start, Vector3 end) { return StartPath(start, end, null); }

        public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback)
        {
            ABPath p = ABPath.Construct(start, end);
            _pending = StartCoroutine(Deliver(p, callback ?? pathCallback));
            return p;
        }

        private Coroutine _pending;

        /// <summary>The request not yet answered is dropped: its callback never runs.</summary>
        public void CancelCurrentPathRequest(bool pool = true)
        {
            if (_pending != null) StopCoroutine(_pending);
            _pending = null;
        }

        private IEnumerator Deliver(Path p, OnPathDelegate callback)
        {
            yield return null;
            callback?.Invoke(p);
        }
    }

    public class AstarPath : MonoBehaviour
    {
        public static AstarPath active;

        public static OnScanDelegate OnPostScan;

        private void Awake() { active = this; }

        public void Scan() { OnPostScan?.Invoke(this); }

        public void UpdateGraphs(GraphUpdateObject ob) { }
    }

    public class GraphUpdateObject
    {
        public Bounds bounds;

        public int setTag;

        public bool modifyTag;

        public GraphUpdateObject(Bounds b) { bounds = b; }
    }
}

namespace Pathfinding.Util
{
    /// <summary>The plug-in's utility namespace; VoxelCell imports it and calls nothing from it.</summary>
    internal static class UtilNamespace { }
}

namespace Pathfinding.Voxels
{
    public class VoxelSpan
    {
        public uint bottom;
        public uint top;
        public int area;
        public VoxelSpan next;

        public VoxelSpan(uint bottom, uint top, int area)
        {
            this.bottom = bottom;
            this.top = top;
            this.area = area;
        }
    }
}
