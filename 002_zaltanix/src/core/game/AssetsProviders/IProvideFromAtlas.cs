using UnityEngine;

namespace Zaltanix.Core.Game.AssetsProviders
{
    /// <summary>
    /// Provides sprites from the custom Atlas.
    /// </summary>
    public interface IProvideFromAtlas
    {
        Sprite ProvideSpriteFromAtlasByName(string name);
    }
}
