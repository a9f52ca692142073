/*
 * Shows a resource's amount, its icon and how full storage is compared with building capacity, and
 * keeps these up to date through a subscription to the user's resource changes. Show sets the
 * label, icon and bar, subscribes, and then calls RefreshValue. Each change plays the particles
 * and tweens the label and bar from the last shown value over tweenDuration. Clean ends the
 * subscription.
 */
using zaltanix.buildings;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Zombies.Model.Resources;
using Zaltanix.Zombies.Utils.Data;
using Zaltanix.Frameworks.MVC;
using zaltanix.corebase.user;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.Zombies.Views.Resources
{
    public class ResourceView : View<Resource>
    {
        public TextMeshProUGUI amountLabel;
        public Image iconImage;
        public Slider progressBar;
        public ParticleSystem particles;
        public Image productionIcon;
        public TextMeshProUGUI productionLabel;

        [Header("Parameters")]
        public float tweenDuration;

        [Inject] private UserController _userController;
        [Inject] private IconManager _iconManager;
        [Inject] private BuildingsController _buildingsController;

        /// <summary>
        /// The handle returned by SubscribeLocal, kept so Clean can unsubscribe.
        /// </summary>
        private System.IDisposable _subscription;
        /// <summary>
        /// The last value shown, which the next tween starts from; it is 0 before the first
        /// refresh.
        /// </summary>
        private int _currentValue;

        protected override void Show(Resource model)
        {
            int amount = _userController.GetResourceAmount(model.Id);
            int max = _buildingsController.CalculateMaxCapacity(model.Id);

            amountLabel.text = amount.ToString();
            iconImage.sprite = _iconManager.Get(model.Id);
            progressBar.value = (float)amount / max;
            Subscribe();
            // The label was just set directly, but this tweens from _currentValue. On a first Show
            // with 250, the label counts up from 0 to 250 and the particles play.
            RefreshValue(amount);
        }

        public override void Clean()
        {
            base.Clean();
            Unsubscribe();
        }

        private void Subscribe()
        {
            _subscription = _userController.SubscribeLocal(Model.Id, RefreshValue);
        }

        private void Unsubscribe()
        {
            _userController.UnSubscribeLocal(_subscription);
        }

        private void RefreshValue(int value)
        {
            // Capacity is read again on each change, so the bar follows capacity changes too.
            int max = _buildingsController.CalculateMaxCapacity(Model.Id);
            float fromPercent = (float)_currentValue / max;
            float toPercent = (float)value / max;
            particles.Play(true);
            RefreshLabel(_currentValue, value, amountLabel);
            RefreshProgressBar(fromPercent, toPercent, progressBar);
            _currentValue = value;
        }

        private void RefreshLabel(int from, int to, TextMeshProUGUI label)
        {
            int current = from;
            // Tweens a captured local and writes it back to the label each step, formatted with
            // dot separators.
            DOTween.To(() => current, (x) => {
                current = x;
                label.text = current.ToDotSeparated("N0");
            }, to, tweenDuration);
        }

        private void RefreshProgressBar(float from, float to, Slider slider)
        {
            float current = from;
            DOTween.To(() => current, (x) => {
                current = x;
                slider.value = current;
            }, to, tweenDuration);
        }
    }
}
