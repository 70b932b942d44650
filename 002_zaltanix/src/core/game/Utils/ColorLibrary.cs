using System;
using UnityEngine;

namespace Zaltanix.Core.Game.Utils
{
    /// <summary>
    /// Palette asset: each entry associates a key with a color. An unknown key logs an error and
    /// gives white.
    /// </summary>
    [CreateAssetMenu(fileName = "ColorLibrary", menuName = "Zaltanix/Color Library")]
    public class ColorLibrary : ScriptableObject, IColorLibrary
    {
        [Serializable]
        public class ColorEntry
        {
            public string key;
            public Color color = Color.white;
        }

        public ColorEntry[] colors = new ColorEntry[0];

        public Color GetAssociatedColor(string key)
        {
            foreach (ColorEntry entry in colors)
            {
                if (entry.key == key)
                {
                    return entry.color;
                }
            }
            Debug.LogError("#ColorLibrary# No color associated with " + key);
            return Color.white;
        }
    }
}
