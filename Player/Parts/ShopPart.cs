using System;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using zaltanix.corebase;
using zaltanix.inapp;
using Zaltanix.IdleMarket;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.PremiumResearch;
using Zaltanix.IdleMarket.UI.Buttons;
using Zaltanix.IdleMarket.UI.Widgets;
using Zaltanix.IdleMarket.Utils;

namespace Player
{
    /// <summary>
    /// The market's purchase widgets and the review prompt: the shop's in-app tile (the game
    /// data's first in-app, its buy button), one epic card per premium research of the game data
    /// (its upgrade button, its price in gems), the premium research controller the cards and the
    /// market apply researches with, the review system listening to shop builds, the market's
    /// analytics and local notifications, the cross-promotion widgets, and the boot's app-launch
    /// tracking.
    /// </summary>
    public class ShopPart : HostPart
    {
        /// <summary>After the market part: the scene's systems are bound.</summary>
        public override int Order { get { return 400; } }

        /// <summary>Tags analytics with the logged-in user and counts the resources once a day.</summary>
        public override void AddBootTasks(List<TaskSpec> tasks)
        {
            if (Host.Container.HasBinding<zaltanix.corebase.user.UserController>())
                tasks.Add(new TaskSpec("TaskTrackAppLaunch", typeof(Zaltanix.Core.Analytics.TaskTrackAppLaunch), "TaskLoginOrRegister"));
        }

