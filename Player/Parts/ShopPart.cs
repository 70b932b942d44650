using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using zaltanix.corebase;
using zaltanix.inapp;
using Zaltanix.IdleMarket.UI.Widgets;
using Zaltanix.IdleMarket.Utils;

namespace Player
{
    /// <summary>
    /// The market's purchase widgets and the review prompt: the shop's in-app tile (the first
    /// in-app of the game data, its buy button) and the review system listening to shop builds.
    /// </summary>
    public class ShopPart : HostPart
    {
        public override int Order { get { return 400; } }

        public override void BuildMarketScene(Transform root, DiContainer container)
        {
            // The widgets name the device's store by its base class.
            if (!container.HasBinding<NativeInAppSystem>() && container.HasBinding<INativeInAppSystem>())
                container.Bind<NativeInAppSystem>().FromInstance((NativeInAppSystem)container.Resolve<INativeInAppSystem>());
            if (!container.HasBinding<InAppSystem>())
                return;

            // Asks for a review when a shop is first built (nothing in the scene holds it: bound as
            // its users inject it, made with the scene).
            container.Bind<ReviewSystem>().AsSingle().NonLazy();

            var shop = Child(root, "Shop");
            var tile = Child(shop, "ShopInAppWidget");
            ShopInAppWidget widget = tile.gameObject.AddComponent<ShopInAppWidget>();
            widget.Content = tile.gameObject.AddComponent<CanvasGroup>();
            SetField(widget, "_amountLabel", Child(tile, "ShopInAppAmount").gameObject.AddComponent<TextMeshProUGUI>());
            SetField(widget, "_priceLabel", Child(tile, "ShopInAppPrice").gameObject.AddComponent<TextMeshProUGUI>());
            SetField(widget, "_icon", Child(tile, "ShopInAppIcon").gameObject.AddComponent<Image>());
            SetField(widget, "_featuredFrame", Child(tile, "ShopInAppFeatured").gameObject.AddComponent<Image>());
            SetField(widget, "_featuredLabel", Child(tile, "ShopInAppFeaturedLabel").gameObject.AddComponent<TextMeshProUGUI>());
            Button buy = Child(tile, "ShopInAppBuy").gameObject.AddComponent<Button>();
            buy.onClick.AddListener(widget.BuyInApp);
            // The shop fills its tile from the game data's first in-app when it opens.
            IGameStaticModel data = container.Resolve<IGameStaticModel>();
            foreach (string id in data.InApps)
            {
                widget.SetInApp(data.GetInApp(id));
                break;
            }
        }

        private static Transform Child(Transform parent, string name)
        {
            var o = new GameObject(name);
            o.transform.SetParent(parent, false);
            return o.transform;
        }

        /// <summary>Sets a serialized private field as the scene file would.</summary>
        private static void SetField(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }
    }
}
