using System;

namespace Zaltanix.Core.Game.Utils
{
    /// <summary>
    /// New ids for models made on the client (items, buildings): random and unique in practice;
    /// callers draw again when an id is already taken.
    /// </summary>
    public static class RandomIdGenerator
    {
        public static string GenerateNewId()
        {
            return Guid.NewGuid().ToString("N");
        }
    }
}
