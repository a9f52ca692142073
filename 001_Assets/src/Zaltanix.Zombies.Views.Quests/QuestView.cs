/*
 * Shows one quest as a list row: localized title and description, a progress bar for each check,
 * reward labels, a claim button that appears only while the quest is completed and not yet
 * claimed, and color tints that depend on completion. Show(Quest) fills every widget from the
 * model. The parameterless Show and Hide overloads animate the row's height and alpha with DOTween
 * and then call back; Clean undoes their changes so the view can be reused. A claim starts in
 * OnClaimButtonClicked: if a reward would not fit in storage, a confirmation popup comes first,
 * and then ClaimQuest plays collect effects and publishes a ClaimQuestEvent for the group view.
 * Show(Quest) must run before the animation overloads or Clean, because it caches the
 * LayoutElement, the CanvasGroup and the initial size that they use.
 */
using System;
using System.Collections.Generic;
using Zaltanix.Assets.Zaltanix.Zombies.Utils.Behaviours.Images;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.Systems;
using Zaltanix.Messaging;
using Zaltanix.Core.Analytics;
using Zaltanix.Game;
using Zaltanix.Zombies.UI.Menus;
using Zaltanix.Zombies.UI.Widgets;
using Zaltanix.Zombies.Utils.Localization;
using Zaltanix.Zombies.Model.User;
using Zaltanix.Zombies.Controllers.Resources;
using Zaltanix.Zombies.Views.Quests.Events;
using zaltanix.buildings;
using zaltanix.resources;
using zaltanix.ui;
using Zaltanix.Frameworks.MVC;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.Zombies.Views.Quests
{
    public class QuestView : View<Quest>, IInitializable
    {
        [SerializeField] private LocalizedLabel _titleLabel;
        [SerializeField] private LocalizedLabel _descriptionLabel;

        /// <summary>
        /// Filled by check index; checks beyond the array length are not displayed.
        /// </summary>
        [Header("Progress")]
        [SerializeField] private ProgressNode[] _progressWidgets;

        /// <summary>
        /// Matched to reward index; labels with no matching reward are hidden.
        /// </summary>
        [Header("Rewards")]
        [SerializeField] private ResourceRelatedLabel[] _resourceRelatedLabels;

        [Header("Claim")]
        [SerializeField] private Button _claimButton;

        /// <summary>
        /// Each one is painted with completedColor or normalColor in RefreshColors.
        /// </summary>
        [Header("Colorables")]
        [SerializeField] private ColoredElement[] _coloredElements;

        [Inject] private GameStaticModel _gameStaticModel;
        [Inject] private BuildingsController _buildingsController;
        [Inject] private UserModel _userModel;
        [Inject] private ResourcesController _resourcesController;
        [Inject] private MenuProvider _menuProvider;
        [Inject] private QuestsSystem _questsSystem;
        [Inject] private IMessageBus _messageBus;

        [Inject] private IAnalyticsProvider _analyticsProvider;
        private LayoutElement _layoutElement;
        private CanvasGroup _canvasGroup;

        /// <summary>
        /// The size the row grows back to in Show() and is reset to in Clean.
        /// </summary>
        private Vector2 _initialSize;

        private bool _isInitialized;

        [Serializable]
        public class ProgressNode
        {
            public Transform container;
            public TextMeshProUGUI label;
            public Slider progressBar;
        }

        [Serializable]
        public class ColoredElement
        {
            public ColorableImage image;
            public Color normalColor;
            public Color completedColor;
        }

        protected override void Show(Quest model)
        {
            // Initialize runs once per instance; the flag also covers a call made directly through
            // IInitializable.
            if (!_isInitialized) {
                Initialize();
            }

            _layoutElement = GetComponent<LayoutElement>();
            _canvasGroup = GetComponent<CanvasGroup>();

            // This is read on every model Show, so the row should be at full size at that moment;
            // Clean restores it before the view is reused.
            _initialSize = new Vector2(_layoutElement.preferredWidth, _layoutElement.preferredHeight);

            RefreshInfo(model);
            RefreshProgress(model);
            RefreshRewards(model);
            RefreshClaim(model);
            RefreshColors(model);

        }

        public override void Clean()
        {
            // Reverses what Hide changes (alpha 0, height 0, claim button off), so a pooled row
            // comes back whole.
            _canvasGroup.alpha = 1f;
            _layoutElement.preferredWidth = _initialSize.x;
            _layoutElement.preferredHeight = _initialSize.y;
            _claimButton.gameObject.SetActive(true);
        }

        public void Show(Action onCompletedAction = null)
        {
            _canvasGroup.alpha = 0f;
            _layoutElement.preferredHeight = 0f;
            // The row starts invisible and collapsed, grows to the initial height over 0.5s, waits
            // 0.25s and fades in over 0.5s, so the callback fires after 1.25s. The width is kept
            // at its current value.
            Sequence sequence = DOTween.Sequence();
            sequence.Append(_layoutElement.DOPreferredSize(new Vector2(_layoutElement.preferredWidth, _initialSize.y), 0.5f));
            sequence.AppendInterval(0.25f);
            sequence.Append(_canvasGroup.DOFade(1.0f, 0.5f));
            sequence.AppendCallback(() => {
                if (onCompletedAction != null)
                {
                    onCompletedAction();
                }
            });
            sequence.Play();
        }

        public void Hide(Action onCompletedAction = null)
        {
            // The button is turned off right away, so it cannot be pressed while the row fades out
            // (0.5s), waits (0.25s) and collapses (0.5s).
            _claimButton.gameObject.SetActive(false);
            Sequence sequence = DOTween.Sequence();
            sequence.Append(_canvasGroup.DOFade(0f, 0.5f));
            sequence.AppendInterval(0.25f);
            sequence.Append(_layoutElement.DOPreferredSize(new Vector2(_layoutElement.preferredWidth, 0f), 0.5f));
            sequence.AppendCallback(() => {
                if (onCompletedAction != null)
                {
                    onCompletedAction();
                }
            });
            sequence.Play();
        }

        protected void RefreshInfo(Quest model)
        {
            _titleLabel.key = model.Template.id;
            _descriptionLabel.key = model.Template.description;

            _titleLabel.Localize();
            _descriptionLabel.Localize();
        }

        protected void RefreshProgress(Quest model)
        {
            // The loop stops at the smaller of the check count and the widget count.
            for (int i = 0; i < model.ChecksCount && i < _progressWidgets.Length; ++i)
            {
                float progress = model.GetProgress(i);
                // The progress fraction is scaled to the target and rounded. For example, target
                // 10 and progress 0.34 give Lerp 3.4, which becomes 3, so the label reads "3/10".
                int currentValue = Mathf.RoundToInt(Mathf.Lerp(0f, model.GetTargetValue(i), progress));
                int targetValue = model.GetTargetValue(i);

                // A completed quest always shows a full bar and current equal to target, whatever
                // progress is reported.
                if (model.IsCompleted) {
                    progress = 1f;
                    currentValue = targetValue;
                }

                ProgressNode node = _progressWidgets[i];
                node.container.gameObject.SetActive(true);
                node.progressBar.value = progress;
                // visual_progress is indexed per check, so it needs an entry for each displayed
                // check; a non-empty entry replaces the numeric "current/target" text.
                if (string.IsNullOrEmpty(model.Data.visual_progress[i]))
                {
                    node.label.text = string.Format("{0}/{1}",
                        currentValue,
                        targetValue);
                }
                else
                {
                    node.label.text = model.Data.visual_progress[i];
                }
                    
            }

            // Hides the widgets for which there is no check; when checks outnumber widgets, this
            // loop does not run.
            for (int i = model.ChecksCount; i < _progressWidgets.Length; ++i)
            {
                _progressWidgets[i].container.gameObject.SetActive(false);
            }
        }

        protected void RefreshRewards(Quest model)
        {
            // Bounded the same way as the progress loop.
            for (int i = 0; i < model.RewardsCount && i < _resourceRelatedLabels.Length; ++i)
            {
                ResourceRelatedLabel widget = _resourceRelatedLabels[i];
                widget.gameObject.SetActive(true);
                widget.ResourceId = model.GetResourceRewardId(i);
                widget.Amount = model.GetResourceRewardAmount(i);
            }

            for (int i = model.RewardsCount; i < _resourceRelatedLabels.Length; ++i)
            {
                _resourceRelatedLabels[i].gameObject.SetActive(false);
            }
        }

        protected void RefreshClaim(Quest model)
        {
            if (model.IsCompleted && !model.IsClaimed) {
                _claimButton.gameObject.SetActive(true);
            }
            else {
                _claimButton.gameObject.SetActive(false);
            }
        }

        protected void RefreshColors(Quest model)
        {
            for (int i = 0; i < _coloredElements.Length; ++i) {
                ColoredElement element = _coloredElements[i];
                element.image.Paint(model.IsCompleted ? element.completedColor : element.normalColor);
            }
        }

        /// <summary>
        /// Plays one collect effect per reward entry from this row's position; the actual claim is
        /// made by whoever handles the event, such as the group view.
        /// </summary>
        protected void ClaimQuest()
        {
            for(int i = 0; i < Model.RewardsCount; ++i) {
                _resourcesController.ShowCollectFX(Model.GetResourceRewardId(i), transform.position);
            }

            _messageBus.Notify(new ClaimQuestEvent(Model)); 
        }

        /// <summary>
        /// Accepting runs onAccept, while cancel has no callback and just closes. The amount shown
        /// is the part of the reward that would not fit.
        /// </summary>
        private void ShowConfirmPopUp(Zaltanix.Zombies.UI.Menus.ConfirmationPopup.OnClicked onAccept, string resourceId, int amount)
        {
            ConfirmationPopup popup = _menuProvider.GetMenuNow<ConfirmationPopup>("UI_ConfirmationPopup");
            popup.Initialize();
            popup.SetLocalPosition(Vector3.zero);
            popup.SetAcceptCallback(onAccept);
            popup.SetCancelCallback(null);
            popup.SetResourcesData(resourceId, amount);
            popup.SetDescription(Language.Get("UI_CLAIM_QUEST_LOST_RESOURCES", "UI"));
            popup.SetAcceptText(Language.Get("UI_ACCEPT", "UI"));
            popup.SetCancelText(Language.Get("UI_CANCEL", "UI"));
            popup.EnableCancelButton();
            popup.Show(false);
        }

        public void OnClaimButtonClicked()
        {
            if (Model.IsCompleted == false)
                return;
            if (Model.IsClaimed == true)
                return;

            // The rewards are keyed by resource id, so a repeated id keeps only its last amount.
            // For example, wood 5 and then wood 7 is checked as 7, not 12.
            Dictionary<string, int> rewards = new Dictionary<string, int>();

            for(int i = 0; i < Model.RewardsCount; ++i) {
                rewards[Model.GetResourceRewardId(i)] = Model.GetResourceRewardAmount(i);
            }

            foreach (KeyValuePair<string, int> pair in rewards)
            {
                string resourceId = pair.Key;
                int amount = pair.Value;

                // The first reward that does not fit opens a single popup and returns; ClaimQuest
                // then runs only if the player accepts.
                if (!CanStoreReward(resourceId, amount))
                {
                    int lost = CalculateLostReward(pair.Key, pair.Value);
                    // The calculation gives a negative overflow, so Abs turns it into the positive
                    // amount that would be lost.
                    ShowConfirmPopUp(ClaimQuest, resourceId, Mathf.Abs(lost));
                    return;
                }
            }

            ClaimQuest();
        }

        private bool CanStoreReward(string resourceId, int amount)
        {
            ResourceStaticModel resourceTemplate = _gameStaticModel.GetResource(resourceId);
            // Capacity is the larger of the template minimum and the capacity calculated from
            // buildings.
            int maxCapacity = Math.Max(resourceTemplate.min_warehouse_capacity,
                _buildingsController.CalculateMaxCapacity(resourceId));
            int currentAmount = _userModel.resources[resourceId].Value;

            // For example, capacity 100, current 80 and reward 30 give 110 > 100, so the reward
            // cannot be stored.
            return currentAmount + amount <= maxCapacity;
        }

        private int CalculateLostReward(string resourceId, int amount)
        {
            ResourceStaticModel resourceTemplate = _gameStaticModel.GetResource(resourceId);
            int maxCapacity = Math.Max(resourceTemplate.min_warehouse_capacity,
                _buildingsController.CalculateMaxCapacity(resourceId));
            int currentAmount = _userModel.resources[resourceId].Value;

            // Using the same numbers, 100 - (80 + 30) = -10, so the popup shows 10.
            return maxCapacity - (currentAmount + amount);
        }

        public void Initialize()
        {
            // The flag is set first, so Show(Quest) will not repeat this work.
            _isInitialized = true;

            foreach (ColoredElement element in _coloredElements) {
                element.image.Initialize();
            }
        }
    }
}
