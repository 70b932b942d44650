using UnityEngine;

namespace Zaltanix.Core.Game.AssetsProviders
{
    /// <summary>
    /// Looks sprites up in the custom Atlas and passes anything it does not find to the next
    /// provider.
    /// </summary>
    internal class FromAtlasProvider : AssetProvider
    {
        private Atlas atlas;

        public FromAtlasProvider(AssetProvider next, Atlas atlas)
            : base(next)
        {
            this.atlas = atlas;
        }

        public override void Dispose()
        {
        }

        public override T ProvideResourceByName<T>(string name, bool closeBundle, CleanType type)
        {
            // Any T is looked up as a Sprite, so non-sprite requests always fall through. A Sprite
            // found for a request of another type is passed on to the next provider as well.
            Sprite asset = atlas.GetSprite(name);
            T result = asset as T;

            if (result == null)
            {
                return nextProvider.ProvideResourceByName<T>(name, closeBundle, type);
            }
            else
            {
                return result;
            }
        }

        public override bool UnloadResource(string name)
        {
            if (nextProvider == null)
            {
                return false;
            }
            else
            {
                return nextProvider.UnloadResource(name);
            }
        }
    }
}
