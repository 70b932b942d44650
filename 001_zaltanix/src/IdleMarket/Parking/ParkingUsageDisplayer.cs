/*
 * Shows on a TextMeshPro label how many parking slots, surface plus underground, have no car
 * parked; since ShowInternal is empty, the label only changes when Refresh runs.
 */
using TMPro;
using UnityEngine;

namespace Zaltanix.IdleMarket.Parking
{
    /// <summary>
    /// Its purpose is to display how many parking slots are free/availaible.
    /// </summary>
    public class ParkingUsageDisplayer : UI.DisplayerBase<ParkingVisualModel>
    {
        [SerializeField] TextMeshPro _label;

        public int Counter { get; private set; }

        protected override void ShowInternal(ParkingVisualModel element)
        {
            
        }

        public override void Refresh()
        {
            // Despite the name, this counts slots with no parked car, so reserved but still empty
            // slots are included.
            var occupiedParkingSurfaceSlots = model.VisuallyAvailableSurfaceSlots;

            if (model.UndergroundParking != null)
            {
                var occupiedParkingUndergroundSlots = model.VisuallyAvailableUndergroundSlotsCount;
                occupiedParkingSurfaceSlots += occupiedParkingUndergroundSlots;
            }

            // N0 drops decimals and groups digits, e.g. 1234 shows as "1,234" under an English
            // culture.
            _label.text = occupiedParkingSurfaceSlots.ToString("N0");
        }
    }
}
