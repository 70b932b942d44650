/*
 * The parking steps are overridden so the car uses the VIP slot's routes. A single flag records
 * whether the car has finished parking there, and SetVisuals swaps the body mesh.
 */
using System;
using UnityEngine;
using Zaltanix.IdleMarket.Cars;

namespace Zaltanix.IdleMarket.VIP
{
    /// <summary>
    /// A VIP car: it always drives to the VIP slot, parks in it and leaves from it; its look
    /// follows the market's evolution.
    /// </summary>
    public class CarVIPView : CarView
    {
        [Serializable]
        public struct Visuals
        {
            public Mesh bodyMesh;
        }

        [SerializeField] private MeshFilter _bodyMeshFilter = default;

        private bool _parkedInVipSlot;

        public override bool EnterParking()
        {
            // The flag drops while the car drives in, so IsParkingFinished stays false until the
            // movement's callback sets it and calls ParkInFinished.
            _parkedInVipSlot = false;
            _movementView.GoToVipParkingSlot(() =>
            {
                _parkedInVipSlot = true;
                ParkInFinished();
            });
            return true;
        }

        public override void ForcePark()
        {
            // The car is placed at once with no drive and no ParkInFinished call; only the flag is
            // set.
            _movementView.ParkInVipSlotInstantly();
            _parkedInVipSlot = true;
        }

        public override void ExitParking()
        {
            _parkedInVipSlot = false;
            _movementView.LeaveParkingFromVipSlot(LeftParking);
        }

        public override bool IsParkingFinished()
        {
            return _parkedInVipSlot;
        }

        public void SetVisuals(Visuals visuals)
        {
            // With no mesh filter assigned, the visuals are ignored.
            if (_bodyMeshFilter != null)
            {
                _bodyMeshFilter.mesh = visuals.bodyMesh;
            }
        }
    }
}
