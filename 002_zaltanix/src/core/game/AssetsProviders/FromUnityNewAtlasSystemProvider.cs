/*
 * Looks up sprites by name in a list of SpriteAtlas objects. The first atlas in list order that
 * has the sprite wins, and misses go on down the chain.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;

namespace Zaltanix.Core.Game.AssetsProviders
{
    internal class FromUnityNewAtlasSystemProvider : AssetProvider
    {
        private List<SpriteAtlas> atlases;

        public FromUnityNewAtlasSystemProvider(AssetProvider next, List<SpriteAtlas> atlases) : base(next)
        {
            this.atlases = atlases;
        }

        public override void Dispose()
        {
        }

        public override T ProvideResourceByName<T>(string name, bool closeBundle, CleanType type)
        {
            Sprite asset = null;
            foreach (SpriteAtlas atlas in atlases)
            {
                // The atlas lookup is by sprite name. Only Sprite results are produced, and a T of
                // another type is passed on to the next provider.
                asset = atlas.GetSprite(name);
                // An empty list leaves asset null, which also falls through below.
                if (asset != null) break;
            }

            if (!(asset is T))
            {
                // Called without a null check, so this provider needs a next link. AssetManager
                // sets one in both of its setup branches.
                return nextProvider.ProvideResourceByName<T>(name, closeBundle, type);
            }
            else
            {
                return asset as T;
            }
        }

        /// <summary>
        /// Atlas sprites are not released here; the call only forwards the name.
        /// </summary>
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
