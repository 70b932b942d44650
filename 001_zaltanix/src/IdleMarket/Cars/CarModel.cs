/*
 * Holds the mutable state of one car, shared between CarController and the parking code: id, VIP
 * flag, passengers and their return count, travel phase, queue slot and parking slot indices.
 */
using System.Collections.Generic;
using Zaltanix.IdleMarket.Parking;
using Zaltanix.IdleMarket.People;
using UnityEngine;

namespace Zaltanix.IdleMarket.Cars
{
    public class CarModel
    {
        public int id;
        public bool isVIP;
        public int returnedPeopleCount;

        /// <summary>
        /// Sentinels for parkingSlotIndex: -1 marks an underground slot and -2 no slot, so
        /// HasParkingSlot is also true for underground cars.
        /// </summary>
        public const int PARKING_SLOT_UNDERGROUND = -1;
        public const int NO_PARKING_SLOT_INDEX = -2;
        public const int PARKING_BUS_STOP = 1000;

        #region Computed properties

        public bool IsParkingSlotUnderground => parkingSlotIndex == PARKING_SLOT_UNDERGROUND;
        public bool HasParkingSlot => parkingSlotIndex != NO_PARKING_SLOT_INDEX;

        #endregion

        public CarView Owner { get; set; }
        /// <summary>
        /// For example, id 7 gives "Car_7".
        /// </summary>
        public string Id => "Car_" + id;
        /// <summary>
        /// Counts as parked in either the surface or the underground parked phase.
        /// </summary>
        public bool IsParked => TravelPhase == CarMovementView.Phase.Parked || TravelPhase == CarMovementView.Phase.ParkedUnderground;
        public bool IsParkedFacingRight { get; set; }
        public bool IsParkedFacingLeft { get; set; }
        public ParkingSlot UsedSlot { get; set; }
        public CarMovementView.Phase TravelPhase { get; set; }
        public int QueueSlotIndex { get; set; }

        public List<PeopleController> peopleInside = new List<PeopleController>();

        public int parkingSlotIndex = NO_PARKING_SLOT_INDEX;
        /// <summary>
        /// Starts with the no-slot sentinel and is used only when parkingSlotIndex marks an
        /// underground slot.
        /// </summary>
        public int undergroundParkingSlotIndex = NO_PARKING_SLOT_INDEX;

        public CarModel(int id)
        {
            this.id = id;
        }
    }
}
