/*
 * Presents one gacha prize of character fragments as a menu. SetGachaPrize must be called before
 * the menu is shown, because ShowMenu reads the stored prize at once. ShowMenu finds the character
 * template whose level-up item matches the prize, fills in name, rarity, quantity and portrait,
 * and checks whether the local player already owns that character. It tints the background and
 * plays a cue chosen by rarity. It also animates the progress bar and the fragment counter from
 * the previous amount to the new one, each after its own delay. HideMenu completes and kills every
 * sequence and resets the background to white.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Zenject;
using DoozyUI;
using Zaltanix.Zombies.Model.Characters;
using DG.Tweening;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Zombies.Utils.Data;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Utils;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Utils.Localization;
using Zaltanix.Game;
using zaltanix.core.model.character;
using zaltanix.coreserver.calls.gachas;
using Zaltanix.Core.Game.Audio;
using Zaltanix.Zombies.Utils.Behaviours.Pool;
using Zaltanix.Core.Game.Model.Items;
using Zaltanix.Core.Game.Base.Model.Items;
using System.Linq;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Zombies.UI.Menus;
using Character = Zaltanix.Zombies.Model.Characters.Character;
using CharacterStaticModel = Zaltanix.Zombies.Model.Characters.CharacterStaticModel;
using CharacterDynamicModel = Zaltanix.Zombies.Model.Characters.CharacterDynamicModel;

namespace Zaltanix.Zombies.UI.Widgets
{
    public class CharacterPrizeWidget : Menu
    {
        [Header("Parameters")]
        public Color commonColor;
        public Color rareColor;
        public Color epicColor;
        public Color legendaryColor;
        /// <summary>
        /// The inspector limits both delays to 0–2 seconds; they are used as intervals before the
        /// bar and counter tweens start.
        /// </summary>
        [Range(0, 2)]
        public float delayProgressBar;
        [Range(0, 2)]
        public float delayFragments;

        [Header("References")]
        public TextMeshProUGUI _nameLabel;
        public TextMeshProUGUI _rarityLabel;
        public TextMeshProUGUI _quantityLabel;
        public Image _portrait;
        public Slider progressBar;
        public TextMeshProUGUI currentFragmentsLabel;
        public TextMeshProUGUI maxFragmentsLabel;
        public Image backgroundImage;
        public DoozyUI.UIElement levelUpMessage;
        public DoozyUI.UIElement unlockedMessage;

        [Inject] private GameStaticModel _gameStaticModel;
        [Inject(Id = "localplayer")] private GameDynamicModel _gameDynamicModel;
        [Inject] private IWarehouse<zaltanix.core.model.character.Character> _characterWarehouse;
        [Inject] private IAssetProvider _assetProvider;
        [Inject] private IconManager _iconManager;
        [Inject] private AudioSystem _audioSystem;

        /// <summary>
        /// Assigned only through SetGachaPrize and dereferenced without a null check in ShowMenu.
        /// </summary>
        private GachaPrizesModel _prize;

        private Sequence _backgroundSequence;
        private Sequence _progressBarSequence;
        private Sequence _currentFragmentsSequence;
        private Sequence _maxFragmentsSequence;

        public void SetGachaPrize(GachaPrizesModel prize)
        {
            _prize = prize;
        }

        protected override void ShowMenu()
        {
            gameObject.SetActive(true);
            unlockedMessage.Hide(true);
            levelUpMessage.Hide(true);

            // The prize's json field holds the item id that is compared with each template's
            // level_up_item.
            var itemId = _prize.json;
            CharacterStaticModel characterModel = null;

            // Stops at the first template whose level_up_item equals itemId. If none matches,
            // characterModel keeps the last template visited, or null if there are none.
            foreach (var entry in _gameStaticModel.characters)
            {
                characterModel = entry.Value;
                if (characterModel.level_up_item == itemId) break;
            }

            _nameLabel.text = characterModel.name.Localize(LocalizationSystem.ECategory.Characters);

            var rarity = (ERarity)characterModel.rarity;

            var rarityColor = Character.GetRarityColor(rarity);

            _rarityLabel.color = rarityColor;
            // Builds the key from the enum name, so ERarity.Epic becomes "CH_RARITY_Epic".
            var rarityName = ("CH_RARITY_" + rarity).Localize(LocalizationSystem.ECategory.Characters);
            // The localized UI string is used as a format string, with the rarity name as argument
            // {0}.
            _rarityLabel.text = string.Format("UI_CHARACTER_PRIZE_WIDGET_RARITY".Localize(LocalizationSystem.ECategory.UI), rarityName);

            _quantityLabel.text = "x" + _prize.value.ToDotSeparated();

            _portrait.sprite = _assetProvider.ProvideResourceByName<Sprite>("Zaltanix/Zombies/Sprites/Characters/" + characterModel.icon);

            CharacterDynamicModel hasCharacter = null;
            var characters = _gameDynamicModel.Characters;

            // Picks the first owned character built from this template; hasCharacter stays null if
            // the player doesn't own one.
            foreach (var characterId in characters)
            {
                var character = _gameDynamicModel.GetCharacter(characterId);
                if (character.templateId != characterModel.id) continue;

                hasCharacter = character;
                break;
            }

            _backgroundSequence = DOTween.Sequence();
            string backgroundSoundCue;

            Color backgroundColor = Color.white;
            // Rarities outside the four cases get an empty cue and keep a white target colour.
            switch (rarity)
            {
                case ERarity.Common:
                    backgroundSoundCue = "ui_common_card";
                    backgroundColor = commonColor;
                    break;
                case ERarity.Rare:
                    backgroundSoundCue = "ui_rare_card";
                    backgroundColor = rareColor;
                    break;
                case ERarity.Epic:
                    backgroundSoundCue = "ui_epic_card";
                    backgroundColor = epicColor;
                    break;
                case ERarity.Legendary:
                    backgroundSoundCue = "ui_legendary_card";
                    backgroundColor = legendaryColor;
                    break;
                default:
                    backgroundSoundCue = string.Empty;
                    break;
            }
            _audioSystem.Play(backgroundSoundCue, AudioSystem.ECategory.VFX);
            // The background fades to the rarity colour over 0.2 seconds.
            _backgroundSequence.Append(backgroundImage.DOColor(backgroundColor, 0.2f));
            _backgroundSequence.Play();

            Character character2 = null;
            if (hasCharacter != null)
            {
                character2 = _characterWarehouse.Find(hasCharacter.id) as Character;
            }

            int currentValue;
            int newValue;
            int requiredValue;
            int prevLevel;
            int newLevel;
            // For an unowned character, the target is the prize value and the requirement is
            // level_up_quantity[0]. For an owned one, the target is the current inventory quantity
            // of the level-up item and the requirement comes from the warehouse Character's
            // FragmentsRequired.
            if (hasCharacter == null)
            {
                currentValue = _prize.previous_value;
                newValue = _prize.value;
                requiredValue = characterModel.level_up_quantity[0];
                prevLevel = _prize.character_previous_level;
                newLevel = 0;
            }
            else
            {
                currentValue = _prize.previous_value;
                newValue = _gameDynamicModel.GetItemQuantity(characterModel.level_up_item);
                // character2 is null here if the warehouse entry isn't a Character.
                requiredValue = character2.FragmentsRequired;
                prevLevel = _prize.character_previous_level;
                newLevel = hasCharacter.level;
            }

            Debug.Log("Fragments for character (" + prevLevel + "->" + newLevel + " ) " + characterModel.id + ". Current: " + currentValue + " New: " + newValue + " ToNextLevel: " + requiredValue);

            currentFragmentsLabel.text = currentValue.ToDotSeparated();
            maxFragmentsLabel.text = requiredValue.ToDotSeparated();

            // The cast makes this a float division. With current 10, new 30 and required 40, the
            // bar starts at 0.25 and tweens to 0.75. A zero requirement gives Infinity or NaN
            // rather than throwing.
            progressBar.value = (float)currentValue / requiredValue;

            var progressBarValue = (float)newValue / requiredValue;

            // A local copy that the tween's getter and setter close over, so the counter moves
            // without touching currentValue.
            var current = currentValue;
            _progressBarSequence = DOTween.Sequence();

            _progressBarSequence.AppendInterval(delayProgressBar);
            _progressBarSequence.Append(progressBar.DOValue(progressBarValue, 1.0f));
            _progressBarSequence.Play();

            _currentFragmentsSequence = DOTween.Sequence();

            _currentFragmentsSequence.AppendInterval(delayFragments);
            // DOTween drives an int here, so the setter can run several frames with the same
            // value. The sound plays only when the integer changes, which means at most 20 plays
            // when counting from 10 to 30.
            _currentFragmentsSequence.Append(DOTween.To(() => current, (x) =>
            {
                var changedValue = current != x;
                current = x;
                currentFragmentsLabel.text = current.ToDotSeparated();

                if (changedValue)
                {
                    var volume = 1.0f;
                    _audioSystem.Play("UI-CountPoints", AudioSystem.ECategory.UI, volume);
                }
            }, newValue, 1.0f));

            _currentFragmentsSequence.Play();
        }

        protected override void HideMenu()
        {
            // Completing the image's own tweens first keeps them from overwriting the reset to
            // white afterwards.
            backgroundImage.DOKill(true);
            backgroundImage.color = Color.white;

            // Sequences are null until ShowMenu first runs. Kill(true) completes each one before
            // killing it.
            _backgroundSequence?.Kill(true);
            _progressBarSequence?.Kill(true);
            _currentFragmentsSequence?.Kill(true);
            _maxFragmentsSequence?.Kill(true);
        }

        protected override void InitializeMenu()
        {

        }

        protected override void CleanMenu()
        {
            
        }
    }
}
