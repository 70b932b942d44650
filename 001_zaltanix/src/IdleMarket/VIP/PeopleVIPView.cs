using Zaltanix.IdleMarket.People;

namespace Zaltanix.IdleMarket.VIP
{
    /// <summary>
    /// The view of a VIP person: a person's view that walks the VIP path.
    /// </summary>
    public class PeopleVIPView : PeopleView
    {
    }
}
