/*
 * Displays the player's current quest. On focus it asks the quest controller to update progress,
 * fetches the current quest model, and fills the title, description, progress, reward and
 * completion icons from the quest's first target and first reward. Claiming shows the
 * waiting-for-server popup and calls the controller's Claim with success and failure callbacks,
 * and both callbacks close that popup. On success the reward effect plays, the view is redrawn
 * from the controller's current model and the menu closes. With no current quest the menu hides
 * itself.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Zaltanix.IdleMarket.UI.Buttons;
using TMPro;
using Zenject;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Vector2 = UnityEngine.Vector2;
using Zaltanix.IdleMarket.Quests;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Frameworks.Quests.Warehouses;
using zaltanix.coreserver.calls.quests;
using Zaltanix.IdleMarket.Utils;
using Zaltanix.IdleMarket.Market;

namespace Zaltanix.IdleMarket.UI
{
    public class QuestsMenu : MarketMenu
    {
        [Inject] private IAssetProvider _assetProvider;
        [Inject] private QuestController _questController ; 
        [Inject] private QuestsGroupsWarehouse _questsGroupsWarehouse;
        [Inject] private MarketSystem _marketSystem;

        [SerializeField] private CanvasGroup _header;
        [SerializeField] private CanvasGroup _content;
        [SerializeField] private MarketButton _claimButton;
        [SerializeField] private TextMeshProUGUI _questTitle;
        [SerializeField] private TextMeshProUGUI _questDesc;
        [SerializeField] private TextMeshProUGUI _questProgressLabel;
        [SerializeField] private TextMeshProUGUI _questRewardLabel;
        [SerializeField] private Image _questCompletedIcon;
        [SerializeField] private Image _questRewardIcon;
        [SerializeField] private Slider _progressSlider;

        private Quest _questModel;
        private QuestGroup _questGroup;
        /// <summary>
        /// Group id looked up in the groups warehouse on every refresh.
        /// </summary>
        private const string QUEST_GROUP = "DEFAULT_QUEST";

        public override void GetFocus()
        {
            base.GetFocus();
            RefreshData();
        }
        /// <summary>
        /// Progress is updated before the model is read, so the view shows the latest values.
        /// </summary>
        public void RefreshData()
        {
            _questController.UpdateQuestProgress();
            _questModel = _questController.GetCurrentQuestModel();
            _questGroup = _questsGroupsWarehouse.Find(QUEST_GROUP);
            RefreshVisuals();
        }
        public void RefreshVisuals()
        {
            // With no active quest there is nothing to show, so the menu closes instead of leaving
            // old fields on screen.
            if (_questModel == null) { UiSystem.HideCurrentMenu(); return; }

            // Quest completion
            bool isCompleted = _questController.IsCurrentQuestCompleted();
            // The claim button is only enabled once the controller reports the current quest
            // complete.
            _claimButton.interactable = isCompleted;
            string completedIconAssetName = isCompleted ? "icon_quest_completed" : "icon_quest_progress";
            _questCompletedIcon.sprite = _assetProvider.ProvideResourceByName<Sprite>(completedIconAssetName);

            // Reward icon
            string rewardResource = _questModel.GetResourceRewardId(0);
            // Only "gems" gets the gem icon; any other resource id, including "gold", shows the
            // money icon.
            string rewardIconAssetName = rewardResource == "gems" ? "icon_gem" : "icon_money";
            _questRewardIcon.sprite = _assetProvider.ProvideResourceByName<Sprite>(rewardIconAssetName);

            // Quest title and description
            _questTitle.text = Language.Get(_questModel.Template.id, "QUEST");
            double target = _questModel.GetTargetValueDouble(0);
            string targetUnit;
            // Targets below one million use the no-decimals short form and larger ones use the
            // short form. For example, 250000 goes to ToShortNoDecimalsUnit and 2500000 to
            // ToShortUnit; both return the unit through targetUnit.
            string shortTargetValue = target < 1000000 ? target.ToShortNoDecimalsUnit(out targetUnit) : target.ToShortUnit(out targetUnit);
            // The localized description is a format string whose first placeholder receives the
            // value and unit joined by a space.
            string desc = string.Format(Language.Get(_questModel.Template.description, "QUEST"), shortTargetValue + " " + targetUnit);
            _questDesc.text = desc;

            // Progress label
            _questProgressLabel.text = _questModel.GetVisualProgress(0);

            // Reward label
            _questRewardLabel.text = _questModel.GetResourceRewardAmount(0).ToDotSeparated();

            // Progress slider
            _progressSlider.value = _questModel.GetProgress(0);
        }
        protected override Sequence HideAnimatedInternal(float duration = 0.2F)
        {
            return UIAnimations.HideMenu(_header, new CanvasGroup[] { _content }, duration);
        }
        protected override Sequence ShowAnimatedInternal(float duration = 0.2F)
        {
            return UIAnimations.ShowMenu(_header, new CanvasGroup[] { _content }, duration);
        }

        protected override void SubscribeToEventsInternal()
        {
            _claimButton.onClick.AddListener(OnClaimButtonClick);
        }

        protected override void UnSubscribeToEventsInternal()
        {
            _claimButton.onClick.RemoveListener(OnClaimButtonClick);
        }

        public void OnClaimButtonClick()
        {
            if (_questModel != null)
            {
                // The waiting popup is shown before the request is sent; both claim callbacks
                // close it with HideCurrentPopup.
                UiSystem.Popups.ShowWaitingServerResponsePopup();
                _questController.Claim(OnClaimedOk, OnClaimedFail);
            }
        }
        private void OnClaimedOk(CallQuestsClaim call)
        {
            UiSystem.Popups.HideCurrentPopup();
            UiSystem.GetMainMenu().RefreshNewQuestButton();
            // The template of the claimed quest is read before _questModel is replaced below, so
            // the effects match the reward just claimed.
            QuestStaticModel model = _questModel.Template;
            // Only the first reward entry drives the effect; an empty reward list plays none.
            if (model.reward_resource.Length > 0)
            {
                string rewardResource = model.reward_resource[0];
                if (rewardResource == "gems")
                {
                    int gemsAmount = model.reward_amount[0];
                    UiSystem.Effects.ShowGemsExplosion();
                    // The amount comes from reward_amount[0], paired with reward_resource[0].
                    UiSystem.Effects.AddGemsAnimated(gemsAmount, Vector2.zero);
                }
                else if (rewardResource == "gold")
                {
                    // QuestController.Claim pays the gold prize; the menu only shows the effect.
                    UiSystem.Effects.ShowMoneyExplosion();
                }
            }
            // The model is re-read from the controller after the claim, and the view is redrawn
            // before the menu closes.
            _questModel = _questController.GetCurrentQuestModel();
            RefreshVisuals();
            UiSystem.HideCurrentMenu();
        }
        private void OnClaimedFail(CallQuestsClaim call)
        {
            UiSystem.Popups.HideCurrentPopup();
            // Failure only logs; the menu stays open with the same quest model.
            Debug.LogError("Error claiming quest reward");
        }
    }
}
