/*
 * Shows a quest group's button. The icon switches to the completed sprite when any quest in the
 * group is completed, and a badge shows how many quests are available but not yet completed. Show
 * refreshes at once and subscribes to the server's once-per-second event, which keeps refreshing
 * it. A flag keeps Show and Clean from subscribing twice or unsubscribing when nothing is
 * subscribed.
 */
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.Systems;
using Zaltanix.Frameworks.Assertion.Systems;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Messaging;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using zaltanix.coreserver.controllers;

namespace Zaltanix.Zombies.Views.Quests
{
    public class QuestGroupButton : View<QuestGroup>
    {
        [Header("References")]
        [SerializeField]
        private Transform _notificiationArea;

        [SerializeField]
        private TextMeshProUGUI _notificationValueLabel;

        [SerializeField]
        private Image _icon;
        
        [Header("Resources")]
        [SerializeField]
        private Sprite _normalSprite;

        [SerializeField]
        private Sprite _questCompletedSprite;

        [Inject]
        private QuestsSystem _questsSystem;

        [Inject]
        private IMessageBus _messageBus;

        [Inject]
        private IAssertionSystem _assertionSystem;

        /// <summary>
        /// Tracks the SecondElapsedEvent subscription so repeated Show calls add the handler only
        /// once.
        /// </summary>
        private bool _isSubscribed = false;
        
        protected override void Show(QuestGroup model)
        {
            Refresh();

            if (!_isSubscribed)
            {
                _messageBus.Subscribe<ServerTimeController.SecondElapsedEvent>(OnSecondElapsedEvent);
                _isSubscribed = true;
            }
        }

        public override void Clean()
        {
            if (_isSubscribed)
            {
                _messageBus.UnSubscribe<ServerTimeController.SecondElapsedEvent>(OnSecondElapsedEvent);
                _isSubscribed = false;
            }
        }
        
        /// <summary>
        /// Counts are taken before the null checks. For example, 1 completed and 2 available quests
        /// give the completed sprite and a visible badge reading "2". A missing icon stops the
        /// refresh early, and so does a missing label, which leaves its text unchanged.
        /// </summary>
        public void Refresh()
        {
            var numCompletedQuests = CalculateCompletedQuests(Model);
            var numAvailableQuests = CalculateAvailableQuests(Model);

            if (_assertionSystem.IsEqual(null, _icon, "Icon is null on QuestGroupButton refresh"))
            {
                return;
            }

            _icon.sprite = numCompletedQuests > 0 ? _questCompletedSprite : _normalSprite;

            // The notification area is optional; when it is unset, the badge visibility is skipped
            // without an assertion.
            if (_notificiationArea != null)
            {
                _notificiationArea.gameObject.SetActive(numAvailableQuests > 0);
            }

            if (_assertionSystem.IsEqual(null, _notificationValueLabel, "NotificationValueLabel is null on QuestGroupButton refresh"))
            {
                return;
            }

            _notificationValueLabel.text = numAvailableQuests.ToString();
        }

        /// <summary>
        /// Counts the group's entries whose quest the quests system reports as completed.
        /// </summary>
        protected int CalculateCompletedQuests(QuestGroup group)
        {
            int completedQuests = 0;
            foreach (var quest in group.Quests)
            {
                if (_questsSystem.IsQuestCompleted(quest.Value))
                {
                    completedQuests++;
                }
            }

            return completedQuests;
        }

        /// <summary>
        /// A quest counts only if the system reports it available in this group and not completed,
        /// so finished quests never inflate the badge.
        /// </summary>
        protected int CalculateAvailableQuests(QuestGroup group)
        {
            int availableQuests = 0;
            foreach (var quest in group.Quests)
            {
                if (_questsSystem.IsQuestAvailable(group, quest.Value) && !_questsSystem.IsQuestCompleted(quest.Value))
                {
                    availableQuests++;
                }
            }

            return availableQuests;
        }

        void OnSecondElapsedEvent(IMessageBusEvent eventData)
        {
            Refresh();
        }
    }
}
