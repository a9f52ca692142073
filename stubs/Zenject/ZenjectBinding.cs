// Stand-in for Zenject's ZenjectBinding component (Zenject is a Unity asset not available here): binds scene components to the context's container without an installer.
using System;
using System.Linq;
using UnityEngine;

namespace Zenject
{
    public class ZenjectBinding : MonoBehaviour
    {
        public enum BindTypes
        {
            Self,
            AllInterfaces,
            AllInterfacesAndSelf,
            BaseType
        }

        public Component[] Components = new Component[0];
        public string Identifier = string.Empty;
        public BindTypes BindType = BindTypes.Self;

        internal void Bind(DiContainer container)
        {
            foreach (Component component in Components.Where(c => c != null))
            {
                Type type = component.GetType();
                Type[] contracts;
                switch (BindType)
                {
                    case BindTypes.AllInterfaces:
                        contracts = type.GetInterfaces();
                        break;
                    case BindTypes.AllInterfacesAndSelf:
                        contracts = new[] {type}.Concat(type.GetInterfaces()).ToArray();
                        break;
                    case BindTypes.BaseType:
                        contracts = new[] {type.BaseType};
                        break;
                    default:
                        contracts = new[] {type};
                        break;
                }
                foreach (Type contract in contracts)
                {
                    BindingBuilder<object> binding = container.Bind(contract);
                    if (!string.IsNullOrEmpty(Identifier))
                    {
                        binding.WithId(Identifier);
                    }
                    binding.FromInstance(component);
                }
            }
        }
    }
}
