// Stand-in for Zenject's DiContainer (Zenject is a Unity asset not available here): bindings, resolution, injection and instantiation.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using ModestTree;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    public class DiContainer
    {
        private const int MaxDepth = 200;
        private static int _depth;

        private readonly DiContainer _parent;
        private readonly List<Binding> _bindings = new List<Binding>();
        private readonly Dictionary<Type, object> _singletons = new Dictionary<Type, object>();
        private bool _initialized;
        private bool _disposed;

        private sealed class Arg
        {
            public Type Type;
            public object Value;
            public bool Used;
        }

        public DiContainer()
        {
        }

        public DiContainer(DiContainer parent)
        {
            _parent = parent;
        }

        public DiContainer ParentContainer
        {
            get { return _parent; }
        }

        public BindingBuilder<TContract> Bind<TContract>()
        {
            return new BindingBuilder<TContract>(AddBinding(new[] {typeof(TContract)}));
        }

        public BindingBuilder<object> Bind(Type contractType)
        {
            return new BindingBuilder<object>(AddBinding(new[] {contractType}));
        }

        public BindingBuilder<TContract> BindAllInterfacesAndSelf<TContract>()
        {
            return new BindingBuilder<TContract>(AddBinding(new[] {typeof(TContract)}.Concat(typeof(TContract).GetInterfaces())));
        }

        public BindingBuilder<TContract> Rebind<TContract>()
        {
            return Rebind<TContract>(null);
        }

        public BindingBuilder<TContract> Rebind<TContract>(object id)
        {
            foreach (Binding binding in _bindings.Where(b => Equals(b.Id, id)).ToList())
            {
                binding.Contracts.Remove(typeof(TContract));
                if (binding.Contracts.Count == 0)
                {
                    _bindings.Remove(binding);
                }
            }
            BindingBuilder<TContract> builder = Bind<TContract>();
            return id == null ? builder : builder.WithId(id);
        }

        public BindingBuilder<TContract> BindInstance<TContract>(TContract instance)
        {
            return Bind<TContract>().FromInstance(instance);
        }

        public FactoryBinder<TValue> BindFactory<TValue, TFactory>() where TFactory : Factory<TValue>
        {
            return BindFactory<TValue>(typeof(TFactory), Type.EmptyTypes);
        }

        public FactoryBinder<TValue> BindFactory<TParam1, TValue, TFactory>() where TFactory : Factory<TParam1, TValue>
        {
            return BindFactory<TValue>(typeof(TFactory), new[] {typeof(TParam1)});
        }

        public FactoryBinder<TValue> BindFactory<TParam1, TParam2, TValue, TFactory>() where TFactory : Factory<TParam1, TParam2, TValue>
        {
            return BindFactory<TValue>(typeof(TFactory), new[] {typeof(TParam1), typeof(TParam2)});
        }

        private FactoryBinder<TValue> BindFactory<TValue>(Type factoryType, Type[] paramTypes)
        {
            Binding binding = AddBinding(new[] {factoryType});
            binding.Kind = BindKind.Factory;
            binding.ConcreteType = typeof(TValue);
            binding.FactoryValue = typeof(TValue);
            binding.FactoryParams = paramTypes;
            return new FactoryBinder<TValue>(binding);
        }

        private Binding AddBinding(IEnumerable<Type> contracts)
        {
            List<Type> list = contracts.Distinct().ToList();
            Binding binding = new Binding(list, list[0]);
            _bindings.Add(binding);
            return binding;
        }

        public bool HasBinding<TContract>()
        {
            return _bindings.Any(b => b.Matches(typeof(TContract), null, null)) || (_parent != null && _parent.HasBinding<TContract>());
        }

        public TContract Resolve<TContract>()
        {
            return (TContract) Resolve(typeof(TContract));
        }

        public object Resolve(Type contractType)
        {
            return ResolveId(contractType, null);
        }

        public TContract Resolve<TContract>(object id)
        {
            return ResolveId<TContract>(id);
        }

        public TContract ResolveId<TContract>(object id)
        {
            return (TContract) ResolveId(typeof(TContract), id);
        }

        public object ResolveId(Type contractType, object id)
        {
            object value;
            if (!TryResolveCore(contractType, id, null, out value))
            {
                throw Unresolved(contractType, id, null);
            }
            return value;
        }

        public T Instantiate<T>()
        {
            return (T) Instantiate(typeof(T), null);
        }

        public T Instantiate<T>(IEnumerable<object> extraArgs)
        {
            return (T) Instantiate(typeof(T), extraArgs);
        }

        public object Instantiate(Type concreteType)
        {
            return Instantiate(concreteType, null);
        }

        public object Instantiate(Type concreteType, IEnumerable<object> extraArgs)
        {
            return Construct(concreteType, Untyped(extraArgs), null);
        }

        public T InstantiateComponent<T>(GameObject gameObject, IEnumerable<object> extraArgs = null) where T : Component
        {
            T component = gameObject.AddComponent<T>();
            Inject(component, extraArgs);
            return component;
        }

        public GameObject InstantiatePrefab(Object prefab, Transform parent)
        {
            Assert.That(prefab != null, "Null prefab given to InstantiatePrefab.");
            GameObject source = prefab as GameObject ?? ((Component) prefab).gameObject;
            bool wasActive = source.activeSelf;
            source.SetActiveSilently(false);
            GameObject clone;
            try
            {
                clone = Object.Instantiate(source, parent);
            }
            finally
            {
                source.SetActiveSilently(wasActive);
            }
            InjectGameObject(clone);
            if (wasActive)
            {
                clone.SetActive(true);
            }
            return clone;
        }

        public T InstantiatePrefabForComponent<T>(Object prefab, Transform parent)
        {
            GameObject clone = InstantiatePrefab(prefab, parent);
            T component = clone.GetComponentInChildren<T>(true);
            Assert.That(component != null, "Could not find component '" + typeof(T).FullName + "' on prefab '" + prefab.name + "'.");
            return component;
        }

        public void Inject(object injectable)
        {
            Inject(injectable, null);
        }

        public void Inject(object injectable, IEnumerable<object> extraArgs)
        {
            List<Arg> args = Untyped(extraArgs);
            InjectMembers(injectable, args);
            CheckAllUsed(args, injectable.GetType());
        }

        public void InjectGameObject(GameObject gameObject)
        {
            foreach (MonoBehaviour behaviour in gameObject.GetComponentsInChildren<MonoBehaviour>(true))
            {
                Inject(behaviour);
            }
        }

        public void ResolveRoots()
        {
            foreach (Binding binding in _bindings.Where(b => b.NonLazy && !b.RootResolved).ToList())
            {
                binding.RootResolved = true;
                Provide(binding, null);
            }
        }

        internal void InitializeAll()
        {
            if (_initialized)
            {
                return;
            }
            _initialized = true;
            foreach (Binding binding in _bindings.Where(b => b.Kind != BindKind.Factory && b.Contracts.Contains(typeof(IDisposable))).ToList())
            {
                Provide(binding, null);
            }
            List<IInitializable> initializables = new List<IInitializable>();
            foreach (Binding binding in _bindings.Where(b => b.Implements(typeof(IInitializable))).ToList())
            {
                if (Provide(binding, null) is IInitializable initializable && !initializables.Any(i => ReferenceEquals(i, initializable)))
                {
                    initializables.Add(initializable);
                }
            }
            foreach (IInitializable initializable in initializables)
            {
                initializable.Initialize();
            }
        }

        internal void DisposeAll()
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            List<IDisposable> disposables = new List<IDisposable>();
            foreach (Binding binding in Enumerable.Reverse(_bindings).Where(b => b.Implements(typeof(IDisposable))))
            {
                if (Existing(binding) is IDisposable disposable && !disposables.Any(d => ReferenceEquals(d, disposable)))
                {
                    disposables.Add(disposable);
                }
            }
            foreach (IDisposable disposable in disposables)
            {
                disposable.Dispose();
            }
        }

        private object Existing(Binding binding)
        {
            object value;
            switch (binding.Kind)
            {
                case BindKind.Instance:
                    return binding.Instance;
                case BindKind.New:
                    if (binding.Scope == BindScope.Single)
                    {
                        return _singletons.TryGetValue(binding.ConcreteType, out value) ? value : null;
                    }
                    return binding.Cached;
                default:
                    return null;
            }
        }

        private bool TryResolveCore(Type contract, object id, Type receiver, out object value)
        {
            if (contract == typeof(DiContainer) && id == null)
            {
                value = this;
                return true;
            }
            List<Binding> matches = _bindings.Where(b => b.Matches(contract, id, receiver)).ToList();
            if (matches.Count > 1)
            {
                matches = matches.Where(b => b.WhenInjectedInto != null).ToList();
                Assert.That(matches.Count == 1, "Found multiple matches when only one was expected for type '" + contract.FullName + "'" + IdText(id) + Receiver(receiver) + ".");
            }
            if (matches.Count == 1)
            {
                value = Provide(matches[0], receiver);
                return true;
            }
            if (_parent != null)
            {
                return _parent.TryResolveCore(contract, id, receiver, out value);
            }
            value = null;
            return false;
        }

        private object Provide(Binding binding, Type receiver)
        {
            if (++_depth > MaxDepth)
            {
                _depth = 0;
                throw new ZenjectException("Circular dependency detected while resolving '" + binding.ConcreteType.FullName + "'.");
            }
            try
            {
                switch (binding.Kind)
                {
                    case BindKind.Instance:
                        return binding.Instance;
                    case BindKind.Resolve:
                        return ResolveFor(binding.ConcreteType, null, receiver);
                    case BindKind.Factory:
                        return binding.Cached ?? (binding.Cached = CreateFactory(binding));
                }
                object value;
                Type concrete = binding.ConcreteType;
                if (binding.Scope == BindScope.Single)
                {
                    return _singletons.TryGetValue(concrete, out value) ? value : Construct(concrete, null, o => _singletons[concrete] = o);
                }
                if (binding.Scope == BindScope.Cached)
                {
                    return binding.Cached ?? Construct(concrete, null, o => binding.Cached = o);
                }
                return Construct(concrete, null, null);
            }
            finally
            {
                _depth = Math.Max(0, _depth - 1);
            }
        }

        private object ResolveFor(Type contract, object id, Type receiver)
        {
            object value;
            if (!TryResolveCore(contract, id, receiver, out value))
            {
                throw Unresolved(contract, id, receiver);
            }
            return value;
        }

        private object CreateFactory(Binding binding)
        {
            object factory = Construct(binding.Contracts[0], null, null);
            Func<object[], object> create;
            if (binding.CustomFactory != null)
            {
                MethodInfo method = FactoryInterface(binding.FactoryParams, binding.FactoryValue).GetMethod("Create");
                create = args =>
                {
                    if (binding.CustomFactoryInstance == null)
                    {
                        binding.CustomFactoryInstance = Construct(binding.CustomFactory, null, null);
                    }
                    return Invoke(method, binding.CustomFactoryInstance, args);
                };
            }
            else
            {
                create = args => Construct(binding.ConcreteType, binding.FactoryParams.Select((t, i) => new Arg {Type = t, Value = args[i]}).ToList(), null);
            }
            ((IBoundFactory) factory).Attach(create);
            return factory;
        }

        internal static Type FactoryInterface(Type[] paramTypes, Type valueType)
        {
            Type[] definitions = {typeof(IFactory<>), typeof(IFactory<,>), typeof(IFactory<,,>)};
            return definitions[paramTypes.Length].MakeGenericType(paramTypes.Concat(new[] {valueType}).ToArray());
        }

        private object Construct(Type concrete, List<Arg> args, Action<object> created)
        {
            Assert.That(!typeof(Component).IsAssignableFrom(concrete), "Cannot create component '" + concrete.FullName + "' with new; use InstantiateComponent or InstantiatePrefab.");
            Assert.That(!concrete.IsAbstract && !concrete.IsInterface, "Unable to instantiate abstract type '" + concrete.FullName + "'. Bind it to a concrete type.");
            args = args ?? new List<Arg>();
            object instance;
            if (typeof(ScriptableObject).IsAssignableFrom(concrete))
            {
                instance = ScriptableObject.CreateInstance(concrete);
            }
            else
            {
                ConstructorInfo constructor = TypeInjectInfo.Constructor(concrete);
                if (constructor == null)
                {
                    instance = Activator.CreateInstance(concrete);
                }
                else
                {
                    object[] values = constructor.GetParameters().Select(p => ResolveParameter(p, args, concrete)).ToArray();
                    try
                    {
                        instance = constructor.Invoke(values);
                    }
                    catch (TargetInvocationException e)
                    {
                        ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
                        throw;
                    }
                }
            }
            created?.Invoke(instance);
            InjectMembers(instance, args);
            CheckAllUsed(args, concrete);
            return instance;
        }

        private void InjectMembers(object target, List<Arg> args)
        {
            Type receiver = target.GetType();
            TypeInjectInfo info = TypeInjectInfo.Get(receiver);
            foreach (InjectPoint point in info.Members)
            {
                object value;
                if (TakeArg(args, point.Type, out value) || TryResolveCore(point.Type, point.Id, receiver, out value))
                {
                    point.Set(target, value);
                }
                else if (!point.Optional)
                {
                    throw Unresolved(point.Type, point.Id, receiver);
                }
            }
            foreach (MethodInfo method in info.Methods)
            {
                Invoke(method, target, method.GetParameters().Select(p => ResolveParameter(p, args, receiver)).ToArray());
            }
        }

        private object ResolveParameter(ParameterInfo parameter, List<Arg> args, Type receiver)
        {
            object value;
            if (TakeArg(args, parameter.ParameterType, out value))
            {
                return value;
            }
            InjectPoint point = TypeInjectInfo.Point(parameter, parameter.ParameterType) ?? new InjectPoint {Type = parameter.ParameterType};
            if (TryResolveCore(point.Type, point.Id, receiver, out value))
            {
                return value;
            }
            if (parameter.HasDefaultValue)
            {
                return parameter.DefaultValue;
            }
            if (point.Optional)
            {
                return point.Type.IsValueType ? Activator.CreateInstance(point.Type) : null;
            }
            throw Unresolved(point.Type, point.Id, receiver);
        }

        private static bool TakeArg(List<Arg> args, Type type, out object value)
        {
            foreach (Arg arg in args)
            {
                bool fits = arg.Type == null ? !type.IsValueType || Nullable.GetUnderlyingType(type) != null : type.IsAssignableFrom(arg.Type);
                if (!arg.Used && fits)
                {
                    arg.Used = true;
                    value = arg.Value;
                    return true;
                }
            }
            value = null;
            return false;
        }

        private static List<Arg> Untyped(IEnumerable<object> extraArgs)
        {
            return extraArgs == null ? new List<Arg>() : extraArgs.Select(a => new Arg {Type = a == null ? null : a.GetType(), Value = a}).ToList();
        }

        private static void CheckAllUsed(List<Arg> args, Type type)
        {
            Assert.That(args.All(a => a.Used), "Passed unnecessary parameters when injecting into type '" + type.FullName + "': " + string.Join(", ", args.Where(a => !a.Used).Select(a => a.Type == null ? "null" : a.Type.Name)) + ".");
        }

        internal static object Invoke(MethodInfo method, object target, object[] values)
        {
            try
            {
                return method.Invoke(target, values);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
                throw;
            }
        }

        private static ZenjectException Unresolved(Type contract, object id, Type receiver)
        {
            return new ZenjectException("Unable to resolve '" + contract.FullName + "'" + IdText(id) + Receiver(receiver) + ".");
        }

        private static string IdText(object id)
        {
            return id == null ? string.Empty : " with ID '" + id + "'";
        }

        private static string Receiver(Type receiver)
        {
            return receiver == null ? string.Empty : " while building object with type '" + receiver.FullName + "'";
        }
    }
}
