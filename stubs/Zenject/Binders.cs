// Stand-in for Zenject's fluent binding syntax (Zenject is a Unity asset not available here).
using System;
using System.Collections.Generic;
using System.Linq;
using ModestTree;

namespace Zenject
{
    internal enum BindKind
    {
        New,
        Instance,
        Resolve,
        Factory
    }

    internal enum BindScope
    {
        Transient,
        Cached,
        Single
    }

    internal sealed class Binding
    {
        public readonly List<Type> Contracts;
        public object Id;
        public Type ConcreteType;
        public BindKind Kind = BindKind.New;
        public BindScope Scope = BindScope.Transient;
        public object Instance;
        public object Cached;
        public Type WhenInjectedInto;
        public bool NonLazy;
        public bool RootResolved;
        public Type[] FactoryParams;
        public Type FactoryValue;
        public Type CustomFactory;
        public object CustomFactoryInstance;

        public Binding(IEnumerable<Type> contracts, Type self)
        {
            Contracts = contracts.ToList();
            ConcreteType = self;
        }

        public bool Matches(Type contract, object id, Type receiver)
        {
            return Contracts.Contains(contract) && Equals(Id, id) && (WhenInjectedInto == null || (receiver != null && WhenInjectedInto.IsAssignableFrom(receiver)));
        }

        public bool Implements(Type type)
        {
            if (Kind == BindKind.Factory)
            {
                return false;
            }
            return Contracts.Any(type.IsAssignableFrom) || type.IsAssignableFrom(ConcreteType) || type.IsInstanceOfType(Instance);
        }

        public void SetConcrete(Type concrete)
        {
            foreach (Type contract in Contracts)
            {
                Assert.That(contract.IsAssignableFrom(concrete), "Invalid binding: '" + concrete.FullName + "' does not derive from '" + contract.FullName + "'.");
            }
            ConcreteType = concrete;
        }
    }

    public class BindingBuilder<TContract>
    {
        private readonly Binding _binding;

        internal BindingBuilder(Binding binding)
        {
            _binding = binding;
        }

        public BindingBuilder<TContract> WithId(object id)
        {
            _binding.Id = id;
            return this;
        }

        public BindingBuilder<TConcrete> To<TConcrete>() where TConcrete : TContract
        {
            _binding.SetConcrete(typeof(TConcrete));
            return new BindingBuilder<TConcrete>(_binding);
        }

        public BindingBuilder<TContract> ToSelf()
        {
            _binding.SetConcrete(_binding.Contracts[0]);
            return this;
        }

        public BindingBuilder<TContract> FromInstance(TContract instance)
        {
            bool isNull = ReferenceEquals(instance, null) || (instance is UnityEngine.Object unityObject && unityObject == null);
            Assert.That(!isNull, "Found null instance with type '" + _binding.ConcreteType.FullName + "' in FromInstance binding.");
            _binding.SetConcrete(instance.GetType());
            _binding.Kind = BindKind.Instance;
            _binding.Instance = instance;
            return this;
        }

        public BindingBuilder<TContract> FromResolve()
        {
            _binding.Kind = BindKind.Resolve;
            return this;
        }

        public BindingBuilder<TContract> AsSingle()
        {
            _binding.Scope = BindScope.Single;
            return this;
        }

        public BindingBuilder<TContract> AsCached()
        {
            _binding.Scope = BindScope.Cached;
            return this;
        }

        public BindingBuilder<TContract> AsTransient()
        {
            _binding.Scope = BindScope.Transient;
            return this;
        }

        public BindingBuilder<TContract> NonLazy()
        {
            _binding.NonLazy = true;
            return this;
        }

        public BindingBuilder<TContract> WhenInjectedInto<TReceiver>()
        {
            _binding.WhenInjectedInto = typeof(TReceiver);
            return this;
        }
    }

    public class FactoryBinder<TValue>
    {
        private readonly Binding _binding;

        internal FactoryBinder(Binding binding)
        {
            _binding = binding;
        }

        public FactoryBinder<TValue> To<TConcrete>() where TConcrete : TValue
        {
            _binding.ConcreteType = typeof(TConcrete);
            return this;
        }

        public FactoryBinder<TValue> FromFactory<TCustomFactory>()
        {
            Type contract = DiContainer.FactoryInterface(_binding.FactoryParams, _binding.FactoryValue);
            Assert.That(contract.IsAssignableFrom(typeof(TCustomFactory)), "Custom factory '" + typeof(TCustomFactory).FullName + "' must implement '" + contract + "'.");
            _binding.CustomFactory = typeof(TCustomFactory);
            return this;
        }

        public FactoryBinder<TValue> NonLazy()
        {
            _binding.NonLazy = true;
            return this;
        }
    }
}
