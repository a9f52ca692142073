// Stand-in for UnityEngine.Object (the Unity engine is not available outside Unity): names, instantiation by cloning, destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextInstanceId = 1;
        private readonly int _instanceId = _nextInstanceId++;
        private string _name;

        internal bool isDestroyed;

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public int GetInstanceID()
        {
            return _instanceId;
        }

        public override string ToString()
        {
            return (name ?? string.Empty) + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            return CompareBaseObjects(this, other as Object);
        }

        public override int GetHashCode()
        {
            return _instanceId;
        }

        private static bool CompareBaseObjects(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.isDestroyed;
            bool bNull = ReferenceEquals(b, null) || b.isDestroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator ==(Object a, Object b)
        {
            return CompareBaseObjects(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !CompareBaseObjects(a, b);
        }

        public static implicit operator bool(Object exists)
        {
            return !CompareBaseObjects(exists, null);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T) Clone(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T) Clone(original, parent, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            return (T) Clone(original, parent, instantiateInWorldSpace, null, null);
        }

        private static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceObject = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceObject == null)
            {
                Object copy = (Object) Activator.CreateInstance(original.GetType(), true);
                ObjectCloner.CopySerializedFields(original, copy, new Dictionary<object, object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject clone = ObjectCloner.CloneHierarchy(sourceObject, parent, worldSpace, position, rotation);
            if (original is GameObject)
            {
                return clone;
            }
            int index = Array.IndexOf(sourceObject.GetComponents<Component>(), (Component) original);
            return clone.GetComponents<Component>()[index];
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (obj == null)
            {
                return;
            }
            EngineLoop.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            EngineLoop.DestroyNow(obj);
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            DestroyImmediate(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                go.transform.root.gameObject.dontDestroyOnLoad = true;
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T) FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            return FindObjectsOfType(type).FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in GameObject.AllObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    found.Add(go);
                }
                foreach (Component component in go.GetComponents<Component>())
                {
                    if (type.IsInstanceOfType(component) && (!(component is Behaviour) || ((Behaviour) component).enabled))
                    {
                        found.Add(component);
                    }
                }
            }
            return found.ToArray();
        }
    }

    internal static class ObjectCloner
    {
        public static GameObject CloneHierarchy(GameObject source, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            Dictionary<object, object> map = new Dictionary<object, object>();
            GameObject clone = CreateShell(source, map);
            foreach (KeyValuePair<object, object> pair in map.ToList())
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    CopySerializedFields(pair.Key, pair.Value, map);
                }
            }
            clone.name = source.name + "(Clone)";
            if (position.HasValue)
            {
                clone.transform.SetParent(parent, false);
                clone.transform.position = position.Value;
                clone.transform.rotation = rotation.Value;
            }
            else
            {
                clone.transform.SetParent(parent, worldSpace);
            }
            clone.ActivateHierarchy();
            return clone;
        }

        private static GameObject CreateShell(GameObject source, Dictionary<object, object> map)
        {
            GameObject clone = new GameObject(source.name, source.transform is RectTransform ? new[] {typeof(RectTransform)} : new Type[0], false);
            clone.SetActiveSilently(source.activeSelf);
            clone.tag = source.tag;
            clone.layer = source.layer;
            map[source] = clone;
            map[source.transform] = clone.transform;
            source.transform.CopyLocalTo(clone.transform);
            foreach (Component component in source.GetComponents<Component>())
            {
                if (component is Transform)
                {
                    continue;
                }
                Component copy = clone.AddComponentSilently(component.GetType());
                if (component is Behaviour behaviour)
                {
                    ((Behaviour) copy).SetEnabledSilently(behaviour.enabled);
                }
                map[component] = copy;
            }
            foreach (Transform child in source.transform.ChildrenSnapshot())
            {
                GameObject childClone = CreateShell(child.gameObject, map);
                childClone.transform.SetParentSilently(clone.transform);
            }
            return clone;
        }

        public static void CopySerializedFields(object source, object target, Dictionary<object, object> map)
        {
            for (Type type = source.GetType(); type != null && type != typeof(Object) && type != typeof(object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(field))
                    {
                        continue;
                    }
                    field.SetValue(target, CopyValue(field.GetValue(source), map, 0));
                }
            }
        }

        public static void InitializeSerializedFields(object target, int depth)
        {
            for (Type type = target.GetType(); type != null && type != typeof(Object) && type != typeof(object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(field) || field.GetValue(target) != null)
                    {
                        continue;
                    }
                    Type fieldType = field.FieldType;
                    if (fieldType == typeof(string))
                    {
                        field.SetValue(target, string.Empty);
                    }
                    else if (fieldType.IsArray && fieldType.GetArrayRank() == 1)
                    {
                        field.SetValue(target, Array.CreateInstance(fieldType.GetElementType(), 0));
                    }
                    else if (fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        field.SetValue(target, Activator.CreateInstance(fieldType));
                    }
                    else if (depth < 7 && fieldType.IsClass && !typeof(Object).IsAssignableFrom(fieldType) && !typeof(Delegate).IsAssignableFrom(fieldType) && fieldType.IsDefined(typeof(SerializableAttribute), false) && !fieldType.IsAbstract && !fieldType.IsGenericTypeDefinition && fieldType.GetConstructor(Type.EmptyTypes) != null)
                    {
                        object value = Activator.CreateInstance(fieldType);
                        InitializeSerializedFields(value, depth + 1);
                        field.SetValue(target, value);
                    }
                }
            }
        }

        private static bool IsSerialized(FieldInfo field)
        {
            if (field.IsStatic || field.IsInitOnly || field.IsNotSerialized || field.DeclaringType == typeof(Component) || field.DeclaringType == typeof(Behaviour) || field.DeclaringType == typeof(MonoBehaviour))
            {
                return false;
            }
            return field.IsPublic || field.IsDefined(typeof(SerializeField), true);
        }

        private static object CopyValue(object value, Dictionary<object, object> map, int depth)
        {
            if (value == null)
            {
                return null;
            }
            if (value is Object unityObject)
            {
                object mapped;
                return map.TryGetValue(unityObject, out mapped) ? mapped : value;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || type.IsValueType || depth > 8 || value is Delegate)
            {
                return value;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList) Activator.CreateInstance(type);
                foreach (object item in (IList) value)
                {
                    copy.Add(CopyValue(item, map, depth + 1));
                }
                return copy;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null && !(value is IEnumerable))
            {
                object copy = Activator.CreateInstance(type);
                CopySerializedFields(value, copy, map);
                return copy;
            }
            return value;
        }
    }
}
