/*
 * Drives the plunder results menu. On show it records the stored materials, the warehouse capacity
 * and the amount left to plunder. Each Plunder call then moves an amount from the available pool
 * into the stored total. Both are animated with DOTween, but the private counters change at once,
 * so later calls clamp against the true totals.
 */
using DG.Tweening;
using DoozyUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Zaltanix.Core.Common;
using Zaltanix.Core.Game.Audio;
using Zaltanix.Zombies.Controllers.Resources;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Zombies.Systems;
using zaltanix.buildings;
using zaltanix.corebase.user;
using Zaltanix.Zombies.Views.Rooms;

namespace Zaltanix.Zombies.UI.Menus.Plunder {
    public class PlunderMenu : Menu {
        public int AvailableToPlunderAmount { get; set; }
        public RoomView LastPlunderedRoom { get; set; }

        [SerializeField] private Slider _plunderedProgressBar;
        [SerializeField] private TextMeshProUGUI _plunderedAmountLabel;
        [SerializeField] private TextMeshProUGUI _availableAmountLabel;

        [Inject] private BuildingsController _buildingsController;
        [Inject] private UserController _userController;
        [Inject] private OneShotFXSystem _oneShotFxSystem;
        [Inject] private AudioSystem _audioSystem;
        [Inject] private ResourcesController _resourcesController;

        private int _currentPlundered;
        private int _currentAvailable;
        private int _maxCapacity;
        private int _initialAmount;

        /// <summary>
        /// The request is clamped first to what is left and then to the warehouse's free space.
        /// Example: 800 stored, 1000 capacity, nothing plundered yet, 500 available and a request
        /// of 300. Free space is 200, so 200 moves: the available label runs from 500 to 300 and
        /// the bar runs from 800 to 1000 (progress 1.0).
        /// </summary>
        public void Plunder(int amount, float animationDuration = 1f) {
            if (amount > _currentAvailable) {
                amount = _currentAvailable;
            }

            var amountToBeInWarehouse = _initialAmount + _currentPlundered;
            var warehouseFreeSpace = _maxCapacity - amountToBeInWarehouse;
            if (amount > warehouseFreeSpace) {
                amount = warehouseFreeSpace;
            }

            var sequence = DOTween.Sequence();
            
            // This tween is not added to the sequence, so the available count starts falling at
            // once rather than after the interval.
            RefreshProgress(_currentAvailable, _currentAvailable - amount, _availableAmountLabel, animationDuration);

            if (LastPlunderedRoom != null) {
                // The room's world position goes through the main camera to screen space and then
                // back out through the UI camera, so the collect effect appears over the room.
                var cameraCoreGame = UIManager.GetUICamera;
                var cameraZombies = Camera.main;
                _resourcesController.ShowCollectFX("materials", cameraCoreGame.ScreenToWorldPoint(cameraZombies.WorldToScreenPoint(LastPlunderedRoom.transform.position)));
            }
            sequence.AppendInterval(1f);
            sequence.AppendCallback(() => _audioSystem.Play("UI-CountMaterials"));

            // This runs after the one-second pause and the counting sound.
            sequence.Append(RefreshProgress(_initialAmount + _currentPlundered, _initialAmount + _currentPlundered + amount, _maxCapacity, _plunderedAmountLabel, _plunderedProgressBar, animationDuration));

            sequence.Play();

            _currentPlundered += amount;
            _currentAvailable -= amount;
        }

        /// <summary>
        /// Tweens an int by writing into the captured parameter. Each step rewrites the label with
        /// dot separators and, if a slider is given, sets it to current divided by maxAmount.
        /// </summary>
        private Tween RefreshProgress(int current, int amount, int maxAmount, TextMeshProUGUI amountLabel, Slider slider, float animationDuration = 1f) {
            return DOTween.To(
                () => current,
                x => {
                    current = x;
                    amountLabel.text = current.ToDotSeparated();

                    if (slider != null) {
                        var progress = (float) current / maxAmount;
                        slider.value = progress;
                    }
                },
                amount,
                animationDuration
            );
        }

        private Tween RefreshProgress(int current, int amount, TextMeshProUGUI label, float animationDuration = 1f) {
            return DOTween.To(
                () => current,
                x => {
                    current = x;
                    label.text = current.ToDotSeparated();
                },
                amount,
                animationDuration
            );
        }

        protected override void ShowMenu() {
            LastPlunderedRoom = null;
            _currentPlundered = 0;
            // AvailableToPlunderAmount is read only here, so it must be set before the menu is
            // shown.
            _currentAvailable = AvailableToPlunderAmount;
            _maxCapacity = _buildingsController.CalculateMaxCapacity("materials");
            _initialAmount = _userController.GetResourceAmount("materials");
            // Zero-length tweens set the starting values for the stored total, the bar and the
            // available label.
            RefreshProgress(0, _initialAmount, _maxCapacity, _plunderedAmountLabel, _plunderedProgressBar, 0f);
            RefreshProgress(0, _currentAvailable, _availableAmountLabel, 0f);
        }

        protected override void InitializeMenu() {}

        protected override void HideMenu() {}

        protected override void CleanMenu() {}
    }
}
