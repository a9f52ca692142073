// Stand-in for UnityEngine.GameObject (the Unity engine is not available outside Unity): components, activation and the scene's object list.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        private static readonly List<GameObject> _allObjects = new List<GameObject>();

        private readonly List<Component> _components = new List<Component>();
        private bool _activeSelf = true;
        private Transform _transform;

        internal bool dontDestroyOnLoad;
        internal bool isAsset;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, new Type[0])
        {
        }

        public GameObject(string name, params Type[] components) : this(name, components, true)
        {
        }

        internal GameObject(string name, Type[] components, bool activate)
        {
            this.name = name;
            tag = "Untagged";
            Type transformType = components.FirstOrDefault(t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform);
            _transform = (Transform) AttachComponent(transformType);
            _allObjects.Add(this);
            scene = SceneManager.GetActiveScene();
            foreach (Type type in components.Where(t => !typeof(Transform).IsAssignableFrom(t)))
            {
                if (activate)
                {
                    AddComponent(type);
                }
                else
                {
                    AddComponentSilently(type);
                }
            }
        }

        public Transform transform
        {
            get { return _transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public string tag { get; set; }

        public int layer { get; set; }

        public Scene scene { get; internal set; }

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                return _activeSelf && !isDestroyed && !isAsset && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
            }
        }

        internal static IEnumerable<GameObject> AllObjects()
        {
            return _allObjects.Where(go => !go.isDestroyed).ToList();
        }

        internal static void Forget(GameObject go)
        {
            _allObjects.Remove(go);
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }
            List<KeyValuePair<GameObject, bool>> before = transform.SelfAndDescendants().Select(t => new KeyValuePair<GameObject, bool>(t.gameObject, t.gameObject.activeInHierarchy)).ToList();
            _activeSelf = value;
            ApplyActivationChanges(before);
        }

        internal void SetActiveSilently(bool value)
        {
            _activeSelf = value;
        }

        internal static void ApplyActivationChanges(List<KeyValuePair<GameObject, bool>> before)
        {
            foreach (KeyValuePair<GameObject, bool> pair in before)
            {
                GameObject go = pair.Key;
                bool now = go.activeInHierarchy;
                if (now == pair.Value || go.isDestroyed)
                {
                    continue;
                }
                foreach (Component component in go._components.ToList())
                {
                    if (component is Behaviour behaviour)
                    {
                        if (now)
                        {
                            behaviour.OnHierarchyActivated();
                        }
                        else
                        {
                            behaviour.OnHierarchyDeactivated();
                        }
                    }
                }
            }
        }

        internal void ActivateHierarchy()
        {
            foreach (Transform t in transform.SelfAndDescendants())
            {
                if (!t.gameObject.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component component in t.gameObject._components.ToList())
                {
                    (component as Behaviour)?.OnHierarchyActivated();
                }
            }
        }

        private Component AttachComponent(Type type)
        {
            Component component = (Component) Activator.CreateInstance(type, true);
            ObjectCloner.InitializeSerializedFields(component, 0);
            component.Attach(this);
            _components.Add(component);
            return component;
        }

        internal Component AddComponentSilently(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                ReplaceTransform(type);
                return _transform;
            }
            return AttachComponent(type);
        }

        private void ReplaceTransform(Type type)
        {
            if (type.IsInstanceOfType(_transform))
            {
                return;
            }
            Transform old = _transform;
            Transform replacement = (Transform) Activator.CreateInstance(type, true);
            replacement.Attach(this);
            old.MoveTo(replacement);
            _components[_components.IndexOf(old)] = replacement;
            old.isDestroyed = true;
            _transform = replacement;
        }

        public Component AddComponent(Type componentType)
        {
            Component component = AddComponentSilently(componentType);
            foreach (object attribute in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                RequireComponent required = (RequireComponent) attribute;
                foreach (Type requiredType in new[] {required.m_Type0, required.m_Type1, required.m_Type2})
                {
                    if (requiredType != null && GetComponent(requiredType) == null)
                    {
                        AddComponent(requiredType);
                    }
                }
            }
            if (activeInHierarchy && component is Behaviour behaviour)
            {
                behaviour.OnHierarchyActivated();
            }
            return component;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T) AddComponent(typeof(T));
        }

        internal void RemoveComponent(Component component)
        {
            _components.Remove(component);
        }

        public Component GetComponent(Type type)
        {
            return _components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.isDestroyed);
        }

        public T GetComponent<T>()
        {
            return (T) (object) GetComponent(typeof(T));
        }

        public Component[] GetComponents(Type type)
        {
            return _components.Where(c => type.IsInstanceOfType(c) && !c.isDestroyed).ToArray();
        }

        public T[] GetComponents<T>()
        {
            return GetComponents(typeof(T)).Cast<T>().ToArray();
        }

        public Component GetComponentInChildren(Type type)
        {
            return GetComponentInChildren(type, false);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            return GetComponentsInChildren(type, includeInactive).FirstOrDefault();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T) (object) GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            return transform.SelfAndDescendants()
                .Where(t => includeInactive || t.gameObject.activeInHierarchy)
                .SelectMany(t => t.gameObject.GetComponents(type))
                .ToArray();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        }

        public Component GetComponentInParent(Type type)
        {
            return GetComponentsInParent(type, false).FirstOrDefault();
        }

        public T GetComponentInParent<T>()
        {
            return (T) (object) GetComponentInParent(typeof(T));
        }

        public Component[] GetComponentsInParent(Type type, bool includeInactive)
        {
            List<Component> found = new List<Component>();
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    found.AddRange(t.gameObject.GetComponents(type));
                }
            }
            return found.ToArray();
        }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            return GetComponentsInParent(typeof(T), includeInactive).Cast<T>().ToArray();
        }

        internal List<Component> ComponentList()
        {
            return _components;
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            foreach (Component component in _components.ToList())
            {
                if (component is MonoBehaviour behaviour)
                {
                    behaviour.InvokeMessage(methodName, value);
                }
            }
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.TrimStart('/').Split(new[] {'/'}, 2);
                GameObject root = AllObjects().FirstOrDefault(go => go.transform.parent == null && go.name == parts[0] && go.activeInHierarchy);
                Transform found = root?.transform.Find(parts[1]);
                return found != null && found.gameObject.activeInHierarchy ? found.gameObject : null;
            }
            return AllObjects().FirstOrDefault(go => go.name == name && go.activeInHierarchy);
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver
    }
}
