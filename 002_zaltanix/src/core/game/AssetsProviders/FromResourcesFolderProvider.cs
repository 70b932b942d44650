/*
 * Loads assets with Resources.Load and passes a null result on when a next provider is set. In
 * AssetManager it is the last link, so its result is final.
 */
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zaltanix.Core.Game.AssetsProviders
{
    internal class FromResourcesFolderProvider : AssetProvider
    {
        public FromResourcesFolderProvider(AssetProvider next)
            : base(next)
        {
        }

        public override void Dispose()
        {
        }

        public override T ProvideResourceByName<T>(string name, bool closeBundle, CleanType type)
        {
            T asset = Resources.Load<T>(name);

            if (asset == null && nextProvider != null)
            {
                return nextProvider.ProvideResourceByName<T>(name, closeBundle, type);
            }
            else
            {
                return asset;
            }
        }

        /// <summary>
        /// Assets from Resources.Load are not released here. The call only forwards the name, or
        /// returns false at the end of the chain.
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
