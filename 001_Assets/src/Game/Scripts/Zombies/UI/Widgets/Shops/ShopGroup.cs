/*
 * Groups shop items under a titled section and can count down to an end time. SetTimer must be
 * called before InitializeWidget, because the per-second subscription is made only when a timer is
 * set. Each server-second tick refreshes the remaining-time label and hides the whole group once
 * the end time is reached. CleanWidget unsubscribes, hides the footer and clears the timer flag.
 */
using System;
using Zaltanix.Messaging;
using Zaltanix.Zombies.Utils;
using Zaltanix.Zombies.Utils.Localization;
using UnityEngine;
using Zenject;
using TMPro;
using zaltanix.coreserver.controllers;

namespace Zaltanix.Zombies.UI.Widgets
{
    public class ShopGroup : Widget
    {
        [SerializeField] private RectTransform _content;

        [SerializeField] private LocalizedLabel _nameLabel;

        [SerializeField] private RectTransform _header;

        [SerializeField] private RectTransform _transform;

        [SerializeField] private GameObject _footer;

        [Inject] private IMessageBus _messageBus;

        [Inject] private ServerTimeController _serverTimeController;

        [SerializeField] private TextMeshProUGUI _timeLeft;

        private bool _needTimer;
        /// <summary>
        /// Server timestamp, in the same units as GetServerTimestamp, at which the group expires.
        /// </summary>
        private int _endTime;

        protected override void InitializeWidget()
        {
            if (_needTimer)
            {
                _messageBus.Subscribe<ServerTimeController.SecondElapsedEvent>(OnSecondElapsed);
            }
        }

        protected override void CleanWidget()
        {
            if (_needTimer)
            {
                _footer.SetActive(false);
                _messageBus.UnSubscribe<ServerTimeController.SecondElapsedEvent>(OnSecondElapsed);
                _needTimer = false;
            }
        }

        protected void RefreshTime()
        {
            // For example, an end time of 1000 and a server time of 940 give 60, which
            // ToReadableTime formats.
            _timeLeft.text = (_endTime - _serverTimeController.GetServerTimestamp()).ToReadableTime();
        }

        protected void OnSecondElapsed(IMessageBusEvent eventData)
        {
            RefreshTime();
            var timer = eventData as ServerTimeController.SecondElapsedEvent;
            // The group hides itself on the first tick at or past the end time.
            if (timer.Time >= _endTime)
            {
                gameObject.SetActive(false);
            }
        }

        
        public void SetTitle(string key, LocalizationSystem.ECategory category, Color color)
        {
            _nameLabel.key = key;
            _nameLabel.category = category;
            _nameLabel.Color = color;
            _nameLabel.Localize();
        }


        public void SetTimer(int endTime)
        {
            _needTimer = true;
            _footer.SetActive(true);
            _endTime = endTime;
            RefreshTime();
        }

        public void AddGameObject(Transform gameObjectTransform)
        {
            // Puts the item under the content area and resets its scale to one.
            gameObjectTransform.SetParent(_content);
            gameObjectTransform.localScale = Vector3.one;
        }

        /// <summary>
        /// Waits until the end of the frame so layout has sized the content, then widens the group
        /// to the wider of content and header while keeping its height.
        /// </summary>
        System.Collections.IEnumerator UpdateSize()
        {
            yield return new WaitForEndOfFrame();
            _transform.sizeDelta = new Vector2(Mathf.Max(_content.sizeDelta.x, _header.sizeDelta.x), _transform.sizeDelta.y);
        }
    }
}
