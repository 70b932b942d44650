using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Serialization;

namespace Zaltanix.IdleMarket.Parking
{
    /// <summary>
    /// Scene-side description of one parking prefab. Lanes, queue slots and the underground level
    /// are collected from child components in Initialize, and stay null until then.
    /// </summary>
    public class ParkingVisualModel : MonoBehaviour
    {
        public ParkingLane[] Lanes { get; private set; }
        public ParkingQueueSlot[] QueueSlots { get; private set; }
        
        public ParkingUndergroundLane UndergroundParking { get; private set; }
        
        [TabGroup("Entry")]
        public Transform CarSpawnPoint;
        [TabGroup("Entry")]
        public Transform[] EntryPath;
        
        [TabGroup("Exit")]
        public Transform CarDespawnPoint;
        [TabGroup("Exit")]
        public Transform[] ExitPath;
        
        [TabGroup("Bus")]
        public Transform BusPoint;
        [TabGroup("Bus")]
        public Transform OnFootEntryPathContainer;
        [TabGroup("Bus")]
        public Transform[] OnFootExitPathContainers;

        [TabGroup("VIP")]
        public Transform VipPoint;

        [TabGroup("VIP")]
        public Transform VipClientPoint;

        [TabGroup("Others")]
        public ParkingUsageDisplayer UsageDisplayer;

        #region Surface Slot Properties

        /// <summary>
        /// The total capacity of slots within this parking.
        /// </summary>
        public int TotalSurfaceSlots
        {
            // Reads Lanes, so calling this before Initialize throws.
            get
            {
                var result = 0;
                for (var i = 0; i < Lanes.Length; i++)
                {
                    result += Lanes[i].SlotsCount;
                }

                return result;
            }
        }

        /// <summary>
        /// How many of the surface slots are available (not used and not reserved).
        /// 
        /// IMPORTANT :
        ///     This number is important becasue it allows cars to know
        ///     whether they can make reservations in the parking or not.
        /// </summary>
        public int AvailableSurfaceSlots
        {
            // Each lane counts a slot as available when it is neither used nor reserved, so
            // reserved slots already count as taken here.
            get
            {
                var result = 0;
                for (var i = 0; i < Lanes.Length; i++)
                {
                    result += Lanes[i].AvailableSlotsCount;
                }

                return result;
            }
        }
        
        /// <summary>
        /// How many of the surface slots are visually available (not used).
        /// </summary>
        public int VisuallyAvailableSurfaceSlots
        {
            // Counts reserved-but-empty slots as free, which matches what the player sees.
            get
            {
                var result = 0;
                for (var i = 0; i < Lanes.Length; i++)
                {
                    result += Lanes[i].VisuallyAvailableSlotsCount;
                }

                return result;
            }
        }

        #endregion

        #region Underground Slots Properties 

        /// <summary>
        /// The total capacity of slots within this parking.
        /// </summary>
        public int TotalUndergroundSlotsCount
        {
            get
            {
                // A parking level without an underground child reports zero for every underground
                // count.
                if (UndergroundParking == null)
                {
                    return 0;
                }

                return UndergroundParking.TotalSlotsCount;
            }
        }

        /// <summary>
        /// How many of the slots within the underground parking are available (not taken by another car).
        /// </summary>
        public int AvailableUndergroundSlotsCount
        {
            get
            {
                if (UndergroundParking == null)
                {
                    return 0;
                }

                return UndergroundParking.AvailableSlotsCount;
            }
        }
        
        /// <summary>
        /// How many of the slots within the underground parking are visually available (not taken by another car).
        /// </summary>
        public int VisuallyAvailableUndergroundSlotsCount
        {
            get
            {
                if (UndergroundParking == null)
                {
                    return 0;
                }

                return UndergroundParking.VisuallyAvailableSlotsCount;
            }
        }

        public int UsedUndergroundSlotsCount
        {
            get
            {
                if (UndergroundParking == null)
                {
                    return 0;
                }

                return UndergroundParking.UsedSlotsCount;
            }
        }

        #endregion

        #region Queue-Related Properties

        /// <summary>
        /// How many slots there is in the parking, dedicated to cars during the queue time.
        /// </summary>
        public int QueueSlotsCount => QueueSlots.Length;

        /// <summary>
        /// Tells you how many of slots within the parking, dedicated to cars during the queue time,
        /// are not already used.
        /// </summary>
        public int AvailableQueueSlotsCount
        {
            get
            {
                var result = 0;
                foreach (var slot in QueueSlots)
                {
                    if (!slot.IsUsed)
                    {
                        result++;
                    }
                }

                return result;
            }
        }

        #endregion

        /// <summary>
        /// How many slots are currently available in the parking.
        /// </summary>
        public int TotalAvailableSlots => AvailableSurfaceSlots 
                                          + AvailableUndergroundSlotsCount;
        
        /// <summary>
        /// The total capacity of slots within this parking.
        /// </summary>
        public int TotalSlots => TotalSurfaceSlots
                                 + TotalUndergroundSlotsCount;

        public void Initialize()
        {
            Debug.Log("#Parking# Initializing parking visuals.");

            // The child order returned here fixes the lane order and therefore the global slot
            // numbering in ParkingView.
            Lanes = GetComponentsInChildren<ParkingLane>();
            QueueSlots = GetComponentsInChildren<ParkingQueueSlot>();
            UndergroundParking = GetComponentInChildren<ParkingUndergroundLane>();

            if (UndergroundParking != null)
            {
                Debug.Log("#Parking# Underground parking found.");
                UndergroundParking.Initialize();
            }
            else
            {
                Debug.Log("#Parking# Underground parking not found for this parking level");
            }

            // Queue indexes follow child order, which is the order GetFirstAvailableQueueSlotIndex
            // fills the queue.
            for (var i = 0;
                i < QueueSlots.Length;
                i++)
            {
                QueueSlots[i].Index = i;
            }
        }
    }
}
