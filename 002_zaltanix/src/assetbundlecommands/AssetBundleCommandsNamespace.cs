namespace zaltanix.assetbundlecommands
{
    /// <summary>
    /// LoadingScreen imports this namespace; it holds no type it calls.
    /// </summary>
    internal static class AssetBundleCommandsNamespace
    {
    }
}