        public override void BuildMarketScene(Transform root, DiContainer container)
        {
            // The widgets name the device's store by its base class.
            if (!container.HasBinding<NativeInAppSystem>() && container.HasBinding<INativeInAppSystem>())
                container.Bind<NativeInAppSystem>().FromInstance((NativeInAppSystem)container.Resolve<INativeInAppSystem>());
            if (!container.HasBinding<InAppSystem>())
                return;

            // Plain classes the scene's objects inject (nothing in the scene holds them).
            container.Bind<PremiumResearchController>().AsSingle();
            container.Bind<ReviewSystem>().AsSingle().NonLazy();
            container.Bind<Zaltanix.IdleMarket.Market.MarketAnalytics>().AsSingle();

            // Schedules the market's local notifications when the game goes to the background.
            Child(root, "MarketLocalNotificationGenerator").gameObject.AddComponent<Zaltanix.IdleMarket.LocalNotification.MarketLocalNotificationGenerator>();
            // The epic cards resolve a new level-up call from the scene for each purchase.
            container.Bind<zaltanix.coreserver.calls.inapp.CallLevelUpPremium>().AsTransient();

            var shop = Child(root, "Shop");
            ShopScreen screen = shop.gameObject.AddComponent<ShopScreen>();

            // The cross-promotion: its system, and the screen's widgets with their controller; a
            // widget's button opens the promoted game's store page.
            container.BindInstance(Child(root, "ZensabexSystem").gameObject.AddComponent<Zaltanix.Zensabex.ZensabexSystem>());
            container.Bind<Zaltanix.Zensabex.CallZensabexRegisterImpression>().AsTransient();
            container.Bind<Zaltanix.Zensabex.CallZensabexRegisterClick>().AsTransient();
            var promotion = Child(shop, "ZensabexWidgets");
            screen.zensabex = promotion.gameObject.AddComponent<Zaltanix.Zensabex.ZensabexWidgetsController>();
            screen.zensabex.widgets = new List<Zaltanix.Zensabex.ZensabexWidget>();
            for (int i = 0; i < 2; i++)
            {
                var widgetObject = Child(promotion, "ZensabexWidget" + i);
                var promoted = widgetObject.gameObject.AddComponent<Zaltanix.Zensabex.ZensabexWidget>();
                Fill(promoted, "ZensabexWidget" + i);
                Child(widgetObject, "ZensabexWidget" + i + "Button").gameObject.AddComponent<Button>().onClick.AddListener(promoted.OnWidgetClick);
                screen.zensabex.widgets.Add(promoted);
            }

            var tile = Child(shop, "ShopInAppWidget");
            ShopInAppWidget widget = tile.gameObject.AddComponent<ShopInAppWidget>();
            widget.Content = tile.gameObject.AddComponent<CanvasGroup>();
            Fill(widget, "ShopInApp");
            Button buy = Child(tile, "ShopInAppBuy").gameObject.AddComponent<Button>();
            buy.onClick.AddListener(widget.BuyInApp);
            IGameStaticModel data = container.Resolve<IGameStaticModel>();
            foreach (string id in data.InApps)
            {
                screen.inApp = data.GetInApp(id);
                break;
            }
            screen.tile = widget;

            // The sale corner: the button of the player's sale and the sale's menu (hidden until
            // the button opens it).
            var saleButtonObject = Child(shop, "SaleButton");
            screen.saleButton = saleButtonObject.gameObject.AddComponent<SaleButton>();
            Fill(screen.saleButton, "SaleButton");
            screen.saleButton.onClick.AddListener(screen.ShowSale);
            saleButtonObject.gameObject.SetActive(false);
            var saleMenuObject = Child(shop, "SaleMenu");
            saleMenuObject.gameObject.AddComponent<CanvasGroup>();
            screen.saleMenu = saleMenuObject.gameObject.AddComponent<Zaltanix.IdleMarket.UI.SaleMenu>();
            Fill(screen.saleMenu, "SaleMenu");
            var particles = new ParticleSystem[3];
            for (int i = 0; i < particles.Length; i++)
                particles[i] = Child(saleMenuObject, "SaleMenuCardParticles" + i).gameObject.AddComponent<ParticleSystem>();
            SetField(screen.saleMenu, "_cardParticles", particles);
            var views = new EpicResearchView[2];
            for (int i = 0; i < views.Length; i++)
            {
                views[i] = Child(saleMenuObject, "SaleMenuResearch" + i).gameObject.AddComponent<EpicResearchView>();
                Fill(views[i], "SaleMenuResearch" + i);
            }
            SetField(screen.saleMenu, "_epicResearchViews", views);
            saleMenuObject.gameObject.SetActive(false);

            foreach (string id in container.Resolve<MarketGameStaticModel>().GetResearchesTemplateIds())
            {
                var cardObject = Child(shop, "EpicResearch_" + id);
                EpicResearchWidget card = cardObject.gameObject.AddComponent<EpicResearchWidget>();
                // The price sits on the upgrade button it governs, with the card's price label.
                MarketButton upgrade = Child(cardObject, "EpicResearch_" + id + "_upgradeButton").gameObject.AddComponent<MarketButton>();
                SetField(card, "_upgradeButton", upgrade);
                SetField(card, "_priceReactive", upgrade.gameObject.AddComponent<ButtonPriceReactive>());
                Fill(card, "EpicResearch_" + id);
                SetField(GetField(card, "_priceReactive"), "_priceLabel", GetField(card, "_priceValueLabel"));
                upgrade.onClick.AddListener(card.OnUpgradeButtonClick);
                screen.cards.Add(id, card);
            }
        }

        /// <summary>
        /// The shop screen of the scene: once the market runs it shows its in-app tile, its
        /// cross-promotion widgets, its sale button (the player's sale; it opens the sale's menu)
        /// and its epic cards, and refreshes every card after a card's purchase, a shop's build and
        /// when shown (the epic menu's part).
        /// </summary>
        public class ShopScreen : MonoBehaviour
        {
            public ShopInAppWidget tile;
            public Zaltanix.Zensabex.ZensabexWidgetsController zensabex;
            public SaleButton saleButton;
            public Zaltanix.IdleMarket.UI.SaleMenu saleMenu;
            [Inject(Id = "localplayer")] private IGameDynamicModel _dynamicModel;
            [Inject] private MarketGameStaticModel _staticModel;
            [Inject] private Zaltanix.IdleMarket.UI.UISystem _uiSystem;
            [Inject] private Zaltanix.Messaging.IMessageBus _messageBus;
            private Zaltanix.Core.Game.Base.Model.Sales.SaleDynamicModel _sale;
            public InAppStaticModel inApp;
            public readonly Dictionary<string, EpicResearchWidget> cards = new Dictionary<string, EpicResearchWidget>();
            private bool _shown;

