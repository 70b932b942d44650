using System;
using UnityEngine;

namespace Zaltanix.Core.Game.AssetsProviders
{
    public enum CleanType
    {
        ON_EXIT_SCENE, MANUAL, sprite
    }

    /// <summary>
    /// Abstrai o caminho padrão de Download de Assets
    /// </summary>
    internal abstract class AssetProvider : IAssetProvider, IDisposable
    {
        public AssetProvider NextProvider
        {
            set { nextProvider = value; }
        }

        protected AssetProvider nextProvider;

        /// <summary>
        /// Construtor básico de AssetProvider
        /// </summary>
        /// <param name="nextProvider">Próxima Abstração</param>
        public AssetProvider(AssetProvider nextProvider = null)
        {
            this.nextProvider = nextProvider;
        }

        public abstract void Dispose();

        /// <summary>
        /// Returns null when no provider in the chain finds the name. The bundle provider may first
        /// have queued the name for unloading on exit scene.
        /// </summary>
        public abstract T ProvideResourceByName<T>(string name, bool closeBundle,
            CleanType cleanType)
            where T : UnityEngine.Object;

        /// <summary>
        /// Returns true only when a provider actually released a reference.
        /// </summary>
        public abstract bool UnloadResource(string name);
    }
}
