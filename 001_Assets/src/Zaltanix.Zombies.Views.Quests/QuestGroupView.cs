/*
 * Shows one quest group: the localized title, one child QuestView per quest (created, updated or
 * hidden through QuestController), and the claims coming from those rows. Show subscribes to
 * ClaimQuestEvent and Clean unsubscribes, so each Show should be followed by a Clean before the
 * next one. On a claim, the group asks QuestsSystem to claim the quest and animates the row away;
 * RefreshQuests runs again after the claim succeeds and after the hide finishes. Scrolling back to
 * the top is put off until the next Update.
 */
using System.Collections.Generic;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.Systems;
using Zaltanix.Messaging;
using Zaltanix.Zombies.Controllers.Quests;
using Zaltanix.Zombies.Utils.Localization;
using Zaltanix.Zombies.Views.Quests.Events;
using Zaltanix.Frameworks.MVC;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Views.Quests
{
    public class QuestGroupView : View<QuestGroup>
    {
        [SerializeField] private LocalizedLabel _titleLabel;
        [SerializeField] private Transform _questsContainer;
        [SerializeField] private Transform _noQuestsArea;

        [Inject] private QuestController _questController;
        [Inject] private QuestsSystem _questsSystem;
        [Inject] private IMessageBus _messageBus;

        private List<QuestView> _questsViews;

        protected override void Show(QuestGroup model)
        {
            _titleLabel.key = model.Template.id;
            _titleLabel.Localize();

            // The list is created once and kept across Show calls, so views left over from an
            // earlier show are found again and reused.
            if (_questsViews == null) {
                _questsViews = new List<QuestView>();
            }

            // With no quests only the placeholder area is shown, and existing child views are not
            // refreshed.
            if (model.Quests.Count < 1) {
                _noQuestsArea.gameObject.SetActive(true);
            }
            else {
                _noQuestsArea.gameObject.SetActive(false);
                RefreshQuests();
            }

            ResetScroll();
            // Paired with the unsubscribe in Clean.
            _messageBus.Subscribe<ClaimQuestEvent>(OnClaimQuest);
        }

        public override void Clean()
        {
            List<QuestView> questsToFree = new List<QuestView>();
            // Only claimed quests are handed back to the controller; unclaimed rows stay in the
            // list and are updated on the next Show.
            foreach (QuestView view in _questsViews) {
                if (view.Model.IsClaimed) {
                    questsToFree.Add(view);
                }
            }

            foreach (QuestView view in questsToFree) {
                _questController.FreeView(view);
                _questsViews.Remove(view);
            }

            _messageBus.UnSubscribe<ClaimQuestEvent>(OnClaimQuest);
        }

        public void RefreshQuests()
        {
            foreach (KeyValuePair<string, Quest> pair in Model.Quests) {
                Quest quest = pair.Value;

                QuestView questView = _questController.Find(questModel => questModel.Id == quest.Id);
                // Unclaimed quests are always shown; a claimed quest stays visible only while
                // QuestsSystem reports it as not available. For example, a claimed quest that is
                // available gives false, so its existing row is hidden and freed.
                bool canShowQuest = !quest.IsClaimed || !_questsSystem.IsQuestAvailable(Model, quest);

                if (questView == null) {
                    if (canShowQuest) {
                        questView = _questController.Show(pair.Value);
                        questView.transform.SetParent(_questsContainer);
                        questView.Show();
                        _questsViews.Add(questView);
                    }
                }
                else {
                    if (canShowQuest) {
                        questView.UpdateView(pair.Value);
                    }
                    else {
                        // The row is removed from the list at once, but it is only returned to the
                        // controller after the fade-out finishes.
                        questView.Hide(() => {
                            _questController.FreeView(questView);
                        });
                        _questsViews.Remove(questView);
                    }
                }
            }
        }

        private void OnClaimQuest(IMessageBusEvent eventData)
        {
            // The bus hands over the base event type, so any other event type is ignored.
            var clickCallback = eventData as ClaimQuestEvent;
            if (clickCallback == null)
                return;

            // Every group view receives the event, so claims for quests outside this group are
            // dropped here.
            if (Model.Quests.ContainsKey(clickCallback.Quest.Id) == false)
                return;

            // The hide below starts immediately and does not wait for either claim callback; a
            // failed claim does nothing.
            _questsSystem.Claim(
                Model,
                clickCallback.Quest,
                (call) => RefreshQuests(),
                (call) => { });

            HideQuest(clickCallback.Quest);
        }

        private void HideQuest(Quest quest)
        {
            // This match compares by reference, while RefreshQuests matches by Id.
            QuestView view = _questController.Find(i => i == quest);
            if (view != null) {
                view.Hide(() => {
                    RefreshQuests();
                    _questController.FreeView(view);
                });
            }
        }

        /// <summary>
        /// Set by ResetScroll and consumed once in Update.
        /// </summary>
        private bool _hasScrollToReset;

        private void ResetScroll()
        {
            _hasScrollToReset = true;
        }

        private void Update()
        {
            if (_hasScrollToReset) {
                _hasScrollToReset = false;
                UnityEngine.UI.ScrollRect scrollRect = _questsContainer.GetComponentInParent<UnityEngine.UI.ScrollRect>();
                if (scrollRect != null) {
                    // A vertical normalized position of 1 is the top of the scroll content.
                    scrollRect.verticalNormalizedPosition = 1;
                }
            }
        }
    }
}
