/*
 * Builds the market scene's menus by creating named child GameObjects, adding UI components to
 * them, and filling the components' private fields through reflection. BuildMarketScene finds the
 * UISystem and MainMenu under the root and fills the main menu's labels and quest marker. It gives
 * every popup a close event, builds the office manager, evolution and quests menus, and then wires
 * a main-menu button and a close button for each menu to UISystem. The helpers Child, Text,
 * Localized and PriceButton always create new objects; they never look up existing ones. SetField
 * throws at build time when a field name no longer matches.
 */
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using zaltanix.ui;
using Zaltanix.IdleMarket.Tasks;
using Zaltanix.IdleMarket.UI;
using Zaltanix.IdleMarket.UI.Buttons;
using Zaltanix.IdleMarket.UI.Evolution;
using Zaltanix.IdleMarket.UI.OfficeManager;
using Zaltanix.IdleMarket.UI.Sliders;

namespace Player
{
    /// <summary>
    /// The market's menus as the scene holds them: the main menu's money and income labels, its
    /// new-quest marker and its buttons (their onClick set in the scene to open a menu through
    /// UISystem), the office manager's improvements tab with one research row per department,
    /// the evolution menu and the quests menu, each with a close button; the enter task that
    /// shows the main menu. After the market part, whose UI root it fills.
    /// </summary>
    public class MenusPart : HostPart
    {
        /// <summary>
        /// The host sorts parts by this value. BuildMarketScene needs a UISystem with a MainMenu
        /// already under the root; without them the first SetField is handed a null target and
        /// throws.
        /// </summary>
        public override int Order { get { return 320; } }

        public override void AddMarketEnterTasks(List<TaskSpec> tasks)
        {
            // This task names no dependencies, only its name and type.
            tasks.Add(new TaskSpec("TaskShowMainMenu", typeof(TaskShowMainMenu)));
        }

        public override void BuildMarketScene(Transform root, DiContainer container)
        {
            // includeInactive is true, so an inactive UI root or main menu is still found.
            UISystem ui = root.GetComponentInChildren<UISystem>(true);
            MainMenu mainMenu = ui.GetComponentInChildren<MainMenu>(true);
            Transform menu = mainMenu.transform;
            // Text adds a new child holding a TextMeshProUGUI, so each label is a fresh object
            // named as given, not a lookup.
            SetField(mainMenu, "_moneyLabel", Text(menu, "MoneyLabel"));
            SetField(mainMenu, "_incomeLabel", Text(menu, "IncomeLabel"));
            var indicator = Child(menu, "NewQuestIndicator").gameObject;
            // The marker starts hidden so a new market shows no quest marker until the menu turns
            // it on.
            indicator.SetActive(false);
            SetField(mainMenu, "_newQuestIndicator", indicator);

            // The popups' serialized close events, which Unity creates with the scene.
            foreach (MarketPopup popup in ui.GetComponentsInChildren<MarketPopup>(true))
            {
                // A new event is created only when the field is null, so any listeners already on
                // an existing event are kept.
                if (popup.OnCloseButtonClicked == null) popup.OnCloseButtonClicked = new UnityEngine.Events.UnityEvent();
            }

            // The menus are built before OpensMenu runs, because OpensMenu names each close button
            // after the menu's GameObject, e.g. "OfficeManagerMenuClose".
            MarketMenu office = BuildOfficeManager(ui.transform);
            MarketMenu evolution = BuildEvolutionMenu(ui.transform);
            MarketMenu quests = BuildQuestsMenu(ui.transform);
            OpensMenu(menu, "OfficeManagerButton", ui, office);
            OpensMenu(menu, "EvolutionButton", ui, evolution);
            OpensMenu(menu, "QuestsButton", ui, quests);
        }

        /// <summary>A main-menu button whose onClick opens the menu; the menu's close button closes it.</summary>
        private static void OpensMenu(Transform mainMenu, string name, UISystem ui, MarketMenu target)
        {
            // The lambda captures target, so each button shows its own menu through UISystem.
            Child(mainMenu, name).gameObject.AddComponent<MarketButton>().onClick.AddListener(() => ui.ShowMenu(target));
            // Close buttons call HideCurrentMenu, which takes no argument, so it is passed as a
            // method group.
            Child(target.transform, target.name + "Close").gameObject.AddComponent<MarketButton>().onClick.AddListener(ui.HideCurrentMenu);
        }

        private static T Menu<T>(Transform parent, string name) where T : MarketMenu
        {
            var menu = Child(parent, name);
            // The CanvasGroup starts at alpha 0, and the object is deactivated only after its menu
            // component is added, so every menu built here starts hidden.
            menu.gameObject.AddComponent<CanvasGroup>().alpha = 0;
            T component = menu.gameObject.AddComponent<T>();
            menu.gameObject.SetActive(false);
            return component;
        }

