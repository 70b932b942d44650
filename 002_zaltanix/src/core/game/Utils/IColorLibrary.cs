using UnityEngine;

namespace Zaltanix.Core.Game.Utils
{
    /// <summary>
    /// Colors looked up by a key, so the UI shares one palette.
    /// </summary>
    public interface IColorLibrary
    {
        Color GetAssociatedColor(string key);
    }
}
