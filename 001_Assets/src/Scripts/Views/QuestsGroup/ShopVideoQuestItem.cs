/*
 * A shop tile for a quest group whose quests are claimed after watching a video ad. Show picks the
 * quest to act on, fills either a gacha box panel or a resource reward panel, and switches the
 * tile between its enabled and disabled looks. While disabled, the tile listens to per-second
 * server time events to count down to the group's refresh time, then asks the server to refresh
 * and re-registers the rebuilt group. Clicking the video button plays an ad when one is available,
 * sends a claim call, opens gacha prizes if the reply has any, replaces the group in the warehouse
 * and redraws.
 */
using Zaltanix.Core.Analytics;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Core.Game.Utils;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Frameworks.Assertion.Systems;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Game;
using Zaltanix.Game.Views.QuestsGroup;
using zaltanix.ui;
using Zaltanix.Zombies.Model.Gachas;
using Zaltanix.Zombies.Systems.Gacha;
using Zaltanix.Zombies.UI;
using Zaltanix.Zombies.UI.Menus;
using Zaltanix.Zombies.UI.Menus.Gacha;
using Zaltanix.Zombies.UI.Widgets;
using Zaltanix.Zombies.Utils;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Utils.Data;
using Zaltanix.Zombies.Utils.Localization;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Audio;
using Zaltanix.Kernel;
using Zaltanix.Messaging;
using zaltanix.corebase;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.quests;
using zaltanix.coreserver.controllers;
using zaltanix.video;
using GachaSpinStaticModel = Zaltanix.Zombies.Model.Gachas.GachaSpinStaticModel;

namespace Zaltanix.Zombies.Views.QuestsGroup
{
    public class ShopVideoQuestItem : View<QuestGroup>
    {
        #region Injects
        [Inject]
        ITimeProvider _timeProvider;
        [Inject]
        IMessageBusGlobalSubscriber _messageBus;
        [Inject]
        VideoAdSystem _videoAdSystem;
        [Inject]
        MenuProvider _menuProvider;
        [Inject]
        CallQuestsClaim.Factory _callQuestsClaimFactory;
        [Inject]
        CallQuestsRefresh.Factory _callQuestsRefreshFactory;
        [Inject]
        IAnalyticsProvider _analyticsProvider;
        [Inject]
        IconManager _iconManager;
        [Inject]
        GameStaticModel _gameStaticModel;
        [Inject]
        IWarehouse<QuestGroup> _questGroupsWarehouse;
        [Inject]
        IWarehouse<Quest> _questWarehouse;
        [Inject]
        IColorLibrary _colorLibrary;
        [Inject]
        IAssetProvider _assetProvider;
        [Inject]
        GachaSystem _gachaSystem;
        [Inject]
        AssertionSystem _assertionSystem;
        [Inject]
        AudioSystem _audioSystem;
        [Inject]
        UIController _uiController;
        #endregion

        #region Editor Fields
        [SerializeField]
        TextMeshProUGUI _timeLabel;
        [SerializeField]
        GameObject _timerObject;
        [SerializeField]
        GameObject _questCounter;
        [SerializeField]
        TextMeshProUGUI _questCounterValueLabel;
        [SerializeField]
        TextMeshProUGUI _titleLabel;
        [SerializeField]
        TextMeshProUGUI _rewardLabel;
        [SerializeField]
        GameObject _rewardInfoObject;
        [SerializeField]
        GameObject _gachaInfoObject;
        [SerializeField]
        RarityRelatedLabel _gachaGuaranteedResourceLabel;
        [SerializeField]
        ResourceRelatedLabel _gachaTotalAmountLabel;
        [SerializeField]
        Image _gachaTotalAmountIconImage;
        [SerializeField]
        Image _iconImage;
        [SerializeField]
        Button _videoButton;
        [SerializeField]
        Button _itemButton;
        [SerializeField]
        Image _splashImage;
        [SerializeField]
        Image _background;

        [SerializeField]
        Color _splashBackgroundColor;
        [SerializeField]
        Color _splashBackgroundColorDisabled;
        [SerializeField]
        Color _backgroundColor;
        [SerializeField]
        Color _backgroundColorDisabled;

