/*
 * Refreshes the player's inbox and, when an offerwall reward message with loot is present, shows a
 * confirmation popup stating its gem total. Accepting shows a loading popup and sends an inbox
 * claim call for that message. On success it sends a resource analytics event and hides the
 * loading popup; on failure it only hides it. Each step finds the message again by scanning the
 * inbox, so nothing is kept between the popup and the claim.
 */
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.inbox;
using zaltanix.coreserver.calls.gachas;
using Zaltanix.Core.Analytics;
using Zaltanix.Core.Base.Model;
using Zaltanix.Core.Game.Base.Model.Inbox;
using Zaltanix.Core.Game.Base.Systems;
using Zaltanix.Game;
using Zaltanix.Zombies.Controllers.Menus;
using Zaltanix.Zombies.UI.Menus;
using Zaltanix.Zombies.Utils.Injection;
using Zaltanix.Zombies.Utils.Localization;
using UnityEngine;
using Zenject;
using zaltanix.ui;

namespace Zaltanix.Zombies.Utils
{
    /// <summary>
    /// A class that checks if there is signals in inbox
    /// </summary>
    public class InBoxChecker
    {
        private readonly CoreInBoxSystem _inBoxSystem;
        private readonly GameDynamicModel _gameDynamicModel;
        private readonly MenuProvider _menuProvider;
        private readonly CallInBoxClaim.Factory _callInBoxClaimFactory;
        private readonly IAnalyticsProvider _analyticsProvider;


        public InBoxChecker(CoreInBoxSystem inBoxSystem, GameDynamicModel gameDynamicModel, MenuProvider menuProvider ,CallInBoxClaim.Factory callInBoxClaimFactory, IAnalyticsProvider analyticsProvider)
        {
            _inBoxSystem = inBoxSystem;
            _gameDynamicModel = gameDynamicModel;
            _menuProvider = menuProvider;
            _callInBoxClaimFactory = callInBoxClaimFactory;
            _analyticsProvider = analyticsProvider;
        }

        /// <summary>
        /// Launches an InBox refresh and shows a popup if we should ask the player for a reward in his inbox
        /// </summary>
        public void RefreshInbox()
        {
            // The popup check runs after every successful refresh, while a failure is only logged
            // with the reply's error code.
            _inBoxSystem.Refresh(reply =>
            {
                ShowAcceptPopup();
            }, reply =>
            {
                Debug.Log("Failed to refresh inbox with error " + reply.errorCode);
            });
        }

        /// <summary>
        /// Shows a popup letting the player claim the offerwall reward found in the inbox
        /// </summary>
        public void ShowAcceptPopup()
        {
            var foundMessage = FindEventOfferwallRewardMessage();
            if (foundMessage == null) return;
            // A message with no body or an empty loot list shows no popup, yet
            // NeedToShowOferwallRewardPopUp still reports true for it.
            if (foundMessage.body == null || foundMessage.body.loot == null || foundMessage.body.loot.Length <= 0) return;

            var confirmationMenu = _menuProvider.GetMenuNow<ConfirmationPopup>("UI_ConfirmationPopup");
            confirmationMenu.Initialize();
            confirmationMenu.SetLocalPosition(Vector3.zero);
            confirmationMenu.SetAcceptCallback(ClaimOfferwallReward);
            var description = LocalizationSystem.Localize("UI_REWARD_OFFERWALL", LocalizationSystem.ECategory.UI);
            int gemsAmount = GetGemsValueInMessage(foundMessage);     
            // The localized text is used as a format string filled with the gem total.
            description = string.Format(description, gemsAmount);       
            confirmationMenu.SetDescription(description);
            confirmationMenu.SetAcceptText(Language.Get("UI_ACCEPT", "UI"));
            confirmationMenu.DisableCancelButton();
            confirmationMenu.Show(false);
        }

        private int GetGemsValueInMessage(Message message)
        {
            int gemsAmount = 0;
            // Sums the value of every loot entry whose json field is exactly "gems" and skips all
            // others; entries of 20 and 30 gems give 50, and a message without gem entries gives
            // 0.
            foreach(GachaPrizesModel gachaPrizes in message.body.loot){
                if(gachaPrizes.json == "gems")
                {
                    gemsAmount += gachaPrizes.value;
                }
            }
            return gemsAmount;
        }

        private void ClaimOfferwallReward()
        {
            var foundMessage = FindEventOfferwallRewardMessage();
            // The inbox is scanned again at claim time, so the claim targets whichever matching
            // message comes first in the inbox at that moment.
            if (foundMessage == null)
            {
                Debug.LogError("No reward message found in inbox");
                return;
            }

            var loadMenu = _menuProvider.GetMenuNow<LoadingPopup>("UI_LoadingPopup");
            loadMenu.Initialize();
            loadMenu.SetLocalPosition(Vector3.zero);
            loadMenu.SetDescription(LocalizationSystem.Localize("UI_WAITING_SERVER", LocalizationSystem.ECategory.UI));
            // The loading popup stays up until the claim call replies, and both reply callbacks
            // hide it.
            loadMenu.Show(false);

            var call = _callInBoxClaimFactory.CreateCall() as CallInBoxClaim;
            if (call == null)
            {
                Debug.LogError("Failed to create Claim call.");
                return;
            }

            call.MessageId = foundMessage.id;
            call.Call(reply =>
            {
                 // Records the gems as a source named Offerwall, keyed by message id, with the
                 // same gem sum the popup showed.
                 _analyticsProvider.SendEvent(
                    new ResourceEvent(ResourceEvent.EType.Source, "Offerwall", foundMessage.id,GetGemsValueInMessage(foundMessage), "gems")
                );
                loadMenu.Hide(false);
            }, reply =>
            {
                loadMenu.Hide(false);
            });
        }

        public bool NeedToShowOferwallRewardPopUp()
        {
            return FindEventOfferwallRewardMessage() != null;
        }

        /// <summary>
        /// Returns the first message of type EVENT_REWARD_OFFERWALL in the inbox's enumeration
        /// order, or null when none exists.
        /// </summary>
        private Message FindEventOfferwallRewardMessage()
        {
            var inbox = _gameDynamicModel.GetInbox();
            foreach(var keyValue in inbox.messages)
            {
                var message = keyValue.Value;
                if(message.type == "EVENT_REWARD_OFFERWALL")
                {
                    return message;
                }
            }
            return null;
        }
    }
}
