/*
 * Message bus event carrying the id of the clan a member left, fixed at construction.
 */
using Zaltanix.Messaging;

namespace Zaltanix.Frameworks.Clans.Events
{
    public struct ClanMemberLeaveEvent : IMessageBusEvent
    {
        private string _clanId;
        public string ClanId => _clanId;

        public ClanMemberLeaveEvent(string clanId)
        {
            _clanId = clanId;
        }
    }
}
