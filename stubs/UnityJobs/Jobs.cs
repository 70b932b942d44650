// Stand-in for Unity's Jobs and Collections packages: native arrays are managed arrays, and a
// scheduled transform job runs inline over every transform, so its handle is complete at once.
using System;
using UnityEngine;

namespace Unity.Collections
{
    public enum Allocator { Invalid, None, Temp, TempJob, Persistent }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ReadOnlyAttribute : Attribute { }

    public struct NativeArray<T> : IDisposable where T : struct
    {
        private T[] _items;

        public NativeArray(int length, Allocator allocator) { _items = new T[length]; }

        public int Length { get { return _items.Length; } }

        public bool IsCreated { get { return _items != null; } }

        public T this[int index]
        {
            get { return _items[index]; }
            set { _items[index] = value; }
        }

        public void CopyTo(NativeArray<T> array) { Array.Copy(_items, array._items, _items.Length); }

        public void Dispose() { _items = null; }
    }
}

namespace Unity.Jobs
{
    public struct JobHandle
    {
        public bool IsCompleted { get { return true; } }

        public void Complete() { }
    }
}

namespace UnityEngine.Jobs
{
    using System.Collections.Generic;
    using Unity.Jobs;

    public interface IJobParallelForTransform
    {
        void Execute(int index, TransformAccess transform);
    }

    public struct TransformAccess
    {
        private readonly Transform _transform;

        internal TransformAccess(Transform transform) { _transform = transform; }

        public Vector3 position { get { return _transform.position; } set { _transform.position = value; } }

        public Quaternion rotation { get { return _transform.rotation; } set { _transform.rotation = value; } }
    }

    public class TransformAccessArray : IDisposable
    {
        internal readonly List<Transform> transforms;

        public TransformAccessArray(int capacity) { transforms = new List<Transform>(capacity); }

        public int length { get { return transforms.Count; } }

        public void Add(Transform transform) { transforms.Add(transform); }

        public void Dispose() { transforms.Clear(); }
    }

    public static class IJobParallelForTransformExtensions
    {
        /// <summary>
        /// dependsOn is ignored in this stub; Unity's Schedule queues the job on worker threads,
        /// starts it only after that dependency, and may run its Execute calls in parallel.
        /// </summary>
        public static JobHandle Schedule<T>(this T jobData, TransformAccessArray transforms, JobHandle dependsOn = default(JobHandle)) where T : struct, IJobParallelForTransform
        {
            for (int i = 0; i < transforms.transforms.Count; i++)
            {
                Transform t = transforms.transforms[i];
                if (t != null) jobData.Execute(i, new TransformAccess(t));
            }
            return default(JobHandle);
        }
    }
}
