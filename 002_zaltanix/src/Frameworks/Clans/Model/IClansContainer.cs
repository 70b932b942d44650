using System.Collections.Generic;

namespace Zaltanix.Frameworks.Clans.Model
{
    /// <summary>
    /// What holds the clans the server sent (the dynamic model): their ids and their data.
    /// </summary>
    public interface IClansContainer
    {
        IEnumerable<string> Clans { get; }
        ClanDynamicModel GetClan(string clanId);
    }
}
