/*
 * Plain member record, bound as the concrete IClanMember. Id maps to the JSON key "id", while
 * nick, elo and level keep their lowercase names.
 */
using Zaltanix.Frameworks.MVC;
using Newtonsoft.Json;
using Zenject;

namespace Zaltanix.Frameworks.Clans.Model
{
    public class ClanMember : IClanMember
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        public string nick { get; set; }

        public int elo { get; set; }

        public int level { get; set; }
    }

    public class ClanMemberFactory : Factory<IClanMember>
    {
    }
}
