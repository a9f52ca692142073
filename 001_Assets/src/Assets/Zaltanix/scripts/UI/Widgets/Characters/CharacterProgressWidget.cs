/*
 * Shows a character's fragment progress and an upgrade button that can level the character up.
 * Initialize runs once and sets up child widgets. Show fills the bar from owned fragments against
 * FragmentsRequired, hides the button at max level, and wires the button to BuyUpgrade. BuyUpgrade
 * checks fragments, then asks ResourcesController to check the price, and on success calls
 * LevelUp. LevelUp asks CharacterSystem to level the character, then plays a timed sequence that
 * fills the bar, empties it and sets the new requirement. Callers learn about waiting,
 * confirmation and cancellation through the three OnUpgrade registration methods.
 */
using Zaltanix.Core.Game.Audio;
using Zaltanix.Core.Game.Model.Items;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Controllers.Resources;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Systems;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Utils.Localization;
using DG.Tweening;
using DoozyUI;
using System;
using UnityEngine;
using Zenject;
using IInitializable = Zaltanix.Zombies.Utils.Behaviours.IInitializable;

namespace Zaltanix.Zombies.UI.Widgets.Characters
{
    public class CharacterProgressWidget : View <Character>, Zaltanix.Zombies.Utils.Behaviours.IInitializable
    {
        [Header("Parameters")]
        [SerializeField] private string _soundOnLevelUp;
        [Header("References")]
        [SerializeField] private ProgressBar _progressBar;
        [SerializeField] private ConfirmablePriceButton _upgradeButton;
        [Inject] private ItemSystem _itemSystem;
        [Inject] private CharacterSystem _characterSystem;
        [Inject] private ResourcesController _resources;
        [Inject] private AudioSystem _audioSystem;

        /// <summary>
        /// Each setter stores one callback and a later call replaces it. They may be null and are
        /// checked before every call.
        /// </summary>
        private Action _onUpgradeWaitingAction;
        private Action _onUpgradeConfirmedAction;
        private Action _onUpgradeCanceledAction;
        /// <summary>
        /// Collected from all children in Initialize, which then initializes each one.
        /// </summary>
        private IColorable[] _colorables;

        public bool IsInitialized { get; private set; }

        /// <summary>
        /// The IsInitialized flag makes later calls do nothing, so child widgets are initialized
        /// once.
        /// </summary>
        public void Initialize()
        {
            if (IsInitialized) return;
            IsInitialized = true;
            _progressBar.Initialize();
            _upgradeButton.Initialize();
            _colorables = GetComponentsInChildren<IColorable>();

            foreach (var colorable in _colorables)
            {
                colorable.Initialize();
            }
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
            // The button is hidden once Level reaches or passes MaxLevel.
            bool isMaxLevel = model.Level >= model.MaxLevel;

            if (isMaxLevel)
            {
                _upgradeButton.gameObject.SetActive(false);
            }
            else
            {
                _upgradeButton.gameObject.SetActive(true);
            }

            int currentFragments = _itemSystem.CalculateFragmentsQuantity(model);
            int requiredFragments = model.FragmentsRequired;

            _progressBar.Set(currentFragments, requiredFragments, false);

            // BuyUpgrade is passed as an action, together with two lambdas that forward to the
            // waiting and canceled callbacks when those are set.
            _upgradeButton.ShowResourceCost(model.ResourcesRequired, model.ResourcesTypeRequired, "UI_IMPROVE", BuyUpgrade, () =>
            {
                if (_onUpgradeWaitingAction != null) _onUpgradeWaitingAction();
            },
            () =>
            {
                if (_onUpgradeCanceledAction != null) _onUpgradeCanceledAction();
            });
        }

        private void BuyUpgrade()
        {
            var fragmentsQuantity = _itemSystem.CalculateFragmentsQuantity(Model);
            var fragmentsRequired = Model.FragmentsRequired;

            // With too few fragments it only notifies and reports a cancel. The message is
            // formatted with VisualLevel + 1, so VisualLevel 3 shows 4.
            if (fragmentsQuantity < fragmentsRequired)
            {
                var name = Model.Template.name.Localize(LocalizationSystem.ECategory.Characters);
                var message = "CH_NO_FRAGMENTS".Localize(LocalizationSystem.ECategory.Characters);
                message = string.Format(message, Model.VisualLevel + 1);

                DoozyUI.UIManager.ShowNotification("Notification-Zombies", 3.5f, false, message, message);

                if (_onUpgradeCanceledAction != null) _onUpgradeCanceledAction();
            }
            else
            {
                // On success the button is hidden during the animation. The confirmed callback
                // fires right after LevelUp returns, before the sequence has played.
                _resources.CheckResource(Model.ResourcesTypeRequired, Model.ResourcesRequired, () =>
                {
                    _upgradeButton.gameObject.SetActive(false);

                    LevelUp(() =>
                    {
                        UpdateView(Model);

                        // The button comes back only if the new level is still below MaxLevel.
                        _upgradeButton.gameObject.SetActive(Model.Level < Model.MaxLevel);
                    });

                    if (_onUpgradeConfirmedAction != null) _onUpgradeConfirmedAction();
                },
                () =>
                {
                    if (_onUpgradeCanceledAction != null) _onUpgradeCanceledAction();
                },
                1);
            }
        }

        /// <summary>
        /// If CharacterSystem reports no level increase, no sequence is built and onFinish is never
        /// called.
        /// </summary>
        public void LevelUp(Action onFinish = null)
        {
            // Read before leveling so the first step fills the bar to the old requirement; the new
            // one is read later in the sequence.
            var requiredFragments = Model.FragmentsRequired;

            bool levelIncresed = _characterSystem.LevelUp(Model.Id);

            if (levelIncresed)
            {
                var sequence = DOTween.Sequence();

                if (!string.IsNullOrEmpty(_soundOnLevelUp))
                {
                    sequence.AppendCallback(() =>
                    {
                        _audioSystem.Play(_soundOnLevelUp, AudioSystem.ECategory.UI);
                    });
                }

                sequence.AppendCallback(() =>
                {
                    // Fills the bar to the old maximum, waits 0.5 s, animates it to zero, then
                    // waits 1.5 s before applying the new requirement.
                    _progressBar.Set(requiredFragments, requiredFragments, false);
                });

                sequence.AppendInterval(0.5f);

                sequence.AppendCallback(() =>
                {
                    _progressBar.SetCurrent(0, true);
                });

                sequence.AppendInterval(1.5f);

                sequence.AppendCallback(() =>
                {
                    _progressBar.SetMaximum(Model.FragmentsRequired, false);
                });

                // Read at build time, right after the level-up, not when the callback runs.
                var current = _itemSystem.CalculateFragmentsQuantity(Model);

                sequence.AppendCallback(() =>
                {
                    _progressBar.SetCurrent(current, false);
                });

                if (onFinish != null) sequence.AppendCallback(() =>
                {
                    onFinish();
                });

                sequence.Play();
            }
        }

        /// <summary>
        /// Works from a template alone. It cleans the view, hides the upgrade button and uses entry
        /// 1 of level_up_quantity as the bar maximum.
        /// </summary>
        public void UpdateView(CharacterStaticModel characterTemplate)
        {
            Clean();

            _upgradeButton.gameObject.SetActive(false);

            var currentFragments = _itemSystem.CalculateFragmentsQuantity(characterTemplate);
            var requiredFragments = characterTemplate.level_up_quantity[1];

            _progressBar.Set(currentFragments, requiredFragments, false);
        }
    }
}
