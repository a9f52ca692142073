/*
 * Shows one line of dialog in a popup, with an optional speaker name tinted by that character's
 * rarity. If the popup is already open, a new line replays a short scale pulse on the container:
 * up to 1.2 and back to 1, each step taking 0.15 seconds. If it is closed, the menu is initialized
 * and shown instead. Stop kills any running pulse, and HideMenu calls it so no pulse outlives the
 * popup.
 */
namespace Zaltanix.Zombies.UI.Menus
{
	using Zaltanix.Core.Game.Audio;
	using Zaltanix.Zombies.Model.Characters;
	using Zaltanix.Zombies.Utils.Behaviours;
	using Zaltanix.Zombies.Utils.Localization;
	using DG.Tweening;
	using TMPro;
	using UnityEngine;
	using UnityEngine.UI;

	public class DialogMenu : Menu
	{
		[SerializeField] private RectTransform  _dialogContainer = null;
		[SerializeField] private TextMeshProUGUI _characterNameLabel = null;
		[SerializeField] private TextMeshProUGUI _dialogLabel = null;

		private CharacterStaticModel _characterStaticModel = null;
		private Sequence _currentSequence = null;

		public void ShowDialog(CharacterStaticModel newCharacterStaticModel, string dialog)
		{
			// A null character leaves the previous name and colour in place, so following lines
			// keep the last speaker.
			if(newCharacterStaticModel != null)
			{
				_characterStaticModel = newCharacterStaticModel;
				_characterNameLabel.text = LocalizationSystem.Localize(_characterStaticModel.name, LocalizationSystem.ECategory.Characters);
				Zombies.Utils.Behaviours.ERarity rarity = (Zombies.Utils.Behaviours.ERarity)_characterStaticModel.rarity;
				_characterNameLabel.color = Character.GetRarityColor(rarity);
			}
			_dialogLabel.text = dialog;

			// Any running pulse is killed first, so two sequences never scale the container at
			// once.
			Stop();

			if(IsVisible)
			{
				_currentSequence = DOTween.Sequence();
				_currentSequence.Append(_dialogContainer.DOScale(1.2f, 0.15f));
				_currentSequence.Append(_dialogContainer.DOScale(1f, 0.15f));
				// Runs on unscaled time, so the pulse still plays while the game time scale is
				// zero.
				_currentSequence.SetUpdate(true);
				_currentSequence.Play();
			}
			else
			{
				Initialize();
				Show(false);
			}

			un.Play("UI-DialogWidget", AudioSystem.ECategory.UI);
		}

		public void Stop()
		{
			if (_currentSequence != null)
			{
				_currentSequence.Kill();
				_currentSequence = null;
			}
		}

		protected override void InitializeMenu() {}

		protected override void CleanMenu() {}

		protected override void ShowMenu() {}

		protected override void HideMenu()
		{
			Stop();
		}
	}
}
