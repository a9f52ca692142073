/*
 * Shows a faction in a list the player can join. Show adds a "full" marker instead of the join
 * button once the member count reaches MaxMembers. Clicking join shows a loading popup and calls
 * ClanSystem.Join with whatever OnEnterClanCallback the owner set. Clean clears that callback.
 */
using zaltanix.ui;
using Zaltanix.Frameworks.Clans.Model;
using Zaltanix.Frameworks.Clans.Systems;
using Zaltanix.Zombies.UI.Menus;
using Zaltanix.Zombies.Utils.Localization;
using System;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Views.Factions
{
    public class FactionJoinView : FactionView
    {
        [Inject]
        private ClanSystem _clanSystem;
        [Inject]
        private MenuProvider _menuProvider;

        [SerializeField]
        private GameObject _button;
        [SerializeField]
        private GameObject _full;

        public Action<IClan, EClanOperationError> OnEnterClanCallback;

        protected override void Show(IClan model)
        {
            base.Show(model);

            // Members is counted by iterating it. With 20 members and MaxMembers 20 the clan
            // counts as full and the join button is hidden.
            int count = 0;
            foreach (IClanMember member in model.Members)
            {
                count++;
            }

            bool isFull = count >= model.MaxMembers;

            _full.SetActive(isFull);
            _button.SetActive(!isFull);
        }

        public override void Clean()
        {
            base.Clean();
            // Clearing the callback stops a reused view from invoking the handler that was set for
            // an earlier clan.
            OnEnterClanCallback = null;
        }

        public void OnJoinButtonClick()
        {
            LoadingPopup loadingPopup = _menuProvider.GetMenuNow<LoadingPopup>("UI_LoadingPopup");
            loadingPopup.SetLocalPosition(Vector3.zero);
            loadingPopup.SetDescription(LocalizationSystem.Localize("UI_WAITING_SERVER", LocalizationSystem.ECategory.UI));
            loadingPopup.Initialize();
            loadingPopup.Show(false);

            _clanSystem.Join(Model.Id, OnEnterClanCallback);
        }
    }
}
