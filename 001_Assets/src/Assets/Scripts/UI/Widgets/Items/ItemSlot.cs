/*
 * Displays one item's icon, level text, localized name and fragment progress toward the next
 * level, and animates a level-up. Equip shows an owned Item and remembers it as EquippedItem.
 * ShowDefinition shows a static definition and clears EquippedItem, and Unequip blanks icon and
 * level. LevelUp works on EquippedItem: it asks ItemSystem to level up and, only on success, plays
 * a DOTween sequence that fills the bar, drains it, applies the new requirement and count, then
 * calls the optional onFinish. Initialize prepares the progress bar and starts the slot
 * unequipped.
 */
using System;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Audio;
using Zaltanix.Core.Game.Utils;
using Zaltanix.Zombies.Model.Items;
using Zaltanix.Zombies.Systems;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Utils.Localization;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using IInitializable = Zaltanix.Zombies.Utils.Behaviours.IInitializable;

namespace Zaltanix.Zombies.UI.Widgets.Items
{
    public class ItemSlot : MonoBehaviour, Zaltanix.Zombies.Utils.Behaviours.IInitializable
    {
        [Header("Parameters")]
        [SerializeField]
        private string _soundOnLevelUp;
        [Header("References")]
        [SerializeField]
        private TextMeshProUGUI _levelLabel;
        [SerializeField]
        private Image _icon;
        [SerializeField]
        private TextMeshProUGUI _fragmentsLabel;
        [SerializeField]
        private ProgressBar _fragmentProgress;
        [SerializeField]
        private LocalizedLabel _nameLabel;

        [Inject]
        private IAssetProvider _assetProvider;
        [Inject]
        private IColorLibrary _colorLibrary;
        [Inject]
        private ItemSystem _itemSystem;
        [Inject]
        private AudioSystem _audioSystem;

        public Item EquippedItem { get; private set; }
        public bool IsInitialized { get; private set; }

        public void Initialize()
        {
            if (IsInitialized) return;
            IsInitialized = true;

            _fragmentProgress.Initialize();
            Unequip();
        }

        public void Equip(Item item)
        {
            EquippedItem = item;

            // Sprite is loaded by name from a fixed items folder plus the template id.
            string icon = "Zaltanix/Zombies/Sprites/Items/" + item.Template.id;
            int currentFragments = _itemSystem.CalculateFragmentsQuantity(item);

            _icon.sprite = _assetProvider.ProvideResourceByName<Sprite>(icon);
            _levelLabel.text = item.VisualLevel.ToString();
            // Bar shows owned fragments against the item's current requirement, e.g. 3 of 10.
            _fragmentProgress.Set(currentFragments, item.LevelUpItemAmount);
            _nameLabel.key = item.Template.id;
            _nameLabel.Localize();
        }

        public void Unequip()
        {
            // Progress bar and name label keep their last values; only icon, level text and
            // EquippedItem are reset.
            _icon.sprite = null;
            _levelLabel.text = "-";
            EquippedItem = null;
        }

        public void ShowDefinition(ItemStaticModel item)
        {
            EquippedItem = null;

            string icon = "Zaltanix/Zombies/Sprites/Items/" + item.id;
            int currentFragments = _itemSystem.CalculateFragmentsQuantity(item);

            _icon.sprite = _assetProvider.ProvideResourceByName<Sprite>(icon);
            _levelLabel.text = "-";
            // The definition's requirement array is read at index 1, so it needs at least two
            // entries.
            _fragmentProgress.Set(currentFragments, item.LevelUpItemAmount[1]);
            _nameLabel.key = item.id;
            _nameLabel.Localize();
        }

        public void LevelUp(Action onFinish = null)
        {
            // Captured before ItemSystem.LevelUp, so the fill step uses the pre-level-up
            // requirement even if the call changes the item.
            int fragmentsRequired = this.EquippedItem.LevelUpItemAmount;
            // On failure nothing animates and onFinish is never called.
            if (!_itemSystem.LevelUp(this.EquippedItem)) return;

            // Timeline: optional sound, bar filled to the old requirement, 0.5 s pause, animated
            // drain to 0, 1.5 s pause, new maximum, then the current count and onFinish.
            var sequenceLevelUp = DOTween.Sequence();
            if (!string.IsNullOrEmpty(_soundOnLevelUp))
            {
                sequenceLevelUp
                    .AppendCallback(() =>
                    {
                        _audioSystem.Play(_soundOnLevelUp);
                    });
            }
            sequenceLevelUp
                .AppendCallback(() =>
                {
                    _fragmentProgress.Set(fragmentsRequired, fragmentsRequired);
                })
                .AppendInterval(0.5f)
                .AppendCallback(() =>
                {
                    _fragmentProgress.SetCurrent(0f, animated: true);
                })
                .AppendInterval(1.5f)
                .AppendCallback(() =>
                {
                    _fragmentProgress.SetMaximum(this.EquippedItem.LevelUpItemAmount);
                });
            // Counted now, right after ItemSystem.LevelUp, not when the callback runs; the lambda
            // uses this captured value.
            int current = _itemSystem.CalculateFragmentsQuantity(this.EquippedItem);
            sequenceLevelUp
                .AppendCallback(() =>
                {
                    _fragmentProgress.SetCurrent(current);
                });
            if (onFinish != null)
            {
                sequenceLevelUp
                    .AppendCallback(() =>
                    {
                        onFinish();
                    });
            }
            sequenceLevelUp.Play();
        }
    }
}
