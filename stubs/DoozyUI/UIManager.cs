// Stand-in for DoozyUI's UIManager (the DoozyUI asset is not available outside Unity): finds UIElements by name, shows and hides them, and shows notifications for their lifetime.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DoozyUI
{
    public static class UIManager
    {
        private class Notification
        {
            public string name;
            public float lifetime;
            public string title;
            public string message;
        }

        private static readonly List<UIElement> _pendingHides = new List<UIElement>();
        private static readonly Queue<Notification> _notificationQueue = new Queue<Notification>();
        private static GameObject _currentNotification;
        private static bool _hooked;

        public static Camera GetUICamera
        {
            get
            {
                Camera uiCamera = Camera.allCameras.FirstOrDefault(c => c.name == "UICamera" || c.CompareTag("UICamera"));
                return uiCamera != null ? uiCamera : Camera.main;
            }
        }

        public static List<UIElement> GetUiElements(string elementName)
        {
            List<UIElement> found = new List<UIElement>();
            foreach (GameObject go in GameObject.AllObjects().Where(g => !g.transform.root.gameObject.isAsset).ToList())
            {
                foreach (UIElement element in go.GetComponents<UIElement>())
                {
                    if (element != null && element.elementName == elementName)
                    {
                        found.Add(element);
                    }
                }
            }
            return found;
        }

        public static void ShowUiElement(string elementName, bool instantAction = false)
        {
            List<UIElement> elements = GetUiElements(elementName);
            if (elements.Count == 0)
            {
                UnityEngine.Debug.LogWarning("[DoozyUI] No UIElement named '" + elementName + "' to show");
            }
            foreach (UIElement element in elements)
            {
                element.Show(instantAction);
            }
        }

        public static void HideUiElement(string elementName, bool instantAction = false, bool shouldDisable = true)
        {
            foreach (UIElement element in GetUiElements(elementName))
            {
                element.Hide(instantAction, shouldDisable);
            }
        }

        public static void ShowNotification(string notificationName, float lifetime, bool addToNotificationQueue, string title, string message)
        {
            Notification notification = new Notification {name = notificationName, lifetime = lifetime, title = title, message = message};
            if (addToNotificationQueue && _currentNotification != null)
            {
                _notificationQueue.Enqueue(notification);
                Hook();
                return;
            }
            Display(notification);
        }

        internal static void ScheduleHide(UIElement element)
        {
            if (!element.gameObject.activeInHierarchy)
            {
                element.gameObject.SetActive(false);
                return;
            }
            if (!_pendingHides.Contains(element))
            {
                _pendingHides.Add(element);
            }
            Hook();
        }

        internal static void CancelHide(UIElement element)
        {
            _pendingHides.Remove(element);
        }

        private static void Display(Notification notification)
        {
            UnityEngine.Debug.Log("[Notification] " + notification.title + ": " + notification.message);
            GameObject prefab = Resources.Load<GameObject>(notification.name);
            GameObject shown = prefab != null ? Object.Instantiate(prefab) : new GameObject();
            shown.name = notification.name;
            Object.Destroy(shown, notification.lifetime);
            _currentNotification = shown;
        }

        private static void Hook()
        {
            if (!_hooked)
            {
                _hooked = true;
                EngineLoop.endOfFrame += OnEndOfFrame;
            }
        }

        private static void OnEndOfFrame()
        {
            foreach (UIElement element in _pendingHides.ToArray())
            {
                _pendingHides.Remove(element);
                if (element != null && !element.isVisible)
                {
                    element.gameObject.SetActive(false);
                }
            }
            if (_currentNotification == null && _notificationQueue.Count > 0)
            {
                Display(_notificationQueue.Dequeue());
            }
        }
    }
}
