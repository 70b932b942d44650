/*
 * Message bus event carrying the id of the clan a member joined, fixed at construction.
 */
using Zaltanix.Messaging;

namespace Zaltanix.Frameworks.Clans.Events
{
    public struct ClanMemberJoinEvent : IMessageBusEvent
    {
        private string _clanId;
        public string ClanId => _clanId;

        public ClanMemberJoinEvent(string clanId)
        {
            _clanId = clanId;
        }
    }
}
