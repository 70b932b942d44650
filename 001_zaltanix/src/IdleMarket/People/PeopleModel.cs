/*
 * Holds the plain per-person data that the controller, its view and every state object read and
 * write through one shared reference. The status enum lists more values than the controller has
 * states for. The car-derived properties fall back to fixed values when no car is set.
 */
using Zaltanix.IdleMarket.Cars;
using Zaltanix.IdleMarket.Checkout;
using Zaltanix.IdleMarket.Generators;
using UnityEngine;

namespace Zaltanix.IdleMarket.People
{
    public class PeopleModel
    {        
        public enum eStatus
        {
            PARKING,
            WAITING,
            WAY_TO_SHOP_QUEUE,
            WAY_TO_EMPLOYEE,
            WAY_TO_CHECKOUT,
            CHECKOUT,
            WAY_TO_PARKING,
            EXIT,
            EXIT_BRIDGE,
            VIP_PATH,
            WAY_TO_BUY_TICKETS,
            BUYING_TICKETS,
            WAY_TO_WC,
            WAITING_WC,
            NONE
        }

        public enum RewardType
        {
            None,
            Money,
            Gems,
            MoneyFromMissingGems
        }

        public int id;
        /// <summary>
        /// Set by the controller's EnterStatus before the new state's Enter runs.
        /// </summary>
        public eStatus status;
        public double accumulatedCash;
        /// <summary>
        /// Seconds added to the waiting zone's time limit for the next stay; the waiting state's
        /// Exit resets it to 0.
        /// </summary>
        public float extraTimeForNextWaitInZone;
        public RewardType reward;
        public bool isVIP;
        public int rewardVIPGems;
        public float rewardVIPMoneyMultiplier;

        /// <summary>
        /// Bit mask of visited zones, one bit per zone id, while totalVisitedZones counts every
        /// MarkHasVisited call, repeats included.
        /// </summary>
        public int visitedZonesORed;
        public int totalVisitedZones;
        
        public EmployeeController targetEmployee;
        public Vector3 targetPosition;
        public GeneratorController targetZone;
        public CheckoutController checkoutController;
        public CarController car;
        public bool walkingOut;

        public int parkingSlot
        {
            get
            {
                if(car == null)
                {
                    // -2 means no car, as for a person started from a bus.
                    return -2;
                }
                return car.Model.parkingSlotIndex;
            }
        }

        public bool IsCarParkedUnderground
        {
            get
            {
                if(car == null)
                {
                    return false;
                }
                return car.Model.IsParkingSlotUnderground;
            }
        }

        public bool HasCarParkingSlotAssigned
        {
            get
            {
                if(car == null)
                {
                    return false;
                }
                return car.Model.HasParkingSlot;
            }
        }

        public bool hasArrivedToZone;
        public bool targetReached;
    }
}
