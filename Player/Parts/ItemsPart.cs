using UnityEngine;
using Zenject;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Authentication;

namespace Player
{
    /// <summary>
    /// Items, characters, chests, assets, authentication and the game editor: the atlas settings
    /// asset, the asset manager (bundles, atlases, Resources) and the editor sign-in.
    /// </summary>
    public class ItemsPart : HostPart
    {
        public override void CreateSettings(DiContainer container)
        {
            container.BindInstance(ScriptableObject.CreateInstance<CustomAtlasSettings>());
        }

        public override void BindProject(DiContainer container, Transform project)
        {
            container.BindAllInterfacesAndSelf<AssetManager>().To<AssetManager>().AsSingle();
            container.Bind<IAuthenticationSystem>().To<EditorAuthenticationSystem>().AsSingle();
        }
    }
}
