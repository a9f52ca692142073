using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using zaltanix.kernel;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Host
{
    // Builds a scene in code as Unity would load it from its scene file: every root is made inactive,
    // serialized references are filled, then the SceneContext installs and injects, then the roots wake.
    public class SceneBuilder
    {
        private static readonly Assembly Game = typeof(zaltanix.kernel.Kernel).Assembly;

        private readonly List<GameObject> _roots = new List<GameObject>();
        private readonly List<Component> _built = new List<Component>();

        public static Type FindType(string name)
        {
            if (name.Contains("."))
            {
                return Game.GetType(name);
            }
            Type[] types = Game.GetTypes().Where(t => t.Name == name).ToArray();
            return types.Length == 1 ? types[0] : null;
        }

        public GameObject Root(string name)
        {
            GameObject root = new GameObject(name);
            root.SetActive(false);
            _roots.Add(root);
            return root;
        }

        public GameObject Child(GameObject parent, string name)
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        public T Add<T>(GameObject target) where T : Component
        {
            T component = target.AddComponent<T>();
            _built.Add(component);
            return component;
        }

        public void Bind(Component component)
        {
            Add<ZenjectBinding>(component.gameObject).Components = new[] {component};
        }

        public Component Add(GameObject target, string typeName)
        {
            Type type = FindType(typeName);
            if (type == null)
            {
                return null;
            }
            Component component = target.AddComponent(type);
            _built.Add(component);
            return component;
        }

        public void AddChildren(GameObject parent, IEnumerable<string> typeNames)
        {
            foreach (string typeName in typeNames)
            {
                Type type = FindType(typeName);
                if (type != null)
                {
                    Add(Child(parent, type.Name), typeName);
                }
            }
        }

        public void AddInstallers(SceneContext context, IEnumerable<string> typeNames)
        {
            foreach (string typeName in typeNames)
            {
                Type type = FindType(typeName);
                if (type != null)
                {
                    context.Installers.Add((MonoInstaller) Add(Child(context.gameObject, type.Name), typeName));
                }
            }
        }

        public void Finish(SceneContext context)
        {
            foreach (Component component in _built)
            {
                Wire(component);
            }
            if (context != null)
            {
                context.gameObject.SetActive(true);
            }
            foreach (GameObject root in _roots)
            {
                root.SetActive(true);
            }
        }

        private void Wire(Component owner)
        {
            for (Type type = owner.GetType(); type != null && type.Assembly == Game; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((!field.IsPublic && !field.IsDefined(typeof(SerializeField), true)) || field.IsDefined(typeof(InjectAttribute), true))
                    {
                        continue;
                    }
                    Type element = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType;
                    if (IsArt(field.FieldType) && (field.GetValue(owner) as UnityEngine.Object) == null)
                    {
                        field.SetValue(owner, Activator.CreateInstance(field.FieldType, true));
                        continue;
                    }
                    if (!typeof(Component).IsAssignableFrom(element) || (field.GetValue(owner) as UnityEngine.Object) != null && !field.FieldType.IsArray)
                    {
                        continue;
                    }
                    Component[] found = Find(owner, element);
                    if (field.FieldType.IsArray)
                    {
                        Array array = Array.CreateInstance(element, found.Length);
                        Array.Copy(found, array, found.Length);
                        field.SetValue(owner, array);
                    }
                    else if (found.Length > 0)
                    {
                        field.SetValue(owner, found[0]);
                    }
                }
            }
        }

        private static bool IsArt(Type type)
        {
            return typeof(Texture).IsAssignableFrom(type) || typeof(Sprite).IsAssignableFrom(type) || typeof(Material).IsAssignableFrom(type) || typeof(Mesh).IsAssignableFrom(type) || typeof(AudioClip).IsAssignableFrom(type);
        }

        private Component[] Find(Component owner, Type type)
        {
            Component[] own = owner.GetComponentsInChildren(type, true).Where(c => c != owner).ToArray();
            return own.Length > 0 ? own : _roots.SelectMany(root => root.GetComponentsInChildren(type, true)).ToArray();
        }
    }
}
