using System.Collections.Generic;
using UnityEngine;

namespace Zaltanix.IdleMarket.Parking
{
    /// <summary>
    /// A row of surface slots, entered at InPoint and left at OutPoint. A slot is available while
    /// it is neither reserved nor used; it is visually available while no car stands in it. People
    /// walk between a slot and the market along the lane's walkway.
    /// </summary>
    public class ParkingLane : MonoBehaviour
    {
        [SerializeField] public Transform InPoint;
        [SerializeField] public Transform OutPoint;

        /// <summary>
        /// Points from this lane to the market entrance, in walking order.
        /// </summary>
        [SerializeField] public Transform[] Walkway = new Transform[0];

        private ParkingSlot[] _slots = new ParkingSlot[0];

        public int SlotsCount => _slots.Length;

        public int AvailableSlotsCount
        {
            get
            {
                var result = 0;
                foreach (var slot in _slots)
                {
                    if (!slot.IsReserved && !slot.IsUsed)
                    {
                        result++;
                    }
                }
                return result;
            }
        }

        public int VisuallyAvailableSlotsCount
        {
            get
            {
                var result = 0;
                foreach (var slot in _slots)
                {
                    if (!slot.IsUsed)
                    {
                        result++;
                    }
                }
                return result;
            }
        }

        public bool HasSlotAvailable => AvailableSlotsCount > 0;

        /// <summary>
        /// Collects the child slots in order and numbers them from firstGlobalIndex.
        /// </summary>
        public void Initialize(int firstGlobalIndex)
        {
            _slots = GetComponentsInChildren<ParkingSlot>();
            for (var i = 0; i < _slots.Length; i++)
            {
                _slots[i].GlobalIndex = firstGlobalIndex + i;
            }
        }

        public ParkingSlot GetSlot(int index)
        {
            return _slots[index];
        }

        public bool HasSlot(ParkingSlot slot)
        {
            return IndexOf(slot) >= 0;
        }

        public int IndexOf(ParkingSlot slot)
        {
            return System.Array.IndexOf(_slots, slot);
        }

        public void ReserveSlot(ParkingSlot slot)
        {
            slot.Reserve();
        }

        public void UseSlot(ParkingSlot slot)
        {
            slot.Use();
        }

        public void FreeSlot(ParkingSlot slot)
        {
            slot.Free();
        }

        public ParkingSlot GetRandomAvailableSlot()
        {
            var available = new List<ParkingSlot>();
            foreach (var slot in _slots)
            {
                if (!slot.IsReserved && !slot.IsUsed)
                {
                    available.Add(slot);
                }
            }

            if (available.Count == 0)
            {
                return null;
            }

            return available[Random.Range(0, available.Count)];
        }

        /// <summary>
        /// From the slot's parked point to the lane, then along the walkway to the market.
        /// </summary>
        public Vector3[] CreatePathFromSlotToMarket(int index)
        {
            var path = new List<Vector3>();
            var slot = _slots[index];
            path.Add(slot.Position);
            path.Add(slot.InPoint != null ? slot.InPoint.position : slot.Position);
            foreach (var point in Walkway)
            {
                path.Add(point.position);
            }
            return path.ToArray();
        }

        /// <summary>
        /// The slot-to-market path walked backwards.
        /// </summary>
        public Vector3[] CreatePathFromMarketToSlot(int index)
        {
            var path = CreatePathFromSlotToMarket(index);
            System.Array.Reverse(path);
            return path;
        }
    }
}
