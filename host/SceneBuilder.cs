using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Zaltanix.Frameworks.MVC;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Host
{
    // Builds a scene in code as Unity would load it from its scene file: every root is made inactive, serialized
    // references are filled (own children first, then the scene's objects, else a new child holding the component,
    // blank assets for art and settings), then the SceneContext installs and injects, then the roots wake.
    public class SceneBuilder
    {
        private const int MaxDepth = 5;

        private static readonly Assembly Game = typeof(zaltanix.kernel.Kernel).Assembly;

        private readonly List<GameObject> _roots = new List<GameObject>();
        private readonly List<Component> _built = new List<Component>();
        private readonly bool _prefab;

        public SceneBuilder() : this(false)
        {
        }

        private SceneBuilder(bool prefab)
        {
            _prefab = prefab;
        }

        public static Type FindType(string name)
        {
            if (name.Contains("."))
            {
                return Game.GetType(name);
            }
            Type[] types = Game.GetTypes().Where(t => t.Name == name).ToArray();
            return types.Length == 1 ? types[0] : null;
        }

        private static readonly Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();

        public static GameObject Prefab(Type type)
        {
            return Prefab(type, new string[0]);
        }

        public static GameObject Prefab(Type type, string[] extraParts)
        {
            string key = type.FullName + string.Concat(extraParts);
            GameObject prefab;
            if (!Prefabs.TryGetValue(key, out prefab) || prefab == null)
            {
                prefab = new GameObject(type.Name, typeof(RectTransform));
                EngineLoop.MakeAsset(prefab);
                Prefabs[key] = prefab;
                SceneBuilder builder = new SceneBuilder(true);
                builder._roots.Add(prefab);
                builder.Add(prefab, type);
                builder.AddParts(prefab, type);
                builder.AddParts(prefab, extraParts);
                builder.WireAll();
                foreach (BehaviorDesigner.Runtime.BehaviorTree tree in prefab.GetComponentsInChildren<BehaviorDesigner.Runtime.BehaviorTree>(true))
                {
                    tree.ExternalBehavior = Trees.EntityTree;
                }
            }
            return prefab;
        }

        // The components a view's prefab holds beside the view, as the prefab assets of the game have them.
        private static readonly Dictionary<string, string[]> Parts = new Dictionary<string, string[]>
        {
            {"CharacterView", new[] {"CharacterStats", "Health", "MovementController", "WeaponInventory", "AIEntityController", "child:SightLogic+BoxCollider", "child:StatusEffectLogic"}},
            {"RoomView", new[] {"MovableStatic", "ResourcesProduction", "RoomFramesLogic", "SnappedDragOverGrid"}},
            {"RoomImprovementView", new[] {"ImprovementStats", "SnappedDragOverGrid", "AIEntityController", "child:Health", "child:StatusEffectLogic"}},
            {"Defense", new[] {"child:SightLogic+BoxCollider"}},
            {"ObstacleView", new[] {"Health", "AIEntityController", "child:StatusEffectLogic"}},
            {"CharacterWidgetView", new[] {"UI.Button"}},
            {"SquadMenu", Enumerable.Repeat("child:SquadCharacterSlotWidget+UI.Button", 6).ToArray()}
        };

        private void AddParts(GameObject prefab, Type type)
        {
            for (Type t = type; t != null && t.Assembly == Game; t = t.BaseType)
            {
                string[] parts;
                if (Parts.TryGetValue(t.Name, out parts))
                {
                    AddParts(prefab, parts);
                }
            }
        }

        private void AddParts(GameObject prefab, string[] parts)
        {
            {
                foreach (string part in parts)
                {
                    bool child = part.StartsWith("child:");
                    string[] names = (child ? part.Substring(6) : part).Split('+');
                    GameObject target = child ? Child(prefab, names[0]) : prefab;
                    foreach (string name in names)
                    {
                        if (Add(target, name) == null)
                        {
                            Add(target, typeof(Camera).Assembly.GetType("UnityEngine." + name));
                        }
                    }
                }
            }
        }

        public static GameObject Prefab(string name, Type type)
        {
            SceneBuilder builder = new SceneBuilder(true);
            GameObject prefab = new GameObject(name, typeof(RectTransform));
            EngineLoop.MakeAsset(prefab);
            builder._roots.Add(prefab);
            builder.Add(prefab, type);
            builder.AddParts(prefab, type);
            builder.WireAll();
            return prefab;
        }

        public Camera MainCamera { get; private set; }

        public Camera AddMainCamera(Vector3 position, Vector3 euler)
        {
            GameObject cameraObject = Root("Main Camera");
            cameraObject.tag = "MainCamera";
            cameraObject.transform.position = position;
            cameraObject.transform.rotation = Quaternion.Euler(euler);
            MainCamera = Add<Camera>(cameraObject);
            return MainCamera;
        }

        public void AddCameraRig()
        {
            Camera main = AddMainCamera(new Vector3(0f, 30f, -30f), new Vector3(45f, 0f, 0f));
            Add(main.gameObject, "CameraBoxedZoom");
            GameObject eventSystem = Root("EventSystem");
            Add<UnityEngine.EventSystems.EventSystem>(eventSystem);
            Bind(Add<zaltanix.input.FilteredInputModule>(eventSystem));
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
            return (T) Add(target, typeof(T));
        }

        public Component Add(GameObject target, Type type)
        {
            Component component = target.GetComponent(type) ?? target.AddComponent(type);
            _built.Add(component);
            return component;
        }

        public Component Add(GameObject target, string typeName)
        {
            Type type = FindType(typeName);
            return type == null ? null : Add(target, type);
        }

        public T Object<T>(string name) where T : Component
        {
            return Add<T>(Root(name));
        }

        public void Bind(Component component)
        {
            Add<ZenjectBinding>(component.gameObject).Components = new[] {component};
        }

        public void AddChildren(GameObject parent, IEnumerable<string> typeNames)
        {
            foreach (string typeName in typeNames)
            {
                Type type = FindType(typeName);
                if (type != null)
                {
                    Add(Child(parent, type.Name), type);
                }
            }
        }

        public void AddInstallers(Context context, IEnumerable<string> typeNames)
        {
            foreach (string typeName in typeNames)
            {
                Type type = FindType(typeName);
                if (type != null)
                {
                    context.Installers.Add((MonoInstaller) Add(Child(context.gameObject, type.Name), type));
                }
            }
        }

        public T Get<T>() where T : Component
        {
            return _roots.SelectMany(root => root.GetComponentsInChildren<T>(true)).FirstOrDefault();
        }

        public T[] GetAll<T>() where T : Component
        {
            return _roots.SelectMany(root => root.GetComponentsInChildren<T>(true)).ToArray();
        }

        public static void Set(object target, string field, object value)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (info != null)
                {
                    info.SetValue(target, value);
                    return;
                }
            }
            throw new ArgumentException(target.GetType().Name + " has no field " + field);
        }

        public void Finish(SceneContext context, Action configure = null)
        {
            WireAll();
            configure?.Invoke();
            if (context != null)
            {
                context.gameObject.SetActive(true);
            }
            foreach (GameObject root in _roots)
            {
                root.SetActive(true);
            }
        }

        private void WireAll()
        {
            HashSet<Component> wired = new HashSet<Component>();
            while (true)
            {
                List<Component> pending = _built.Concat(_roots.SelectMany(root => root.GetComponentsInChildren<Component>(true))).Where(c => !wired.Contains(c)).Distinct().ToList();
                if (pending.Count == 0)
                {
                    Clicks.Join(_roots);
                    return;
                }
                foreach (Component component in pending)
                {
                    wired.Add(component);
                    Wire(component);
                }
            }
        }

        private static int Depth(Component component)
        {
            int depth = 0;
            for (Transform t = component.transform; t.parent != null; t = t.parent)
            {
                depth++;
            }
            return depth;
        }

        // A [Serializable] class a field holds is wired as part of its owner, as Unity serializes it inside the component.
        private void Wire(Component owner, object target = null)
        {
            for (Type type = (target ?? owner).GetType(); type != null && type.Assembly == Game; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((!field.IsPublic && !field.IsDefined(typeof(SerializeField), true)) || field.IsDefined(typeof(InjectAttribute), true) || field.IsDefined(typeof(NonSerializedAttribute), true) || field.IsDefined(typeof(HideInInspector), true) || field.IsInitOnly)
                    {
                        continue;
                    }
                    Fill(owner, field, target ?? owner);
                }
            }
        }

        private void Fill(Component owner, FieldInfo field, object target)
        {
            Type fieldType = field.FieldType;
            object current = field.GetValue(target);
            bool isArray = fieldType.IsArray;
            Type element = isArray ? fieldType.GetElementType() : fieldType;
            if (!isArray && current as UnityEngine.Object != null)
            {
                return;
            }
            if (field.Name == "ViewPrefab" && typeof(Component).IsAssignableFrom(fieldType))
            {
                field.SetValue(target, Prefab(fieldType).GetComponent(fieldType));
                return;
            }
            if (field.Name == "Pool" && fieldType == typeof(Zaltanix.Core.Game.Utils.Pools.ObjectPool))
            {
                field.SetValue(target, Pool(owner.gameObject, ViewType(owner.GetType())));
                return;
            }
            if (IsArt(fieldType) || (typeof(ScriptableObject).IsAssignableFrom(fieldType) && !fieldType.IsAbstract))
            {
                UnityEngine.Object asset = typeof(ScriptableObject).IsAssignableFrom(fieldType) ? ScriptableObject.CreateInstance(fieldType) : (UnityEngine.Object) Activator.CreateInstance(fieldType, true);
                asset.name = field.Name;
                field.SetValue(target, asset);
                return;
            }
            if (fieldType == typeof(TextAsset))
            {
                field.SetValue(target, Resources.Load<TextAsset>("Data/" + field.Name) ?? new TextAsset("{}") {name = field.Name});
                return;
            }
            if (fieldType == typeof(GameObject))
            {
                GameObject placeholder = new GameObject(field.Name.TrimStart('_'));
                EngineLoop.MakeAsset(placeholder);
                field.SetValue(target, placeholder);
                return;
            }
            if (!isArray && fieldType.Assembly == Game && fieldType.IsClass && !fieldType.IsAbstract && fieldType.IsDefined(typeof(SerializableAttribute), false))
            {
                field.SetValue(target, current ?? Activator.CreateInstance(fieldType, true));
                Wire(owner, field.GetValue(target));
                return;
            }
            if (!typeof(Component).IsAssignableFrom(element))
            {
                return;
            }
            if ((element == typeof(Transform) || element == typeof(RectTransform)) && !isArray)
            {
                GameObject transformChild = Child(owner.gameObject, field.Name.TrimStart('_'));
                field.SetValue(target, element == typeof(RectTransform) ? transformChild.AddComponent<RectTransform>() : transformChild.transform);
                return;
            }
            if (isArray)
            {
                if (((Array) current).Length > 0)
                {
                    return;
                }
                Component[] found = Find(owner, element, true);
                Array array = Array.CreateInstance(element, found.Length);
                Array.Copy(found, array, found.Length);
                field.SetValue(target, array);
                return;
            }
            Component[] candidates = Find(owner, element, element.Assembly == Game, true);
            if (element == typeof(Camera) && MainCamera != null && !System.Text.RegularExpressions.Regex.IsMatch(field.Name, "ui|gacha|snapshot|character", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                candidates = new Component[] {MainCamera};
            }
            if (candidates.Length > 0)
            {
                field.SetValue(target, candidates[0]);
            }
            else if (!element.IsAbstract && Depth(owner) < MaxDepth)
            {
                GameObject child = Child(owner.gameObject, field.Name.TrimStart('_'));
                if (owner.transform is RectTransform)
                {
                    child.AddComponent<RectTransform>();
                }
                field.SetValue(target, Add(child, element));
            }
        }

        // Whether another field of the owner already holds that component of its own (each field has its own button, image, label...).
        private static bool Held(object owner, Component candidate)
        {
            for (Type type = owner.GetType(); type != null && type.Assembly == Game; type = type.BaseType)
            {
                if (type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Any(f => ReferenceEquals(f.GetValue(owner), candidate) || (f.FieldType.IsDefined(typeof(SerializableAttribute), false) && f.FieldType.IsClass && f.GetValue(owner) != null && Held(f.GetValue(owner), candidate))))
                {
                    return true;
                }
            }
            return false;
        }

        public Zaltanix.Core.Game.Utils.Pools.ObjectPool Pool(GameObject parent, Type viewType, string variant = null)
        {
            Zaltanix.Core.Game.Utils.Pools.ObjectPool pool = Add<Zaltanix.Core.Game.Utils.Pools.ObjectPool>(Child(parent, "Pool"));
            pool.pooledObject = viewType == null ? new GameObject("View") : Prefab(viewType, variant == null ? new string[0] : Parts[variant]);
            EngineLoop.MakeAsset(pool.pooledObject);
            return pool;
        }

        private static Type ViewType(Type controller)
        {
            for (Type type = controller; type != null; type = type.BaseType)
            {
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(PooledController<,>))
                {
                    return type.GetGenericArguments()[1];
                }
            }
            return null;
        }

        private Component[] Find(Component owner, Type type, bool sceneWide, bool distinct = false)
        {
            Component[] own = owner.GetComponentsInChildren(type, true).Where(c => c != owner && !(distinct && Held(owner, c))).ToArray();
            if (own.Length > 0 || !sceneWide || _prefab)
            {
                return own;
            }
            return _roots.SelectMany(root => root.GetComponentsInChildren(type, true)).Where(c => c != owner).ToArray();
        }

        private static bool IsArt(Type type)
        {
            return typeof(Texture).IsAssignableFrom(type) || typeof(Sprite).IsAssignableFrom(type) || typeof(Material).IsAssignableFrom(type) || typeof(Mesh).IsAssignableFrom(type) || typeof(AudioClip).IsAssignableFrom(type) || typeof(Font).IsAssignableFrom(type) || typeof(RuntimeAnimatorController).IsAssignableFrom(type);
        }
    }
}