        [SerializeField]
        Color _titleColorDisabled;
        /// <summary>
        /// Not serialized: Show sets it from the reward type (white for gacha, the first reward's
        /// associated colour otherwise), and Enable applies it.
        /// </summary>
        Color _titleColor;


        [SerializeField]
        Material _uiMaterial;
        [SerializeField]
        Material _greyscaleMaterial;

        [Header("Quest Parameters")]
        [SerializeField]
        bool _showQuestCountActive;
        #endregion

        #region Protected Fields
        /// <summary>
        /// The quest this tile shows and claims. RefreshQuest reassigns it from FindActiveQuest,
        /// and it may be the placeholder built in Show.
        /// </summary>
        Quest _quest;
        /// <summary>
        /// Set only in the gacha branch of Show, yet Enable reads it for the total amount label
        /// colour in every case.
        /// </summary>
        string _gachaGuaranteedResourceKey;
        #endregion

        #region MVC
        protected override void Show(QuestGroup model)
        {
            _videoAdSystem.PreloadVideo(null);

            _titleLabel.text = LocalizationSystem.Localize(Model.Id, LocalizationSystem.ECategory.Quests);

            // FindActiveQuest returns null only when Model.Quests is empty, so the placeholder
            // below is built only for an empty group.
            _quest = FindActiveQuest();
            if (_quest == null)
            {
                QuestStaticModel questStaticModel = FindTemplateQuest();

                // Quest dummy so we can show the template quest (last one)
                _quest = new Quest(questStaticModel, new QuestDynamicModel());
                // Marking the placeholder completed and claimed sends it down the disabled,
                // timer-running path; OnVideoButtonClick rejects its fixed id so it can never be
                // claimed.
                _quest.IsCompleted = true;
                _quest.IsClaimed = true;
                _quest.Id = "fakeQuestIDUsedAsTemplate";
            }

            // Sums every resource reward, e.g. rewards of 100 and 50 give 150. The label shows
            // that total, and for gems the pack icon is picked by it.
            int totalRewardAmount = 0;

            for (int i = 0; i < _quest.RewardsCount; i++)
            {
                totalRewardAmount += _quest.GetResourceRewardAmount(i);
            }

            if (_quest.HasRewardGacha)
            {
                _iconImage.sprite = _assetProvider.ProvideResourceByName<Sprite>("Zaltanix/Zombies/Sprites/Boxes/pvp_box");
                _titleColor = Color.white;
                _rewardInfoObject.SetActive(false);
                _gachaInfoObject.SetActive(true);
                // The spin is looked up by the group id, and only index 0 of the guaranteed
                // resource and amount arrays is shown.
                var gachaSpinStaticModel = (GachaSpinStaticModel)_gameStaticModel.GetGachaSpin(Model.Id);
                _gachaGuaranteedResourceLabel.ResourceId = "characters";
                _gachaGuaranteedResourceLabel.Amount = gachaSpinStaticModel.characters_amount;
                _gachaGuaranteedResourceLabel.Rarity = ERarity.Common;
                _gachaGuaranteedResourceKey = gachaSpinStaticModel.guaranteed_resource[0];
                _gachaTotalAmountLabel.ResourceId = _gachaGuaranteedResourceKey;
                _gachaTotalAmountLabel.Amount = gachaSpinStaticModel.guaranteed_resource_amount[0];
            }
            else
            {
                _rewardInfoObject.SetActive(true);
                _gachaInfoObject.SetActive(false);
                _rewardLabel.text = totalRewardAmount.ToDotSeparated();
                _titleColor = _colorLibrary.GetAssociatedColor(_quest.GetResourceRewardId(0));
                if (_quest.GetResourceRewardId(0) == "Gems")
                {
                    _iconImage.sprite = _iconManager.GetGemPack(totalRewardAmount);
                }
                else
                {
                    _iconImage.sprite = _iconManager.Get(_quest.GetResourceRewardId(0));
                }
            }


            // RefreshTimer runs before Disable so the countdown label is filled at once rather
            // than on the first second event.
            if (_quest.IsCompleted && !_quest.IsClaimed)
            {
                // Quest available to claim
                Enable();
            }
            else
            {
                RefreshTimer(_timeProvider.Time);
                Disable();
            }

            // Counts every claimable quest in the group, not only _quest.
            if (_showQuestCountActive)
            {
                // Show counter if not all completed were claimed
                _questCounterValueLabel.text = "x" + GetUnclaimedQuestCounter();
            }
        }



