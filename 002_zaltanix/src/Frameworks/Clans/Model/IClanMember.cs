using Zaltanix.Frameworks.MVC;

namespace Zaltanix.Frameworks.Clans.Model
{
    /// <summary>
    /// A clan member as the server lists it.
    /// </summary>
    public interface IClanMember : IModel
    {
        string nick { get; set; }
        int elo { get; set; }
        int level { get; set; }
    }
}
