using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Zaltanix.Core.Game.AssetsProviders
{
    public class AssetProvider : IAssetProvider, IDisposable
    {
        private readonly Dictionary<(string, Type), Object> _assets = new Dictionary<(string, Type), Object>();
        private readonly HashSet<(string, Type)> _kept = new HashSet<(string, Type)>();

        public AssetProvider()
        {
            SceneManager.sceneUnloaded += OnSceneUnloaded;
        }

        public T ProvideResourceByName<T>(string name, CleanType cleanType = CleanType.None) where T : Object
        {
            var key = (name, typeof(T));
            if (cleanType == CleanType.NEVER) _kept.Add(key);

            Object asset;
            if (_assets.TryGetValue(key, out asset) && asset != null) return (T) asset;

            asset = Resources.Load<T>(name) ?? CreatePlaceholder(typeof(T), name);
            _assets[key] = asset;
            return (T) asset;
        }

        public void Dispose()
        {
            SceneManager.sceneUnloaded -= OnSceneUnloaded;
        }

        private void OnSceneUnloaded(Scene scene)
        {
            foreach (var key in _assets.Keys.Where(key => !_kept.Contains(key)).ToList())
            {
                _assets.Remove(key);
            }
        }

        private static Object CreatePlaceholder(Type type, string name)
        {
            if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type)) return null;

            var prefab = new GameObject(System.IO.Path.GetFileName(name));
            prefab.SetActive(false);
            Object.DontDestroyOnLoad(prefab);
            if (type == typeof(GameObject)) return prefab;
            return prefab.GetComponent(type) ?? prefab.AddComponent(type);
        }
    }
}
