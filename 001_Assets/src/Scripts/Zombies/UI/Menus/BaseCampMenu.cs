using System;
using System.Collections.Generic;
using Zaltanix.Assets.Zaltanix.Zombies.UI.Widgets;
using Zaltanix.Zombies.UI.Widgets;
using Zaltanix.Zombies.UI.Widgets.Notifications;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.UI.Menus
{
    public class BaseCampMenu : Menu
    {
        private const string MaterialsId = "materials";

        #region Inspector
        [SerializeField] private BaseCampMenuLeftPanelWidget _leftPanel = null;
        [SerializeField] private List<BaseCampMenuOfferWidget> _offerWidgets = new List<BaseCampMenuOfferWidget>();
        [SerializeField] private List<string> _resourceIds = new List<string>();
        [SerializeField] private List<ResourceRelatedLabel> _resourceLabels = new List<ResourceRelatedLabel>();
        [SerializeField] private List<NotificationCounterWidget> _notificationCounters = new List<NotificationCounterWidget>();
        [SerializeField] private NotificationCounterWidget _defenseLogCounter = null;
        #endregion

        [Inject] private zaltanix.corebase.user.UserController _userController;

        private readonly List<IDisposable> _resourceSubscriptions = new List<IDisposable>();

        public int DefenseLogCounter
        {
            get { return _defenseLogCounter == null ? 0 : _defenseLogCounter.GetCount(); }
        }

        protected override void InitializeMenu()
        {
            for (int i = 0; i < _offerWidgets.Count; i++)
            {
                _offerWidgets[i].Initialize();
            }
        }

        protected override void CleanMenu()
        {
            for (int i = 0; i < _offerWidgets.Count; i++)
            {
                _offerWidgets[i].Clean();
            }
        }

        protected override void ShowMenu()
        {
            if (_leftPanel != null)
            {
                _leftPanel.Show();
            }
            RefreshResources();
            RefreshNotifications(false);
        }

        protected override void HideMenu()
        {
            if (_leftPanel != null)
            {
                _leftPanel.Hide();
            }
        }

        protected override void SubscribeInternal()
        {
            for (int i = 0; i < _resourceIds.Count && i < _resourceLabels.Count; i++)
            {
                ResourceRelatedLabel label = _resourceLabels[i];
                _resourceSubscriptions.Add(_userController.SubscribeLocal(_resourceIds[i], amount => label.Amount = amount));
            }
        }

        protected override void UnsubscribeInternal()
        {
            foreach (IDisposable subscription in _resourceSubscriptions)
            {
                _userController.UnSubscribeLocal(subscription);
            }
            _resourceSubscriptions.Clear();
        }

        public void RefreshResources()
        {
            for (int i = 0; i < _resourceIds.Count && i < _resourceLabels.Count; i++)
            {
                _resourceLabels[i].Amount = _userController.GetResourceAmount(_resourceIds[i]);
            }
        }

        public void RefreshMaterials(int amount)
        {
            int index = _resourceIds.IndexOf(MaterialsId);
            if (index >= 0 && index < _resourceLabels.Count)
            {
                _resourceLabels[index].Amount = amount;
            }
        }

        public void RefreshNotifications(bool animated)
        {
            for (int i = 0; i < _notificationCounters.Count; i++)
            {
                _notificationCounters[i].Refresh(animated);
            }
            if (_defenseLogCounter != null)
            {
                _defenseLogCounter.Refresh(animated);
            }
        }

        public Vector3 GetResourceWidgetLocation(string resourceId)
        {
            int index = _resourceIds.IndexOf(resourceId);
            if (index < 0 || index >= _resourceLabels.Count)
            {
                return Vector3.zero;
            }
            return _resourceLabels[index].transform.position;
        }

        public void DisableWidgets()
        {
            if (_leftPanel != null)
            {
                _leftPanel.Hide();
            }
            for (int i = 0; i < _offerWidgets.Count; i++)
            {
                _offerWidgets[i].Hide();
            }
            for (int i = 0; i < _notificationCounters.Count; i++)
            {
                _notificationCounters[i].gameObject.SetActive(false);
            }
        }
    }
}
