using Zaltanix.IdleMarket.People;

namespace Zaltanix.IdleMarket.VIP
{
    /// <summary>
    /// The view of a VIP person: a person's view that walks the VIP path.
    /// </summary>
    public class PeopleVIPView : PeopleView
    {
        /// <summary>
        /// A VIP steps out at the VIP car's client point, the end of the walk back to its car; it
        /// has no parking slot.
        /// </summary>
        public override void SpawnPerson()
        {
            SpawnAt(_marketSystem.parkingController.VipClientPoint);
        }
    }
}