        private static MarketMenu BuildOfficeManager(Transform ui)
        {
            // The improvements tab sits on the "OfficeManagerMenu" object itself, so showing that
            // menu shows the tab.
            var tab = Menu<OfficeManagerImprovementsTab>(ui, "OfficeManagerMenu");
            SetField(tab, "_descriptionArea", Child(tab.transform, "DescriptionArea").gameObject.AddComponent<CanvasGroup>());
            SetField(tab, "_researchesArea", Child(tab.transform, "ResearchesArea").gameObject.AddComponent<CanvasGroup>());
            SetField(tab, "_parkingResearch", ResearchRow<OfficeManagerParkingResearchDisplayer>(tab.transform, "Parking"));
            // Each name becomes a field name spelled exactly as written, so these strings must
            // match the tab's field names character for character.
            foreach (string row in new[] { "Backery", "Fruit", "Meat", "Fish", "Clothing", "Fragance", "Electronics", "Smartphone" })
            {
                // For example, "Backery" gives the row "BackeryResearch" and the field
                // "_backeryResearch"; "Fragance" gives "_fraganceResearch".
                SetField(tab, "_" + row.ToLowerInvariant() + "Research", ResearchRow<OfficeManagerResearchDisplayer>(tab.transform, row));
            }
            return tab;
        }

        /// <summary>One research row: level, title, description, icon, upgrade button with its price, progress, bonus.</summary>
        private static T ResearchRow<T>(Transform parent, string name) where T : OfficeManagerResearchDisplayer
        {
            // The row object is name + "Research", e.g. "ParkingResearch". Every part under it
            // takes the same prefix, as in "ParkingLevelArea" or "ParkingIcon".
            var row = Child(parent, name + "Research");
            row.gameObject.AddComponent<LayoutElement>();
            T displayer = row.gameObject.AddComponent<T>();
            // The level label goes inside the level area rather than on the row, so hiding
            // _levelArea also hides the label.
            var level = Child(row, name + "LevelArea");
            SetField(displayer, "_levelArea", level.gameObject);
            SetField(displayer, "_levelLabel", Text(level, name + "Level"));
            SetField(displayer, "_titleLabel", Localized(row, name + "Title"));
            SetField(displayer, "_descriptionLabel", Localized(row, name + "Description"));
            SetField(displayer, "_icon", Child(row, name + "Icon").gameObject.AddComponent<Image>());
            // PriceButton returns the button and hands back its price component through the out
            // parameter, so two fields are filled from one call.
            SetField(displayer, "_upgradeButton", PriceButton(row, name + "Upgrade", out ButtonPriceReactive price));
            SetField(displayer, "_priceLabel", price);
            SetField(displayer, "_progressSlider", Child(row, name + "Progress").gameObject.AddComponent<MarketSlider>());
            SetField(displayer, "_bonusIcon", Child(row, name + "BonusIcon").gameObject.AddComponent<Image>());
            SetField(displayer, "_bonusValue", Text(row, name + "Bonus"));
            // The event is set to an empty one so that code adding listeners to OnPurchased does
            // not meet a null.
            displayer.OnPurchased = new UnityEngine.Events.UnityEvent();
            return displayer;
        }

        private static MarketMenu BuildEvolutionMenu(Transform ui)
        {
            var menu = Menu<EvolutionMenu>(ui, "EvolutionMenu");
            menu.GetComponent<CanvasGroup>().alpha = 1;   // its show fades its areas, not its root
            Transform t = menu.transform;
            SetField(menu, "_headerArea", Child(t, "EvolutionHeader").gameObject.AddComponent<CanvasGroup>());
            // The field name is passed exactly as the menu declares it; changing the string here
            // throws MissingFieldException.
            SetField(menu, "_pagniatorArea", Child(t, "EvolutionPaginator").gameObject.AddComponent<CanvasGroup>());
            SetField(menu, "_leftArrowButton", Child(t, "EvolutionLeftArrow").gameObject.AddComponent<MarketButton>());
            SetField(menu, "_rightArrowButton", Child(t, "EvolutionRightArrow").gameObject.AddComponent<MarketButton>());

            var overviewObject = Child(t, "EvolutionOverview");
            overviewObject.gameObject.AddComponent<CanvasGroup>();
            // The overview gets its own CanvasGroup, like the header and paginator, so the menu
            // can fade it as an area.
            var overview = overviewObject.gameObject.AddComponent<EvolutionMenuLevelOverviewDisplayer>();
            SetField(overview, "_nameLabel", Localized(overviewObject, "EvolutionName"));
            SetField(overview, "_descriptionLabel", Localized(overviewObject, "EvolutionDescription"));
            SetField(overview, "_portrait", Child(overviewObject, "EvolutionPortrait").gameObject.AddComponent<Image>());
            SetField(overview, "_oldTag", Child(overviewObject, "EvolutionOldTag").gameObject);
            SetField(overview, "_currentTag", Child(overviewObject, "EvolutionCurrentTag").gameObject);
            SetField(overview, "_nextTag", Child(overviewObject, "EvolutionNextTag").gameObject);
            SetField(overview, "_profitMultiplier", Text(overviewObject, "EvolutionMultiplier"));
            SetField(overview, "_evolveButton", PriceButton(overviewObject, "EvolveButton", out ButtonPriceReactive price));
            SetField(overview, "_priceButton", price);
            SetField(overview, "_currentBottomArea", Child(overviewObject, "EvolutionCurrentBottom").gameObject);
            SetField(overview, "_oldBottomArea", Child(overviewObject, "EvolutionOldBottom").gameObject);
            // The evolve click event starts empty for the same reason as OnPurchased.
            overview.OnEvolveButtonClicked = new Button.ButtonClickedEvent();
            SetField(menu, "_levelOverviewDisplayer", overview);

            var listObject = Child(t, "EvolutionLevels");
            listObject.gameObject.AddComponent<CanvasGroup>();
            var list = listObject.gameObject.AddComponent<EvolutionLevelsListDisplayer>();
            var nodes = new List<EvolutionLevelsListNodeDisplayer>();
            // One node per evolution level of the static data's market.
            for (int level = 0; level < 3; level++)
            {
                var node = Child(listObject, "EvolutionLevel" + level);
                var nodeDisplayer = node.gameObject.AddComponent<EvolutionLevelsListNodeDisplayer>();
                SetField(nodeDisplayer, "_icon", Child(node, "EvolutionLevelIcon" + level).gameObject.AddComponent<Image>());
                nodes.Add(nodeDisplayer);
            }
            // _nodes is given a List in the order of the levels, so node i stands for level i.
            SetField(list, "_nodes", nodes);
            SetField(menu, "_levelsListDisplayer", list);
            return menu;
        }

