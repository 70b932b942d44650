using System.Collections.Generic;
using UnityEngine;

namespace Zaltanix.Core.Game.AssetsProviders
{
    /// <summary>
    /// The custom sprite atlas asset (Resources/SpriteAtlas). Setup indexes its sprites by name;
    /// GetSprite gives null for a name it does not hold.
    /// </summary>
    public class Atlas : ScriptableObject
    {
        public Sprite[] sprites = new Sprite[0];

        private Dictionary<string, Sprite> spritesByName = new Dictionary<string, Sprite>();

        public void Setup()
        {
            spritesByName.Clear();
            foreach (Sprite sprite in sprites)
            {
                if (sprite != null) spritesByName[sprite.name] = sprite;
            }
        }

        public Sprite GetSprite(string name)
        {
            Sprite sprite;
            spritesByName.TryGetValue(name, out sprite);
            return sprite;
        }
    }
}
