/*
 * Shows one horde event character card. It displays either a specific character, with portrait and
 * localized name, or a random character of a given rarity, with the random-character text and a
 * rarity name key. SetCharacter or SetRandomCharacter must store the data before InitializeWidget
 * runs, because that method reads the stored model and rarity to pick the branch and the colors.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using TMPro;

using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Utils;
using Zaltanix.Zombies.UI.Widgets;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Utils.Data;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Utils.Localization;

using Zaltanix.Zombies.Model.Bundles;
using Zaltanix.Zombies.Views.Characters;


namespace Zaltanix.Zombies.UI.Menus.HordeEvent
{
	public class HordeEventCharacterWidget : Widget
	{
		[SerializeField]
		Image _background;

		[SerializeField]
		Image _portrait;

		[SerializeField]
		Image _nameBackground;

		[SerializeField]
		LocalizedLabel _name;

		[SerializeField]
		TextMeshProUGUI _randomCharacter;

		#region Dependency Injection Management

		[Inject]
		IconManager _iconManager;

		[Inject]
		IAssetProvider _assetProvider;

		[Inject]
		IColorLibrary _colorLibrary;

		CharacterStaticModel _characterStaticModel;

		ERarity _rarity;

		IColorable[] _colorables;
		#endregion

		protected override void CleanWidget()
		{
		}

		protected override void InitializeWidget()
		{
			// Every IColorable child, including inactive ones, is initialized here and later
			// painted with the library color looked up by the rarity's enum name.
			_colorables = GetComponentsInChildren<IColorable>(true);
			foreach(IColorable colorable in _colorables)
			{
				colorable.Initialize();
			}

			_background.color = (Color)_colorLibrary.GetAssociatedColor(_rarity.ToString());

			// A null static model means random mode. In this branch the background ends up white,
			// after the rarity color has been applied to it.
			if(_characterStaticModel == null)
			{
				_portrait.gameObject.SetActive(false);
				_randomCharacter.gameObject.SetActive(true);

				var color = Character.GetRarityColor(this._rarity);
				_background.color = color;
				_randomCharacter.color = color;
				// The name key is CH_RARITY_ followed by the rarity's enum name.
				_name.key = "CH_RARITY_" + _rarity.ToString();

				_background.color = Color.white;
			}
			else
			{
				string portraitPath = "Zaltanix/Zombies/Sprites/Characters/" + _characterStaticModel.icon;
				_portrait.sprite = _assetProvider.ProvideResourceByName<Sprite>(portraitPath);
				_portrait.gameObject.SetActive(true);
				_randomCharacter.gameObject.SetActive(false);
				_name.key = _characterStaticModel.name;

				_background.color = Character.GetRarityColor(this._rarity);
			}
			_nameBackground.color = Character.GetRarityColor(this._rarity);

			_name.category = LocalizationSystem.ECategory.Characters;
			_name.Localize();

			var lightColor = _colorLibrary.GetAssociatedColor(_rarity.ToString());
			foreach(IColorable colorable in _colorables)
			{
				colorable.Paint(lightColor);
			}
		}

		public void SetCharacter(CharacterStaticModel character)
		{
			// A null character is ignored, which leaves any earlier model and rarity in place.
			// Otherwise the rarity is cast from the model's numeric rarity.
			if (character == null)
			{
				return;
			}
			_characterStaticModel = character;
			_rarity = (ERarity)character.rarity;
		}

        public void SetRandomCharacter(string rarity)
        {
            // Parses an ERarity name without regard to case. Enum.Parse throws ArgumentException
            // for a name that matches no member.
            _rarity = (ERarity)System.Enum.Parse(typeof(ERarity), rarity, true);
        }
    }
}