        private static MarketMenu BuildQuestsMenu(Transform ui)
        {
            var menu = Menu<QuestsMenu>(ui, "QuestsMenu");
            menu.GetComponent<CanvasGroup>().alpha = 1;   // its show fades its areas, not its root
            Transform t = menu.transform;
            SetField(menu, "_header", Child(t, "QuestsHeader").gameObject.AddComponent<CanvasGroup>());
            // The claim button, labels, icons and slider all sit under the content object, so
            // fading _content fades them together.
            var content = Child(t, "QuestsContent");
            SetField(menu, "_content", content.gameObject.AddComponent<CanvasGroup>());
            SetField(menu, "_claimButton", Child(content, "QuestClaimButton").gameObject.AddComponent<MarketButton>());
            SetField(menu, "_questTitle", Text(content, "QuestTitle"));
            SetField(menu, "_questDesc", Text(content, "QuestDescription"));
            SetField(menu, "_questProgressLabel", Text(content, "QuestProgress"));
            SetField(menu, "_questRewardLabel", Text(content, "QuestReward"));
            SetField(menu, "_questCompletedIcon", Child(content, "QuestCompletedIcon").gameObject.AddComponent<Image>());
            SetField(menu, "_questRewardIcon", Child(content, "QuestRewardIcon").gameObject.AddComponent<Image>());
            // This is a plain UnityEngine.UI Slider, unlike the MarketSlider used for research
            // progress.
            SetField(menu, "_progressSlider", Child(content, "QuestProgressSlider").gameObject.AddComponent<Slider>());
            return menu;
        }

        /// <summary>A button with its price label: the button takes input while the price is covered.</summary>
        private static MarketButton PriceButton(Transform parent, string name, out ButtonPriceReactive price)
        {
            var button = Child(parent, name);
            MarketButton marketButton = button.gameObject.AddComponent<MarketButton>();
            price = button.gameObject.AddComponent<ButtonPriceReactive>();
            // The price label is a child named name + "Price", e.g. "EvolveButtonPrice" or
            // "ParkingUpgradePrice".
            SetField(price, "_priceLabel", Text(button, name + "Price"));
            return marketButton;
        }

        private static TextLocalize Localized(Transform parent, string name)
        {
            TextMeshProUGUI text = Text(parent, name);
            // TextLocalize is added on the same object as the TextMeshProUGUI it sits beside, and
            // it is returned in place of the text.
            return text.gameObject.AddComponent<TextLocalize>();
        }

        private static TextMeshProUGUI Text(Transform parent, string name)
        {
            return Child(parent, name).gameObject.AddComponent<TextMeshProUGUI>();
        }

        private static Transform Child(Transform parent, string name)
        {
            var go = new GameObject(name);
            // worldPositionStays is false, so the child keeps its own local transform instead of
            // being offset to keep its world position.
            go.transform.SetParent(parent, false);
            return go.transform;
        }

        private static void SetField(object target, string field, object value)
        {
            // The loop walks up through the base types because GetField does not return private
            // fields declared on a base class. DeclaredOnly makes each step look only at that
            // type's own fields.
            for (System.Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (info != null)
                {
                    info.SetValue(target, value);
                    return;
                }
            }
            // The exception names the runtime type of the target, even when the field would have
            // been declared on a base class.
            throw new System.MissingFieldException(target.GetType().Name, field);
        }
    }
}
