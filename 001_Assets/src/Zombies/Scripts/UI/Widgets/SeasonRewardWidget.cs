/*
 * Displays one season reward as a card that is styled by tier and can be highlighted. Show gathers
 * the child colorables and initializables, initializes each one, and points the title and
 * description labels at keys built from the reward id. SetPosition then picks a TierSetup by index
 * to set the card's color, box, icon, particles and icon scale. It paints the colorables gathered
 * in Show, so it has to come after Show. Select and Deselect toggle the selection area and, when
 * flashing is enabled, start or kill one looping color tween per colorable; Clean stops them by
 * deselecting.
 */
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Base.Model.Seasons;
using Zaltanix.Core.Game.Utils;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Utils;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Utils.Behaviours.Rooms;
using Zaltanix.Zombies.Utils.Localization;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using IInitializable = Zaltanix.Zombies.Utils.Behaviours.IInitializable;

namespace Zaltanix.Assets.Zaltanix.Zombies.UI.Widgets {

	public class SeasonRewardWidget : View<ISeasonReward>, ISelectable {
		#region Fields
		[SerializeField]
		private Image _icon;
		[SerializeField]
		private ParticleSystem _particleSystem;
		[SerializeField]
		private LocalizedLabel _titleLabel;
		[SerializeField]
		private LocalizedLabel _descriptionLabel;
		[SerializeField]
		private Image _boxImage;
		[SerializeField]
		private GameObject _selectionArea;
		[Header("Parameters")]
		[SerializeField]
		private bool _flashingSelection;
		[SerializeField]
		private float _flashColorMultiplier = 1f;
		[SerializeField]
		private float _flashDuration = 2f;
		[SerializeField]
		private float _arrowMovement = 12f;
		/// <summary>
		/// Indexed by position; any position past the end reuses the last entry.
		/// </summary>
		[SerializeField]
		private TierSetup[] _tierSetups;
		[Inject]
		private IColorLibrary _colorLibrary;
		[Inject]
		private IAssetProvider _assetProvider;
		#endregion

		#region Private fields
		private IColorable[] _colorables;
		/// <summary>
		/// One tween per entry in _colorables, at the same index; allocated on the first flashing
		/// Select.
		/// </summary>
		private Tween[] _selectionTweens;
		#endregion

		#region Properties
		public int Position { get; private set; }
		#endregion

		#region Inherited methods
		protected override void Show(ISeasonReward model) {
			// Collected again on every Show so that later SetPosition and Select calls act on the
			// current children.
			_colorables = GetComponentsInChildren<IColorable>();
			var initializables = GetComponentsInChildren<IInitializable>();
			foreach(IInitializable item in initializables) {
				item.Initialize();
			}

			// An id of "gold" yields the key "GOLD_TITLE"; the description key follows the same
			// pattern.
			_titleLabel.key = model.Id.ToUpper() + "_TITLE";
			_descriptionLabel.key = model.Id.ToUpper() + "_DESCRIPTION";

			_titleLabel.Localize();
			_descriptionLabel.Localize();
		}

		public override void Clean() {
			this.Deselect();
			base.Clean();
		}
		#endregion

		#region Public methods
		public void SetPosition(int position) {
			Position = position;
			// Position keeps the raw value while the index is clamped: with three setups, position
			// 5 stores 5 but uses setup 2.
			if (position >= _tierSetups.Length) {
				position = _tierSetups.Length - 1;
			}

			TierSetup tierSetup = _tierSetups[position];
			foreach(IColorable colorable in _colorables) {
				colorable.Paint(tierSetup.color);
			}
			_boxImage.sprite = _assetProvider.ProvideResourceByName<Sprite>(tierSetup.boxName, cleanType: CleanType.None);
			_icon.sprite = tierSetup.icon;
			if (tierSetup.showParticles) {
				_particleSystem.Play();
			} else {
				// Stop(false) leaves child particle systems alone and, with the default stop
				// behaviour, lets particles already emitted finish.
				_particleSystem.Stop(false);
			}

			_icon.transform.localScale = Vector3.one * tierSetup.sizeMultiplier;
		}
		#endregion

		#region ISelectable Implementation

		public bool IsSelected { get; private set; }

		public void Select() {
			// Repeated Select calls return here, so tweens are not stacked on a widget that is
			// already selected.
			if (IsSelected) {
				return;
			}

			IsSelected = true;
			_selectionArea.gameObject.SetActive(true);

            if (_flashingSelection) {
                if (_selectionTweens == null) {
                    _selectionTweens = new Tween[_colorables.Length];
                }

                //Stop all current tweens for this gameobject:
                foreach (Tween tween in _selectionTweens) {
                    if (tween == null)
                        continue;
                    // Kill(true) asks DOTween to complete the tween before removing it.
                    if (tween.IsPlaying()) {
                        tween.Kill(true);
                    }
                }

                for (int i = 0; i < _colorables.Length; i++) {
                    IColorable colorable = _colorables[i];
                    // Each iteration declares its own color variable, so each tween's getter and
                    // setter work on a separate captured value that starts at the colorable's
                    // current color.
                    Color color = colorable.CurrentColor;
                    // Color times float scales all four channels, alpha included: with a
                    // multiplier of 1.5, (0.4, 0.4, 0.4, 1) flashes toward (0.6, 0.6, 0.6, 1.5).
                    Color flashColor = colorable.CurrentColor * _flashColorMultiplier;

                    // SetLoops(-1, Yoyo) repeats without end, easing to the flash color over
                    // _flashDuration seconds and back, until Deselect or a later Select kills it.
                    Tween yoyoTween = DOTween.To(() => {
                        return color;
                    }, x => {
                        color = x;
                        colorable.Paint(color);
                    }, flashColor, _flashDuration)
                        .SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);

                    _selectionTweens[i] = yoyoTween;
                }
            }
        }

        public void Deselect() {
			if (!IsSelected) {
				return;
			}

			IsSelected = false;
			_selectionArea.gameObject.SetActive(false);

            if (_flashingSelection) {
                // Kills the tweens started by Select, asking each to complete first.
                foreach (Tween tween in _selectionTweens) {
                    tween.Kill(true);
                }
            }
        }
		#endregion

		/// <summary>
		/// Per-position look of the card: paint color, resource name of the box sprite, icon,
		/// whether particles play, and icon scale.
		/// </summary>
		[System.Serializable]
		public class TierSetup {
			public Color color;
			public string boxName;
			public Sprite icon;
			public bool showParticles;
			public float sizeMultiplier = 1f;
		}
	}
}
