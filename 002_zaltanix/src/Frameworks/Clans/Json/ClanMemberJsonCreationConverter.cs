/*
 * Supplies Json.NET with IClanMember instances. Create ignores the requested type and the JSON
 * object and always returns a new member from the injected factory.
 */
using System;
using Zaltanix.Frameworks.Clans.Model;
using zaltanix.json;
using Newtonsoft.Json.Linq;
using Zenject;

namespace Zaltanix.Frameworks.Clans.Json
{
    public class ClanMemberJsonCreationConverter : JsonCreationConverter<IClanMember>
    {
        [Inject] private ClanMemberFactory _clanMemberFactory;

        public override IClanMember Create(Type objectType, JObject jObject)
        {
            return _clanMemberFactory.Create();
        }
    }
}