        public override void Clean()
        {
            base.Clean();
            // Disable may have left the second-elapsed subscription in place, so Clean removes it
            // when the view is torn down.
            _messageBus.UnSubscribe<ServerTimeController.SecondElapsedEvent>(OnSecondElapsed);
        }
        #endregion

        #region View Logic
        int GetUnclaimedQuestCounter()
        {
            int count = 0;
            foreach (KeyValuePair<string, Quest> pair in Model.Quests)
            {
                if (pair.Value.IsCompleted && !pair.Value.IsClaimed)
                {
                    count++;
                }
            }
            return count;
        }

        void OnSecondElapsed(IMessageBusEvent messageBusEvent)
        {
            var castedEvent = messageBusEvent as ServerTimeController.SecondElapsedEvent;
            if (castedEvent == null) return;
            RefreshTimer(castedEvent.Time);
        }

        private void RefreshTimer(int time)
        {
            // The countdown runs only for a quest that is both completed and claimed, which covers
            // the placeholder and a group whose quests are all claimed.
            if ((_quest != null) && (_quest.IsClaimed) && (_quest.IsCompleted))
            {
                // E.g. RefreshTime 1000 and time 940 give 60 seconds left. Once this reaches zero
                // or below, each further tick sends another refresh call until the reloaded quest
                // no longer meets the check above.
                int remainingSeconds = Model.RefreshTime - time;

                if (remainingSeconds <= 0)
                {
                    RefreshQuests();
                }

                _timeLabel.text = remainingSeconds.ToReadableTime();
            }
        }

        protected void RefreshQuests()
        {
            CallQuestsRefresh call = _callQuestsRefreshFactory.Create();
            // A missing call is reported to analytics as an error and the refresh is abandoned for
            // this tick.
            if (call == null)
            {
                _analyticsProvider.SendEvent(new ErrorEvent("CallQuestRefreshFactoryError", ErrorEvent.ESeverity.Error, "call quest refresh factory doesn't create a call on Refresh Daily Quest method"));
                return;
            }
            call.Call
            (
              (CallBase reply) =>
              {
                  // Reload quests
                  QuestGroupDynamicModel questGroupDynamicModel = call.dynamicData.GetQuestGroup(Model.Id);
                  QuestDynamicModel questDynamicModel = call.dynamicData.GetQuest(_quest.Id);
                  // If the reply lacks the group or the current quest id, nothing is replaced and
                  // the timer keeps ticking.
                  if (questGroupDynamicModel == null || questDynamicModel == null)
                  {
                      return;
                  }
                  var questGroupStaticModel = _gameStaticModel.GetQuestGroup(Model.Id);
                  var questGroup = new QuestGroup(
                      questGroupStaticModel,
                      questGroupDynamicModel
                      );
                  // Unregistering first lets the same key be registered again with the rebuilt
                  // group.
                  _questGroupsWarehouse.Unregister(Model.Id);
                  _questGroupsWarehouse.RegisterAndResolve(Model.Id, questGroup);

                  // Re-picks the quest from Model and redraws, or disables the tile if nothing is
                  // found.
                  RefreshQuest();
              },
              (CallBase reply) =>
              {
                  // A failed refresh only broadcasts a sync error; the tile keeps its current
                  // state.
                  _messageBus.Notify(new SyncErrorEvent());
              }
            );
        }

        public void OnVideoButtonClick()
        {
            // With no quest, or with the placeholder, the tile greys out and nothing is claimed.
            if (_assertionSystem.IsEqual(_quest, null, "Quest null in shop video quest item"))
            {
                Disable();
                return;
            }

            if (_assertionSystem.IsEqual(_quest.Id, "fakeQuestIDUsedAsTemplate", "Quest used as a template trying to be claimed"))
            {
                Disable();
                return;
            }

            if (_videoAdSystem.IsVideoAvailable())
            {
                // Volumes are changed before the ad plays; OnVideoFinished asks the settings menu
                // to reapply its effects and music volumes afterwards.
                _audioSystem.SetAllVolumes(0f, 1f);
                _videoAdSystem.ShowVideo("VIDEO CHEST", OnVideoFinished);
            }
            else
            {
                // When no ad is available, the claim goes ahead as if the video had been watched.
                OnVideoFinished(true);
            }
        }

