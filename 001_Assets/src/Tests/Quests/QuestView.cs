/*
 * Shows one Quest: its Id as the title, its definition key, one line per reward, a label and
 * slider per goal check with progress from QuestsSystem, and a background sprite for the completed
 * or normal state. Show also subscribes to the model's claimed and completion changes, and Clean
 * disposes those subscriptions before the base clean-up, so each reuse of the view starts
 * unsubscribed.
 */
using zaltanix.objectmanager;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.Systems;
using Zaltanix.Frameworks.MVC;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;
using Zenject;
using System.Collections.Generic;
using System;
using Zaltanix.Kernel;

namespace Zaltanix.Tests.Quests
{
    public class QuestView : View<Quest>
    {
        [SerializeField]
        private Image _backgroundImage;

        [SerializeField]
        private TextMeshProUGUI _titleLabel;

        [SerializeField]
        private TextMeshProUGUI _definitionLabel;
        
        [SerializeField]
        private TextMeshProUGUI _rewardsLabel;

        /// <summary>
        /// Indexed by check number, like _progressBar; each array needs at least ChecksCount
        /// entries.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI[] _progressLabel;

        [SerializeField]
        private Slider[] _progressBar;

        [Header("Parameters")]

        [SerializeField]
        private Sprite _normalSprite;

        [SerializeField]
        private Sprite _completedSprite;

        #region Data binding variables
        [Inject]
        private QuestsSystem _questsSystem;

        [Inject]
        private IMessageBusGlobalSubscriber _messageBus;

        /// <summary>
        /// Disposables returned by the two Model.Data subscriptions; Unsubscribe disposes and
        /// clears them.
        /// </summary>
        private List<IDisposable> _subscriptions;
        /// <summary>
        /// Guards against subscribing twice when Show runs again without a Clean in between.
        /// </summary>
        private bool _isSubscribed = false;
        #endregion

        protected override void Show(Quest model)
        {
            _titleLabel.text = model.Id;
            _definitionLabel.text = model.DefinitionKey;

            string rewards = string.Empty;
            for (int i = 0; i < model.RewardsCount; ++i)
            {
                // A gold reward of 100 adds the line " * gold 100".
                rewards += $" * {model.GetResourceRewardId(i)} {model.GetResourceRewardAmount(i)}\n";
            }
            _rewardsLabel.text = rewards;

            for (int i = 0; i < model.ChecksCount; ++i)
            {
                int current = _questsSystem.GetCurrentProgress(model.GetCheckType(i), model.GetContext(i),
                    model.GetParameter(i), model.GetInitialValue(i));
                _progressLabel[i].text = $"{current}/{model.GetTargetValue(i)}";
                // Float division gives the slider fraction, so current 3 of target 5 shows "3/5"
                // and a value of 0.6.
                _progressBar[i].value = (float)current / model.GetTargetValue(i);

                _progressLabel[i].gameObject.SetActive(true);
                _progressBar[i].gameObject.SetActive(true);
            }
            // Slots beyond the quest's checks are hidden, so with one check and three bars, bars 1
            // and 2 are deactivated; labels and bars are counted separately.
            for (int i = model.ChecksCount; i < _progressBar.Length; ++i)
            {
                _progressBar[i].gameObject.SetActive(false);
            }
            for (int i = model.ChecksCount; i < _progressLabel.Length; ++i)
            {
                _progressLabel[i].gameObject.SetActive(false);
            }

            if (model.IsCompleted)
            {
                _backgroundImage.sprite = _completedSprite;
            }
            else
            {
                _backgroundImage.sprite = _normalSprite;
            }

            // Created lazily so Subscribe has a list on the first Show.
            if (_subscriptions == null)
            {
                _subscriptions = new List<IDisposable>();
            }

            Subscribe();
        }

        public override void Clean()
        {
            // Ends this quest's subscriptions before the base clean-up so a reused view stops
            // listening to the old quest.
            Unsubscribe();
            base.Clean();
        }

        public void OnClick()
        {
            if (Model.IsClaimed)
            {
                return;
            }

            if (Model.IsCompleted)
            {
            }
        }

        #region Data binding methods
        private void Subscribe()
        {
            // Without this guard, repeated Show calls would add duplicate subscriptions.
            if (_isSubscribed)
            {
                return;
            }

            _subscriptions.Add(Model.Data.SubscribeToClaimed(OnClaimedValueChange));
            _subscriptions.Add(Model.Data.SubscribeToCompletion(OnCompletedValueChange));
            _isSubscribed = true;
        }

        private void Unsubscribe()
        {
            if (!_isSubscribed)
            {
                return;
            }

            // Each disposable ends one subscription, and the list is then cleared so the next
            // Subscribe starts empty.
            foreach (var sub in _subscriptions)
            {
                sub.Dispose();
            }
            _subscriptions.Clear();
            _isSubscribed = false;
        }

        private void OnClaimedValueChange(bool claimed)
        {
        }

        private void OnCompletedValueChange(bool completed)
        {
        }
        #endregion
    }
}
