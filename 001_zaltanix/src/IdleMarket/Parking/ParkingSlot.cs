using UnityEngine;

namespace Zaltanix.IdleMarket.Parking
{
    /// <summary>
    /// One surface parking place of a lane. A car reserves it on its way, uses it once parked and
    /// frees it when it leaves. InPoint is where the car turns into the slot from the lane;
    /// ParkedPoint is where it stands when parked.
    /// </summary>
    public class ParkingSlot : MonoBehaviour
    {
        [SerializeField] public Transform InPoint;
        [SerializeField] public Transform ParkedPoint;

        /// <summary>
        /// Unique over every lane of the parking; set by the lane's Initialize.
        /// </summary>
        public int GlobalIndex { get; set; }

        public bool IsReserved { get; private set; }

        public bool IsUsed { get; private set; }

        public Vector3 Position => ParkedPoint != null ? ParkedPoint.position : transform.position;

        public void Reserve()
        {
            IsReserved = true;
        }

        public void Use()
        {
            IsUsed = true;
        }

        public void Free()
        {
            IsReserved = false;
            IsUsed = false;
        }
    }
}
