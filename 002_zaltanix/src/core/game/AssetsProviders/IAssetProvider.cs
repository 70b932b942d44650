namespace Zaltanix.Core.Game.AssetsProviders
{
    /// <summary>
    /// Provides assets by name (AssetManager and the providers of its chain).
    /// </summary>
    public interface IAssetProvider
    {
        T ProvideResourceByName<T>(string name, bool closeBundle = false, CleanType cleanType = CleanType.ON_EXIT_SCENE)
            where T : UnityEngine.Object;

        bool UnloadResource(string name);
    }
}
