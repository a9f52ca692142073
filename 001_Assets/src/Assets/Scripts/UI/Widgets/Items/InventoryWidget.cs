/*
 * Shows a character's linked item in an item slot and drives an upgrade button that reports its
 * outcomes through callbacks. Show and UpdateView both look up the owned item for the template's
 * LinkedItem. If the player owns none, they show the definition of the first initial item and hide
 * the button. Otherwise they equip the item and wire the button. The first callback handed to the
 * button checks fragments through ItemSystem, then resources through ResourcesController, and only
 * then levels the item up in the slot, redisplaying it when the slot's sequence ends. Initialize
 * should run before any display so the slot and button are prepared.
 */
using System;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Controllers.Resources;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Items;
using Zaltanix.Zombies.Systems;
using DG.Tweening;
using UnityEngine;
using Zenject;
using IInitializable = Zaltanix.Zombies.Utils.Behaviours.IInitializable;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Components.Buttons;

namespace Zaltanix.Zombies.UI.Widgets.Items
{
    public class InventoryWidget : View<Character>, Zaltanix.Zombies.Utils.Behaviours.IInitializable
    {
        [Header("References")]
        [SerializeField]
        private ItemSlot _itemSlot;
        [SerializeField]
        private ConfirmablePriceButton _upgradeButton;

        [Inject]
        private ItemSystem _itemSystem;
        [Inject]
        private ResourcesController _resources;

        /// <summary>
        /// Each callback is null until its setter runs, and is invoked with ?. so an unset one is
        /// skipped; each setter replaces the previous callback rather than adding to it.
        /// </summary>
        private Action _onUpgradeWaitingAction;
        private Action _onUpgradeConfirmedAction;
        private Action _onUpgradeCanceledAction;

        public bool IsInitialized { get; private set; }

        public void Initialize()
        {
            // Guard makes Initialize idempotent, so the slot and button are initialized once
            // however often this is called.
            if (IsInitialized) return;
            IsInitialized = true;

            _itemSlot.Initialize();
            _upgradeButton.Initialize();
        }

        public void OnUpgradeWaitingConfirmation(Action action)
        {
            _onUpgradeWaitingAction = action;
        }

        public void OnUpgradeConfirmed(Action action)
        {
            _onUpgradeConfirmedAction = action;
        }

        public void OnUpgradeCanceled(Action action)
        {
            _onUpgradeCanceledAction = action;
        }

        /// <summary>
        /// These only toggle interaction; ShowItem still shows or hides the button's whole object
        /// on its own rules.
        /// </summary>
        public void EnableUpgradeButton()
        {
            _upgradeButton.EnableInteraction();
        }

        public void DisableUpgradeButton()
        {
            _upgradeButton.DisableInteraction();
        }

        protected override void Show(Character model)
        {
            if (model == null) return;
            // A template that is not a CharacterStaticModel leaves the previous display untouched.
            var template = model.Template as CharacterStaticModel;
            if (template == null) return;

            Item item = _itemSystem.FindItemByBaseItem(template.LinkedItem);
            if (item == null)
            {
                // Fallback for an unowned item reads InitialItems[0], so the template needs at
                // least one initial item.
                var itemTemplate = _itemSystem.FindItemDefinition(template.InitialItems[0]);
                ShowItemDefinition(itemTemplate);
            }
            else
            {
                ShowItem(item);
            }
        }

        /// <summary>
        /// Same lookup as Show but takes the template directly, so callers can refresh without a
        /// Character.
        /// </summary>
        public void UpdateView(CharacterStaticModel template)
        {
            if (template == null) return;

            Item item = _itemSystem.FindItemByBaseItem(template.LinkedItem);
            if (item == null)
            {
                var itemTemplate = _itemSystem.FindItemDefinition(template.InitialItems[0]);
                ShowItemDefinition(itemTemplate);
            }
            else
            {
                ShowItem(item);
            }
        }

        private void ShowItem(Item item)
        {
            _itemSlot.Equip(item);

            // Button is hidden once the level reaches the cap, e.g. Level 5 with MaxLevel 5; the
            // cost below is still written to the hidden button.
            var passUpgradeButton = item.Level >= item.MaxLevel;
            if (passUpgradeButton)
            {
                _upgradeButton.gameObject.SetActive(false);
            }
            else
            {
                _upgradeButton.gameObject.SetActive(true);
            }
            _upgradeButton.ShowResourceCost(
                item.LevelUpResourceAmount,
                item.LevelUpResource,
                 "UI_IMPROVE",
                () =>
                {
                    // Fragments are checked before resources: with 3 fragments and
                    // LevelUpItemAmount 5, a notification naming the item is shown, the cancel
                    // callback fires and no resource check happens.
                    int currentFragments = _itemSystem.CalculateFragmentsQuantity(item);
                    if (currentFragments < item.LevelUpItemAmount)
                    {
                        // The localized item name is formatted into the localized message text.
                        string itemName = Utils.Localization.LocalizationSystem.Localize(item.Template.id, Utils.Localization.LocalizationSystem.ECategory.Items);
                        string message = Utils.Localization.LocalizationSystem.Localize("IT_NO_FRAGMENTS", Utils.Localization.LocalizationSystem.ECategory.Items);
                        message = string.Format(message, itemName);
                        DoozyUI.UIManager.ShowNotification("Notification-Zombies", 3.5F, false, message, message);
                        _onUpgradeCanceledAction?.Invoke();
                        return;
                    }

                    _resources.CheckResource(item.LevelUpResource, item.LevelUpResourceAmount,
                        () =>
                        {
                            // The button stays hidden while the slot animates. The slot's finish
                            // callback re-shows it and calls ShowItem again on the slot's item,
                            // rewiring cost and max-level state for the new level.
                            _upgradeButton.gameObject.SetActive(false);
                            _itemSlot.LevelUp(() => { _upgradeButton.gameObject.SetActive(true); ShowItem(_itemSlot.EquippedItem); });
                            // Fires right after LevelUp is started, before the slot's sequence
                            // ends.
                            _onUpgradeConfirmedAction?.Invoke();
                        },
                        () =>
                        {
                            _onUpgradeCanceledAction?.Invoke();
                        },
                        1);
                },
                () => { _onUpgradeWaitingAction?.Invoke(); },
                () => { _onUpgradeCanceledAction?.Invoke(); }
            );
        }

        private void ShowItemDefinition(ItemStaticModel itemTemplate)
        {
            // No upgrade is offered for an item the player does not own.
            _upgradeButton.gameObject.SetActive(false);
            _itemSlot.ShowDefinition(itemTemplate);
        }

    }
}
