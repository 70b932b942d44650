/*
 * Declares what a clan model offers the game: clan details it can read and change, plus read-only
 * views of its leader, members and visual elements.
 */
using System.Collections.Generic;
using Zaltanix.Frameworks.MVC;

namespace Zaltanix.Frameworks.Clans.Model
{
    /// <summary>
    /// A clan: its details, leader, members and visual elements, over a ClanDynamicModel.
    /// </summary>
    public interface IClan : IModel
    {
        string Name { get; set; }
        string Description { get; set; }
        /// <summary>
        /// Only the leader, member list and visual elements are get-only here; every other detail
        /// also has a setter.
        /// </summary>
        string LeaderId { get; }
        IClanMember Leader { get; }
        int Score { get; set; }
        int MaxMembers { get; set; }
        string CountryCode { get; set; }
        int MembersCount { get; set; }
        IEnumerable<IClanMember> Members { get; }
        IEnumerable<string> VisualElements { get; }

        string GetVisualValue(string visualElement);
        void AssociateWith(ClanDynamicModel model);
    }
}
