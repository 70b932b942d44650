using System;
using UnityEngine;

namespace Zaltanix.Core.Game.AssetsProviders
{
    /// <summary>
    /// Settings asset naming the Unity sprite atlases that AssetManager loads from bundles.
    /// </summary>
    public class CustomAtlasSettings : ScriptableObject
    {
        public AtlasesSettings Atlases = new AtlasesSettings();

        [Serializable]
        public class AtlasesSettings
        {
            public string[] BundleAtlasesNames = new string[0];
        }
    }
}
