/*
 * Builds a chain of asset providers and hands every request to its head. A lookup tries asset
 * bundles first, then sprite atlases loaded from bundles, then the Resources-folder atlas when one
 * exists, and finally the Resources folder. Each link passes a miss on to the next.
 * ProvideSpriteFromAtlasByName enters the chain at the Resources atlas instead. Dispose releases
 * the bundle and Resources providers.
 */
using System;
using System.Collections.Generic;
using Zaltanix.Messaging;
using zaltanix.corebase;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.U2D;
using Zenject;


namespace Zaltanix.Core.Game.AssetsProviders
{
    public class
        AssetManager : IAssetProvider, IDisposable, IProvideFromAtlas
    {
        private IMessageBus bus;
        private IGameStaticModel staticModel;

        private AssetProvider nextProvider;
        private FromResourcesFolderProvider resourcesProvider;
        private FromBundleProvider bundleProvider;
        private FromAtlasProvider atlasProvider;
        private FromUnityNewAtlasSystemProvider newSystemAtlasProvider;

        [Inject]
        public AssetManager(IMessageBus bus, IGameStaticModel staticModel, CustomAtlasSettings atlasSettings)
        {
            this.bus = bus;
            resourcesProvider = new FromResourcesFolderProvider(null);

            // Searched only in the Resources folder, because resourcesProvider has no next link
            // here. The result is null when there is no asset named SpriteAtlas.
            Atlas atlas = resourcesProvider.ProvideResourceByName<Atlas>("SpriteAtlas", false, CleanType.MANUAL);
            bundleProvider = new FromBundleProvider(null, bus, staticModel);

            // With an atlas, the chain is bundle, new-system atlases, this atlas, then Resources.
            // Without one, the atlas step drops out and ProvideSpriteFromAtlasByName serves
            // nothing.
            if (atlas != null)
            {
                atlas.Setup();
                atlasProvider = new FromAtlasProvider(resourcesProvider, atlas);
                // bundleProvider must exist before this call, because CreateAtlases loads the
                // SpriteAtlas assets through it. Its NextProvider is still null at this point, so
                // atlases come only from bundles.
                List<SpriteAtlas> atlases = CreateAtlases(atlasSettings);
                newSystemAtlasProvider = new FromUnityNewAtlasSystemProvider(null, atlases)
                {
                    NextProvider = atlasProvider
                };

                bundleProvider.NextProvider = newSystemAtlasProvider;
            }
            else
            {
                List<SpriteAtlas> atlases = CreateAtlases(atlasSettings);
                newSystemAtlasProvider = new FromUnityNewAtlasSystemProvider(resourcesProvider, atlases);
                bundleProvider.NextProvider = newSystemAtlasProvider;

                Debug.LogError("#AssetManager# Atlas is not created!");
            }

            nextProvider = bundleProvider;
            this.staticModel = staticModel;
        }

        /// <summary>
        /// Returns an empty list when settings, its Atlases or the name array is null. Names whose
        /// atlas can't be loaded are skipped, so the list may be shorter than the array.
        /// </summary>
        public List<SpriteAtlas> CreateAtlases(CustomAtlasSettings settings)
        {
            List<SpriteAtlas> atlases = new List<SpriteAtlas>();

            if (settings == null) return atlases;
            if (settings.Atlases == null) return atlases;
            if (settings.Atlases.BundleAtlasesNames == null) return atlases;

            string[] atlasesNames = settings.Atlases.BundleAtlasesNames;

            for (int i = 0; i < atlasesNames.Length; i++)
            {
                SpriteAtlas spriteAtlas = bundleProvider.ProvideResourceByName<SpriteAtlas>(atlasesNames[i], false, CleanType.MANUAL);
                if (spriteAtlas != null) atlases.Add(spriteAtlas);
            }

            return atlases;
        }

        public Sprite ProvideSpriteFromAtlasByName(string name)
        {
            if (atlasProvider == null)
            {
                Debug.LogError("#AssetManager# Atlas is not created!");
                return null;
            }

            return atlasProvider.ProvideResourceByName<Sprite>(name, false, CleanType.MANUAL);
        }

        public T ProvideResourceByName<T>(string name, bool closeBundle = false, CleanType cleanType = CleanType.ON_EXIT_SCENE)
            where T : UnityEngine.Object
        {
            // With the default cleanType ON_EXIT_SCENE, assets served from bundles through here
            // are queued for unloading when the scene exits.
            return nextProvider.ProvideResourceByName<T>(name, closeBundle, cleanType);
        }

        public bool UnloadResource(string name)
        {
            return nextProvider.UnloadResource(name);
        }

        public void Dispose()
        {
            resourcesProvider.Dispose();
            bundleProvider.Dispose();
            nextProvider = null;
            resourcesProvider = null;
            bundleProvider = null;
        }
    }
}
