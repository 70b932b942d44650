using UnityEngine;

namespace Zaltanix.IdleMarket.Parking
{
    /// <summary>
    /// Tracks the underground slots with two parallel flags per index: reserved (claimed by a car
    /// on its way) and parked (car arrived). Both arrays always have Capacity entries after Resize.
    /// </summary>
    public class ParkingUndergroundLane : MonoBehaviour
    {
        #region References

        [Header("Parameters")]
        [SerializeField] public int Capacity;
        
        [Header("References")]
        [SerializeField] public Transform[] EntryPath;
        [SerializeField] public Transform[] ExitPath;
        [SerializeField] public Transform[] Walkway;

        #endregion

        #region Properties

        /// <summary>
        /// How many of the slots are reserved.
        /// </summary>
        public int ReservedSlotsCount
        {
            // Counts reserved flags, so a slot counts here from reservation until FreeSlot,
            // whether or not the car has arrived yet.
            get
            {
                var result = 0;
                for (var i = 0; i < _isReserved.Length; i++)
                {
                    if (_isReserved[i])
                    {
                        result++;
                    }
                }

                return result;
            }
        }
        
        /// <summary>
        /// How many of the slots are used (contains a car).
        /// </summary>
        public int UsedSlotsCount
        {
            // Counts only arrived cars; a reserved slot whose car is still driving is not
            // included.
            get
            {
                var result = 0;
                for (var i = 0; i < _isCarParked.Length; i++)
                {
                    if (_isCarParked[i])
                    {
                        result++;
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// The total capacity of slots within this lane.
        /// </summary>
        public int TotalSlotsCount => Capacity;

        /// <summary>
        /// How many of the slots within this lane are available (not taken by another car).
        /// </summary>
        public int AvailableSlotsCount => TotalSlotsCount - ReservedSlotsCount;
        
        /// <summary>
        /// How many of the slots within this lane are visually available (not taken by another car).
        /// </summary>
        public int VisuallyAvailableSlotsCount => TotalSlotsCount - UsedSlotsCount;

        /// <summary>
        /// Tells whether if branch had or not a slot available
        /// </summary>
        public bool HasSlotAvailable => AvailableSlotsCount > 0;

        #endregion

        #region Private Fields

        /// <summary>
        /// When true, the slot at given index is used and cannot be assigned to new car.
        /// </summary>
        bool[] _isCarParked;
        
        /// <summary>
        /// When true, the slot at the given index has been reserved for new car only.
        /// </summary>
        bool[] _isReserved;

        #endregion

        /// <summary>
        /// Must run before any slot query, since the flag arrays stay null until the first Resize.
        /// </summary>
        public void Initialize()
        {
            Resize(capacity: Capacity);
        }

        /// <summary>
        /// Resize this underground lane by setting it new capacity.
        /// </summary>
        /// <param name="capacity"></param>
        public void Resize(int capacity)
        {
            // Keeps existing flags for indexes below the new size, so cars already parked survive
            // a growth. Shrinking drops every flag at or above the new size.
            Debug.Log($"#Parking# Resizing underground parking to {capacity}");

            Capacity = capacity;

            _isCarParked = Resize(_isCarParked, capacity);
            _isReserved = Resize(_isReserved, capacity);
        }

        /// <summary>
        /// Copies the overlap of old and new lengths into a fresh array. With a null source the
        /// result is all false. Example: source of 4, size 2 keeps entries 0 and 1.
        /// </summary>
        private static bool[] Resize(bool[] source, int size)
        {
            var result = new bool[size];
            if (source != null)
            {
                for (var i = 0;
                    i < source.Length && i < size;
                    i++)
                {
                    result[i] = source[i];
                }
            }


            return result;
        }

        /// <summary>
        /// Returns the lowest unreserved index, or -1 when every slot is reserved or capacity is 0.
        /// Parked-but-unreserved slots still count as selectable here.
        /// </summary>
        public int SelectAvailableSlotIndex()
        {
            for (var i = 0; i < _isReserved.Length; i++)
            {
                if (_isReserved[i] == false)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Tells you whether parking slot is reserved or not.
        /// If slot index is -1 or out of bounds, false is returned.
        /// </summary>
        /// <param name="slotIndex"></param>
        /// <returns></returns>
        public bool IsSlotReserved(int slotIndex)
        {
            if (slotIndex < 0) return false;
            if (slotIndex >= _isReserved.Length) return false;
            
            return _isReserved[slotIndex];
        }
        
        /// <summary>
        /// Tells you whether parking slot is used or not.
        /// If slot index is -1 or out of bounds, false is returned.
        /// </summary>
        /// <param name="slotIndex"></param>
        /// <returns></returns>
        public bool IsCarParked(int slotIndex)
        {
            if (slotIndex < 0) return false;
            if (slotIndex >= _isCarParked.Length) return false;
            
            return _isCarParked[slotIndex];
        }
        
        /// <summary>
        /// Tells you whether slot is not used and not reserved at the same time.
        /// </summary>
        /// <param name="slotIndex"></param>
        /// <returns></returns>
        public bool IsFree(int slotIndex)
        {
            // Both arrays are checked because a slot is free only when neither flag is set.
            if (slotIndex < 0) return false;
            if (slotIndex >= _isReserved.Length) return false;
            if (slotIndex >= _isCarParked.Length) return false;

            if (_isReserved[slotIndex]) return false;
            if (_isCarParked[slotIndex]) return false;
            
            return true;
        }

        /// <summary>
        /// Declare that parking slot is now reserved.
        /// Use this method when car enter into the slot.
        /// </summary>
        /// <param name="slotIndex"></param>
        public void ReserveSlot(int slotIndex)
        {
            // Out-of-range indexes are ignored silently, including the -1 returned by
            // SelectAvailableSlotIndex.
            if (slotIndex >= 0 && slotIndex < _isReserved.Length)
            {
                _isReserved[slotIndex] = true;
            }
        }
        
        /// <summary>
        /// Declare that parking slot is now used.
        /// Use this method when car actually arrives at its slot.
        /// </summary>
        /// <param name="slotIndex"></param>
        public void UseSlot(int slotIndex)
        {
            if (slotIndex >= 0 && slotIndex < _isCarParked.Length)
            {
                _isCarParked[slotIndex] = true;
            }
        }
        
        /// <summary>
        /// Declare that parking slot is now free.
        /// Use this method when car has left the parking and so its slot.
        /// </summary>
        /// <param name="slotIndex"></param>
        public void FreeSlot(int slotIndex)
        {
            // Clears both flags together, so a freed slot becomes selectable and counts as
            // visually empty again.
            if (slotIndex >= 0 && slotIndex < _isReserved.Length && slotIndex < _isCarParked.Length)
            {
                _isReserved[slotIndex] = false;
                _isCarParked[slotIndex] = false;
            }
        }
    }
}
