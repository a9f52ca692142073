using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Zaltanix.Core.Game.Utils.Pools
{
    public class ObjectPool : MonoBehaviour
    {
        #region Inspector
        public GameObject pooledObject;
        public int pooledAmount;
        public Transform pooledParent;
        #endregion

        [Inject] private DiContainer _container;

        [NonSerialized] public List<PooledElement> pooledElements = new List<PooledElement>();

        private bool _initialized;

        public void Initialize()
        {
            if (_initialized)
            {
                return;
            }
            _initialized = true;
            if (pooledParent == null)
            {
                pooledParent = transform;
            }
            for (int i = pooledElements.Count; i < pooledAmount; i++)
            {
                CreateElement();
            }
        }

        public GameObject Provide()
        {
            Initialize();
            pooledElements.RemoveAll(e => e.SceneObject == null);
            PooledElement element = pooledElements.Find(e => !e.IsUsed) ?? CreateElement();
            element.IsUsed = true;
            if (element.SceneObject.transform.parent != pooledParent)
            {
                element.SceneObject.transform.SetParent(pooledParent, false);
            }
            element.SceneObject.SetActive(true);
            return element.SceneObject;
        }

        public bool Free(GameObject obj)
        {
            PooledElement element = obj == null ? null : pooledElements.Find(e => e.IsUsed && e.SceneObject == obj);
            if (element == null)
            {
                return false;
            }
            Release(element);
            return true;
        }

        public void FreeAll()
        {
            foreach (PooledElement element in pooledElements.ToArray())
            {
                if (element.IsUsed && element.SceneObject != null)
                {
                    Release(element);
                }
            }
        }

        private void Release(PooledElement element)
        {
            element.IsUsed = false;
            element.SceneObject.SetActive(false);
            if (element.SceneObject.transform.parent != pooledParent)
            {
                element.SceneObject.transform.SetParent(pooledParent, false);
            }
        }

        private PooledElement CreateElement()
        {
            GameObject clone = _container != null ? _container.InstantiatePrefab(pooledObject, pooledParent) : Instantiate(pooledObject, pooledParent);
            clone.SetActive(false);
            PooledElement element = new PooledElement {SceneObject = clone};
            pooledElements.Add(element);
            return element;
        }
    }
}
