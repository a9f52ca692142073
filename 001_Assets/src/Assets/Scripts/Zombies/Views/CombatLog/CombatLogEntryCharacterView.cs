/*
 * Fills one combat log row for a character: a portrait loaded by icon name, the localized name,
 * the one-based level, and the character's rarity colour painted on every IColorable child.
 */
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.UI.Widgets;
using Zaltanix.Zombies.Utils.Behaviours;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using static Zaltanix.Zombies.Utils.Localization.LocalizationSystem;
using IInitializable = Zaltanix.Zombies.Utils.Behaviours.IInitializable;

namespace Zaltanix.Zombies.Views.CombatLog
{
    public class CombatLogEntryCharacterView : View<Character>
    {
        [Inject] private IAssetProvider _assetProvider = null;

        [SerializeField] private TextMeshProUGUI _levelLabel = null;
        [SerializeField] private TextMeshProUGUI _nameLabel = null;
        [SerializeField] private Image _characterImage = null;

        /// <summary>
        /// Found on the first Show and reused afterwards, so children added later are not painted.
        /// </summary>
        private IColorable[] _colorables = null;

        protected override void Show(Character model)
        {
            if(_colorables == null)
            {
                _colorables = GetComponentsInChildren<IColorable>();
            }

            // Unlike the colorables, these are searched for again and initialized on every Show,
            // before the new data is written.
            IInitializable[] initializables = GetComponentsInChildren<IInitializable>();

            for (int i = 0; i < initializables.Length; i++)
            {
                IInitializable initializable = initializables[i];
                initializable.Initialize();
            }

            string iconPath = string.Concat("Zaltanix/Zombies/Sprites/Characters/", model.Icon);

            _characterImage.sprite = _assetProvider.ProvideResourceByName<Sprite>(iconPath);
            _nameLabel.text = Localize(model.Name, ECategory.Characters);
            _levelLabel.text = (model.Level + 1).ToString();

            for (int i = 0; i < _colorables.Length; i++)
            {
                IColorable colorable = _colorables[i];
                // Every child gets the same colour, computed inside the loop once per colorable.
                UnityEngine.Color color = Character.GetRarityColor(model.GameRarity);
                colorable.Paint(color);
            }
        }
    }
}
