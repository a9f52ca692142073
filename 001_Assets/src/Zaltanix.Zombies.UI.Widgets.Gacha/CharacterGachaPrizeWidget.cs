/*
 * Fills a gacha prize card for a character reward. Show resolves the character template from the
 * prize's TemplateId and, only when it resolves, sets the portrait, name key, rarity tint,
 * new/upgradable badges and amount text in that order. The name key has to be set before
 * RefreshAmount calls Localize on the label. Badge state comes from player data: the injected
 * characters warehouse is searched for an owned copy, and CharacterSystem decides whether that
 * copy can level up. PreReveal passes the current Model back to UpdateView just before the card is
 * revealed.
 */
using zaltanix.core.model.character;
using zaltanix.corebase;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Core.Game.Utils;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Gachas.Prizes;
using Zaltanix.Zombies.Systems;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Utils.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Character = Zaltanix.Zombies.Model.Characters.Character;
using CharacterStaticModel = Zaltanix.Zombies.Model.Characters.CharacterStaticModel;

namespace Zaltanix.Zombies.UI.Widgets.Gacha
{
    public class CharacterGachaPrizeWidget : GachaPrizeWidget<CharacterGachaPrizeModel>
    {
        [SerializeField] private LocalizedLabel _nameLabel;
        [SerializeField] private Image _portraitImage;
        [SerializeField] private TextMeshProUGUI _amountLabel;

        [SerializeField] private GameObject _newArea;
        [SerializeField] private GameObject _upgradableArea;

        [Inject] private IAssetProvider _assetProvider;
        [Inject] private IGameStaticModel _gameStaticModel;
        [Inject] private IWarehouse<zaltanix.core.model.character.Character> _charactersWarehouse;
        [Inject] private CharacterSystem _characterSystem;
        [Inject] private IColorLibrary _colorLibrary;

        /// <summary>
        /// Holds the tintable children once gathered; null means they have not yet been collected
        /// and initialized.
        /// </summary>
        private IColorable[] _colorables;

        protected override void Show(CharacterGachaPrizeModel model)
        {
            base.Show(model);

            // An unknown id, or a template of another type, becomes null through the as cast and
            // ends Show after base.Show, leaving the card's visuals as they were.
            CharacterStaticModel template = _gameStaticModel.GetCharacter(model.TemplateId) as CharacterStaticModel;

            if (template == null)
            {
                return;
            }

            RefreshPortrait(template);
            RefreshName(template);
            RefreshRarityColor(template);
            RefreshBadges(model);
            RefreshAmount(model);
        }

        private void RefreshPortrait(CharacterStaticModel template)
        {
            // The path is the fixed folder plus the template's icon field, so an icon of "Hero" is
            // loaded from ".../Characters/Hero".
            Sprite icon =
                _assetProvider.ProvideResourceByName<Sprite>(
                    "Zaltanix/Zombies/Sprites/Characters/" + template.icon);
            _portraitImage.sprite = icon;
        }

        private void RefreshName(CharacterStaticModel template)
        {
            // Only the key is stored here; the visible text is produced later, when RefreshAmount
            // calls Localize.
            _nameLabel.key = template.name;
        }

        private void RefreshRarityColor(CharacterStaticModel template)
        {
            if (_colorables == null)
            {
                // Passing true also gathers inactive children, so parts hidden at this moment are
                // still tinted. Initialize runs once per child; later shows only repaint.
                _colorables = GetComponentsInChildren<IColorable>(true);
                foreach (IColorable colorable in _colorables)
                {
                    colorable.Initialize();
                }
            }

            Color nextColor = SelectColor(template);

            foreach (IColorable colorable in _colorables)
            {
                colorable.Paint(nextColor);
            }
        }

        private void RefreshBadges(CharacterGachaPrizeModel prize)
        {
            // The template is looked up again rather than passed in from Show; a null here leaves
            // the badges untouched.
            CharacterStaticModel template = _gameStaticModel.GetCharacter(prize.TemplateId) as CharacterStaticModel;

            if (template == null)
            {
                return;
            }

            Character ownedByPlayer = null;

            // Every owned character is scanned and each match overwrites the previous one, so with
            // duplicates the last copy wins. A match that is not the zombies Character type sets
            // the result back to null.
            foreach (zaltanix.core.model.character.Character c in _charactersWarehouse)
            {
                if (c == null)
                {
                    continue;
                }

                if (c.Template.id != template.id)
                {
                    continue;
                }

                ownedByPlayer = c as Character;
            }

            // When no owned copy is found, both badge objects and the animator flag keep whatever
            // state they had before.
            if (ownedByPlayer == null)
            {
                return;
            }

            bool isUpgradable = _characterSystem.CanLevelUp(ownedByPlayer.Id);

            // New takes priority over upgradable, so a newly obtained character shows only the new
            // badge even if it could level up. In each branch the IsUpgradable animator flag
            // matches whether the upgradable area is active.
            if (prize.IsNew)
            {
                _newArea.SetActive(true);
                _upgradableArea.SetActive(false);
                Animator.SetBool("IsUpgradable", false);
            }
            else if (isUpgradable)
            {
                _newArea.SetActive(false);
                _upgradableArea.SetActive(true);
                Animator.SetBool("IsUpgradable", true);
            }
            else
            {
                _newArea.SetActive(false);
                _upgradableArea.SetActive(false);
                Animator.SetBool("IsUpgradable", false);
            }
        }

        private void RefreshAmount(CharacterGachaPrizeModel prize)
        {
            _amountLabel.text = "x" + prize.AmountDelta.ToDotSeparated();
            // This is the point where the key set in RefreshName becomes visible text.
            _nameLabel.Localize();
        }

        private Color SelectColor(CharacterStaticModel template)
        {
            // The enum member's name is the key into the color library, so each rarity needs an
            // entry under its name. An int with no named member would produce its digits as the
            // key instead.
            ERarity rarity = (ERarity) template.rarity;
            Color color = _colorLibrary.GetAssociatedColor(rarity.ToString());
            return color;
        }

        protected override void PreReveal()
        {
            UpdateView(Model);
        }
    }
}
