using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using zaltanix.corebase;
using zaltanix.coreserver.gachas;
using Zaltanix.IdleMarket.UI;

namespace Player
{
    /// <summary>
    /// The gacha panel on the market's UI root (held inactive, as a popup is): the grid its prize
    /// icons go in, the preview camera and the character place, and the two prize view prefabs
    /// (an icon with its value, a character); with the resources' icon art ("&lt;resource&gt;Icon").
    /// </summary>
    public class GachaPanelPart : HostPart
    {
        /// <summary>After the market part (the UI root).</summary>
        public override int Order { get { return 450; } }

        public override void BuildMarketScene(Transform root, DiContainer container)
        {
            Transform ui = root.GetComponentInChildren<UISystem>(true).transform;
            Transform panelObject = Child(ui, "GachaPanel");
            panelObject.gameObject.SetActive(false);
            GachaPanel panel = panelObject.gameObject.AddComponent<GachaPanel>();
            Transform grid = Child(panelObject, "GachaPanelIcons");
            SetField(panel, "iconsGrid", grid.gameObject.AddComponent<RectTransform>());
            grid.gameObject.AddComponent<GridLayoutGroup>();
            SetField(panel, "previewCamera", Child(panelObject, "GachaPanelPreviewCamera").gameObject.AddComponent<Camera>());
            SetField(panel, "characterPlaceHolder", Child(panelObject, "GachaPanelCharacter"));

            // The prize view prefabs, kept outside the scene.
            var icon = new GameObject("IconGachaView");
            UnityEngine.Object.DontDestroyOnLoad(icon);
            var iconView = icon.AddComponent<IconGachaView>();
            iconView.imgHolder = Child(icon.transform, "Image").gameObject.AddComponent<Image>();
            iconView.valueText = Child(icon.transform, "GachaPrizeValue").gameObject.AddComponent<TMPro.TextMeshProUGUI>();
            iconView.highlightColor = Color.yellow;
            SetField(panel, "IconGachaView", icon);
            var character = new GameObject("CharacterGachaView");
            UnityEngine.Object.DontDestroyOnLoad(character);
            character.AddComponent<CharacterGachaView>();
            SetField(panel, "CharacterGachaView", character);

            // The resources' icon art the icon views load.
            foreach (string resource in container.Resolve<IGameStaticModel>().Resources)
            {
                string path = resource + "Icon";
                if (Resources.registered.ContainsKey(path)) continue;
                Resources.registered[path] = () =>
                {
                    var art = new GameObject(path);
                    UnityEngine.Object.DontDestroyOnLoad(art);
                    art.AddComponent<SpriteRenderer>().sprite = new Sprite { name = path };
                    return art;
                };
            }
        }

        private static Transform Child(Transform parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go.transform;
        }

        private static void SetField(object target, string field, object value)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (info != null) { info.SetValue(target, value); return; }
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }
    }
}