            private void Update()
            {
                if (_shown)
                {
                    RefreshSale();
                    return;
                }
                GameplaySystem gameplay = FindObjectOfType<GameplaySystem>();
                if (gameplay == null || gameplay.GetMarketModel() == null)
                    return;
                _shown = true;
                if (inApp != null)
                {
                    tile.SetInApp(inApp);
                    tile.Refresh();
                }
                zensabex.Initialize();
                zensabex.EnableZensabex();
                foreach (KeyValuePair<string, EpicResearchWidget> card in cards)
                {
                    card.Value.SetPurchaseCallback(RefreshCards);
                    card.Value.SetResearch(card.Key);
                    card.Value.RefreshVisuals();
                }
                // A shop's card shows once the shop is built.
                _messageBus.Subscribe<Zaltanix.IdleMarket.Events.ShopBuildEvent>(OnShopBuilt);
            }

            private void OnShopBuilt(Zaltanix.Messaging.IMessageBusEvent e) => RefreshCards();

            /// <summary>The cards are refreshed each time the screen is shown.</summary>
            private void OnEnable()
            {
                if (_shown)
                    RefreshCards();
            }

            private void OnDestroy()
            {
                if (_shown)
                    _messageBus.UnSubscribe<Zaltanix.IdleMarket.Events.ShopBuildEvent>(OnShopBuilt);
            }

            /// <summary>The button shows the player's first sale the static data describes, and its time left.</summary>
            private void RefreshSale()
            {
                Zaltanix.Core.Game.Base.Model.Sales.SaleDynamicModel sale = null;
                foreach (string id in _dynamicModel.Sales)
                {
                    sale = _dynamicModel.GetSale(id);
                    if (sale != null && _staticModel.GetSaleInfo(sale.id) != null)
                        break;
                    sale = null;
                }
                if (sale != _sale)
                {
                    _sale = sale;
                    saleButton.gameObject.SetActive(sale != null);
                    if (sale != null)
                        saleButton.SetSale(sale, _staticModel.GetSaleInfo(sale.id));
                }
                if (_sale != null && saleButton.gameObject.activeSelf)
                    saleButton.RefreshTimer();
            }

            /// <summary>The sale button opens the sale's menu.</summary>
            public void ShowSale()
            {
                if (_sale == null)
                    return;
                saleMenu.SetSale(_sale);
                _uiSystem.ShowMenu(saleMenu);
            }

            public void RefreshCards()
            {
                foreach (EpicResearchWidget card in cards.Values)
                {
                    card.RefreshModels();
                    card.RefreshVisuals();
                }
            }
        }

        private static Transform Child(Transform parent, string name)
        {
            var o = new GameObject(name);
            o.transform.SetParent(parent, false);
            return o.transform;
        }

        /// <summary>
        /// Gives each serialized field of a behaviour its object, as the scene holds them: a child
        /// named prefix + field with the component the field asks for (fields already set are kept).
        /// </summary>
        private static void Fill(MonoBehaviour behaviour, string prefix)
        {
            foreach (FieldInfo info in behaviour.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (info.GetCustomAttribute<SerializeField>() == null || info.GetValue(behaviour) as UnityEngine.Object != null)
                    continue;
                Transform child = Child(behaviour.transform, prefix + info.Name);
                if (info.FieldType == typeof(GameObject))
                    info.SetValue(behaviour, child.gameObject);
                else if (typeof(Component).IsAssignableFrom(info.FieldType))
                    info.SetValue(behaviour, child.gameObject.AddComponent(info.FieldType));
            }
        }

        private static object GetField(object target, string field)
        {
            return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
        }

        /// <summary>Sets a serialized private field as the scene file would.</summary>
        private static void SetField(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }
    }
}