        void OnVideoFinished(bool success)
        {
            var settingsMenu = _uiController.GetMenuAssociatedToState(UIController.EState.Settings) as SettingsMenu;
            // The settings menu may not exist; the volumes are only reapplied through it when it
            // does.
            if (settingsMenu != null)
            {
                settingsMenu.RefreshEffectsVolume(false);
                settingsMenu.RefreshMusicVolume(false);
            }

            if (success)
            {
                DoClaimQuestCall();
            }
            else
            {
                // A failed video shows a one-button popup with no accept callback, and no claim is
                // sent.
                var confirmPopup = _menuProvider.GetMenuNow<ConfirmationPopup>("UI_ConfirmationPopup");
                confirmPopup.Initialize();
                confirmPopup.SetLocalPosition(Vector3.zero);
                confirmPopup.SetAcceptCallback(null);
                confirmPopup.SetDescription(LocalizationSystem.Localize("UI_VIDEO_ERROR", LocalizationSystem.ECategory.UI));
                confirmPopup.SetAcceptText(LocalizationSystem.Localize("UI_ACCEPT", LocalizationSystem.ECategory.UI));
                confirmPopup.DisableCancelButton();
                confirmPopup.Show(instant: false);
            }

        }

        protected void DoClaimQuestCall()
        {
            // Re-picking before the call makes the claim target the currently claimable quest, or
            // the last quest when none is claimable.
            RefreshQuest();

            if (_assertionSystem.IsEqual(_quest, null, "Do claim quest call didn't find a claimable quest, avoid call"))
            {
                return;
            }

            // Loading screen
            LoadingPopup loadingPopup = _menuProvider.GetMenuNow<LoadingPopup>("UI_LoadingPopup");
            loadingPopup.SetLocalPosition(Vector3.zero);
            loadingPopup.SetDescription(LocalizationSystem.Localize("UI_WAITING_SERVER", LocalizationSystem.ECategory.UI));
            loadingPopup.Initialize();
            loadingPopup.Show(instant: false);

            CallQuestsClaim call = _callQuestsClaimFactory.Create();
            call.QuestGroup = Model.Id;
            call.QuestId = _quest.Id;
            call.Call
            (
                (CallBase reply) =>
                {
                    // Runs while _quest is still the claimed quest, so the analytics report that
                    // quest's id and reward.
                    SendClaimSuccessAnalytics();

                    // The gacha opening menu is shown only when the reply carries at least one
                    // prize.
                    if (call.questGachaReward != null && call.questGachaReward.gacha.Count > 0)
                    {
                        var gachaOpeningMenu = _menuProvider.GetMenuNow<GachaOpeningMenu>("UI_GachaOpeningMenu");
                        gachaOpeningMenu.Context = "Gacha";
                        gachaOpeningMenu.GachaId = "Video";
                        gachaOpeningMenu.Box = "pvp_box";
                        gachaOpeningMenu.Prizes = _gachaSystem.ConvertFromLegacy(call.questGachaReward.gacha.ToArray());
                        gachaOpeningMenu.Initialize();
                        gachaOpeningMenu.Show(instant: false);
                    }

                    QuestGroupDynamicModel questGroupDynamicModel = call.dynamicData.GetQuestGroup(Model.Id);
                    // Without group data in the reply, the tile is disabled and the view keeps the
                    // old group.
                    if (questGroupDynamicModel == null)
                    {
                        Disable();
                        loadingPopup.Hide(instant: false);
                        return;
                    }
                    var questGroupStaticModel = _gameStaticModel.GetQuestGroup(Model.Id);
                    var questGroup = new QuestGroup(
                        questGroupStaticModel,
                        questGroupDynamicModel
                        );
                    // This id comes from the current Model, before the group is replaced, and that
                    // quest is then removed from the quest warehouse.
                    string newActiveQuestId = FindActiveQuest().Id;

                    Debug.Log("actual quest is :" + _quest.Id);
                    Debug.Log("actual quest is :" + newActiveQuestId);
                    _questWarehouse.Unregister(newActiveQuestId);
                    _questGroupsWarehouse.Unregister(Model.Id);
                    _questGroupsWarehouse.RegisterAndResolve(Model.Id, questGroup);

                    // Refresh View
                    UpdateView(questGroup);
                    RefreshQuest();

                    loadingPopup.Hide(instant: false);
                },
                (CallBase reply) =>
                {
                    // On failure only the loading popup is hidden; the quest state and the tile
                    // stay as they were.
                    loadingPopup.Hide(instant: false);
                }
            );
        }

