using System;

namespace Zaltanix.Core.Game.Utils
{
    /// <summary>
    /// New ids for records the client creates (buildings, items) before the server knows them.
    /// </summary>
    public static class RandomIdGenerator
    {
        public static string GenerateNewId()
        {
            return Guid.NewGuid().ToString("N");
        }
    }
}
