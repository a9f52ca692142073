/*
 * Lets the player kick another member out of their clan, but only after a confirmation. Initialize
 * stores the target member id and the reply callback, so it must run before the click.
 * OnKikClickEvent opens a confirmation popup whose accept action is KikMember. KikMember shows a
 * loading popup and asks ClanSystem to kick the member, passing the stored callback along.
 */
using zaltanix.ui;
using Zaltanix.Frameworks.Clans.Systems;
using Zaltanix.Zombies.UI.Menus;
using Zaltanix.Zombies.Utils.Localization;
using Zenject;
using UnityEngine;
using LoadingPopup = Zaltanix.Zombies.UI.Menus.LoadingPopup;
using zaltanix.corebase.user;

namespace Zaltanix.Assets.Zaltanix.Zombies.UI.Widgets
{
    public class ClanContextualWidget : MonoBehaviour
    {
        [Inject]
        private MenuProvider _menuProvider;
        [Inject]
        private ClanSystem _clanSystem;
        [Inject(Id = "localplayer")]
        private UserModel _player;

        private string _memberID;

        /// <summary>
        /// Handed unchanged to ClanSystem.KickPlayer, which reports the outcome of the kick through
        /// it.
        /// </summary>
        private System.Action<EClanOperationError> _onKikServerReply;

        public void Initialize(string memberID, System.Action<EClanOperationError> OnKikServerReply)
        {
            _memberID = memberID;
            _onKikServerReply = OnKikServerReply;
        }

        public void OnKikClickEvent()
        {
            ConfirmationPopup confirmationPopup = _menuProvider.GetMenuNow<ConfirmationPopup>("UI_ConfirmationPopup");

            confirmationPopup.Initialize();
            confirmationPopup.SetLocalPosition(Vector3.zero);
            // Accepting runs KikMember, so the server request is sent only after the player
            // confirms.
            confirmationPopup.SetAcceptCallback(KikMember);
            confirmationPopup.SetDescription(LocalizationSystem.Localize("UI_KIK_CONFIRMATION", LocalizationSystem.ECategory.UI));
            confirmationPopup.SetAcceptText(LocalizationSystem.Localize("UI_KIK", LocalizationSystem.ECategory.UI));
            confirmationPopup.Show(false);
        }

        private void KikMember()
        {
            LoadingPopup loadingPopup = _menuProvider.GetMenuNow<LoadingPopup>("UI_LoadingPopup");
            loadingPopup.SetLocalPosition(Vector3.zero);
            loadingPopup.SetDescription(LocalizationSystem.Localize("UI_WAITING_SERVER", LocalizationSystem.ECategory.UI));
            loadingPopup.Initialize();
            loadingPopup.Show(false);

            // The clan id comes from the local player, not from Initialize, so the kick always
            // targets the local player's own clan.
            _clanSystem.KickPlayer(_player.clanId, _memberID, _onKikServerReply);
        }
    }
}