        protected void RefreshQuest()
        {
            // Called after claims and refreshes, so the tile always acts on the quest that matches
            // the latest Model.
            _quest = FindActiveQuest();
            if (_quest == null)
            {
                // No quest to claim
                Disable();
                return;
            }
            // Redraws through UpdateView, which leads back into Show and recomputes the panels and
            // the enabled state.
            UpdateView(Model);
        }

        public Quest FindActiveQuest()
        {
            // Search for a completed quest that was not claimed yet
            Quest lastCheckedQuest = null;
            // Returns the first completed but unclaimed quest in iteration order; otherwise the
            // last quest iterated, so null only for an empty Quests collection.
            foreach (KeyValuePair<string, Quest> pair in Model.Quests)
            {
                if (pair.Value.IsCompleted && !pair.Value.IsClaimed)
                {
                    return pair.Value;
                }
                lastCheckedQuest = pair.Value;
            }

            // None completed quest found 
            return lastCheckedQuest;
        }

        QuestStaticModel FindTemplateQuest()
        {
            QuestGroupStaticModel questGroupStaticModel = _gameStaticModel.GetQuestGroup(Model.Id);
            QuestStaticModel findQuestStaticModel = null;
            // The loop keeps only the static model of the group's last listed quest; with an empty
            // list the result is null.
            foreach (string questId in questGroupStaticModel.quests)
            {
                findQuestStaticModel = _gameStaticModel.GetQuest(questId);
            }
            return findQuestStaticModel;
        }

        void Enable()
        {
            _iconImage.material = _uiMaterial;
            _gachaTotalAmountIconImage.material = _uiMaterial;
            _videoButton.interactable = true;
            _itemButton.interactable = true;
            _titleLabel.color = _titleColor;
            _splashImage.color = _splashBackgroundColor;
            _background.color = _backgroundColor;
            // The gacha labels get resource-associated colours here and a disabled colour in
            // Disable, so they always match the tile state.
            _gachaTotalAmountLabel.SetAmountColor(_colorLibrary.GetAssociatedColor(_gachaGuaranteedResourceKey));
            _gachaGuaranteedResourceLabel.SetAmountColor(_colorLibrary.GetAssociatedColor("gems"));
            _timerObject.SetActive(false);
            _questCounter.SetActive(_showQuestCountActive);
            // A claimable tile shows no countdown, so it stops listening to second events.
            _messageBus.UnSubscribe<ServerTimeController.SecondElapsedEvent>(OnSecondElapsed);
        }

        void Disable()
        {
            _iconImage.material = _greyscaleMaterial;
            _gachaTotalAmountIconImage.material = _greyscaleMaterial;
            _videoButton.interactable = false;
            _itemButton.interactable = false;
            _titleLabel.color = _titleColorDisabled;
            _splashImage.color = _splashBackgroundColorDisabled;
            _background.color = _backgroundColorDisabled;
            _gachaTotalAmountLabel.SetAmountColor(_titleColorDisabled);
            _gachaGuaranteedResourceLabel.SetAmountColor(_titleColorDisabled);
            _timerObject.SetActive(true);
            _questCounter.SetActive(false);
            // Enable and Clean are the points where this subscription is removed.
            _messageBus.Subscribe<ServerTimeController.SecondElapsedEvent>(OnSecondElapsed);
        }

        void SendClaimSuccessAnalytics()
        {
            // Tags the claim as a free shop reward under the quest id.
            var eventQuestComplete = new DesignEvent(
                _quest.Id,
                null,
                new List<string>() { "Shop", "Free" }
            );
            _analyticsProvider.SendEvent(eventQuestComplete);
            // Only the first reward's amount and id are reported, even when the quest has several
            // rewards.
            var source0 = new ResourceEvent(ResourceEvent.EType.Source, "Shop", _quest.Id, _quest.GetResourceRewardAmount(0), _quest.GetResourceRewardId(0));
            _analyticsProvider.SendEvent(source0);
        }

        #endregion
    }
}
