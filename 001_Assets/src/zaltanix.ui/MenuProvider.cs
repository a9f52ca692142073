using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace zaltanix.ui
{
    public class MenuProvider : MonoBehaviour
    {
        [SerializeField] private Transform _canvas;

        [Inject] private DiContainer _container;

        private readonly Dictionary<string, GameObject> _menus = new Dictionary<string, GameObject>();
        private readonly Dictionary<string, List<Action<GameObject>>> _loading = new Dictionary<string, List<Action<GameObject>>>();

        public bool IsMenuLoaded(string name)
        {
            GameObject menu;
            return _menus.TryGetValue(name, out menu) && menu != null;
        }

        public T GetMenuNow<T>(string name) where T : Component
        {
            GameObject menu;
            if (!_menus.TryGetValue(name, out menu) || menu == null)
            {
                menu = Create(name, Resources.Load<GameObject>(name));
            }
            return menu == null ? null : menu.GetComponentInChildren<T>(true);
        }

        public void GetMenu<T>(string name, Action<T> callback = null) where T : Component
        {
            if (IsMenuLoaded(name))
            {
                if (callback != null)
                {
                    callback(_menus[name].GetComponentInChildren<T>(true));
                }
                return;
            }

            List<Action<GameObject>> callbacks;
            bool started = _loading.TryGetValue(name, out callbacks);
            if (!started)
            {
                callbacks = new List<Action<GameObject>>();
                _loading[name] = callbacks;
            }
            if (callback != null)
            {
                callbacks.Add(menu => callback(menu.GetComponentInChildren<T>(true)));
            }
            if (started)
            {
                return;
            }

            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(Load(name));
            }
            else
            {
                Loaded(name, Resources.Load<GameObject>(name));
            }
        }

        private IEnumerator Load(string name)
        {
            ResourceRequest request = Resources.LoadAsync<GameObject>(name);
            yield return request;
            Loaded(name, request.asset as GameObject);
        }

        private void Loaded(string name, GameObject prefab)
        {
            List<Action<GameObject>> callbacks = _loading[name];
            _loading.Remove(name);

            GameObject menu;
            if (!_menus.TryGetValue(name, out menu) || menu == null)
            {
                menu = Create(name, prefab);
            }
            if (menu == null)
            {
                return;
            }
            foreach (Action<GameObject> callback in callbacks)
            {
                callback(menu);
            }
        }

        private GameObject Create(string name, GameObject prefab)
        {
            if (prefab == null)
            {
                Debug.LogError("MenuProvider: no prefab for menu " + name);
                return null;
            }
            GameObject menu = _container.InstantiatePrefab(prefab, _canvas != null ? _canvas : transform);
            menu.name = name;
            _menus[name] = menu;
            return menu;
        }
    }
}
