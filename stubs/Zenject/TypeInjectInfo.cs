// Stand-in for Zenject's reflection over [Inject] members (Zenject is a Unity asset not available here).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Zenject
{
    internal sealed class InjectPoint
    {
        public Type Type;
        public object Id;
        public bool Optional;
        public FieldInfo Field;
        public MethodInfo Setter;

        public void Set(object target, object value)
        {
            if (Field != null)
            {
                Field.SetValue(target, value);
            }
            else
            {
                DiContainer.Invoke(Setter, target, new[] {value});
            }
        }
    }

    internal sealed class TypeInjectInfo
    {
        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<Type, TypeInjectInfo> _cache = new Dictionary<Type, TypeInjectInfo>();

        public readonly List<InjectPoint> Members = new List<InjectPoint>();
        public readonly List<MethodInfo> Methods = new List<MethodInfo>();

        public static TypeInjectInfo Get(Type type)
        {
            TypeInjectInfo info;
            if (!_cache.TryGetValue(type, out info))
            {
                info = new TypeInjectInfo(type);
                _cache[type] = info;
            }
            return info;
        }

        private TypeInjectInfo(Type type)
        {
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            foreach (Type t in chain)
            {
                foreach (FieldInfo field in t.GetFields(Declared))
                {
                    InjectPoint point = Point(field, field.FieldType);
                    if (point != null)
                    {
                        point.Field = field;
                        Members.Add(point);
                    }
                }
                foreach (PropertyInfo property in t.GetProperties(Declared))
                {
                    InjectPoint point = Point(property, property.PropertyType);
                    if (point != null)
                    {
                        point.Setter = property.GetSetMethod(true);
                        point.Field = point.Setter == null ? t.GetField("<" + property.Name + ">k__BackingField", Declared) : null;
                        if (point.Setter == null && point.Field == null)
                        {
                            throw new ZenjectException("Property '" + property.Name + "' of '" + t.FullName + "' has [Inject] but cannot be set.");
                        }
                        Members.Add(point);
                    }
                }
                foreach (MethodInfo method in t.GetMethods(Declared))
                {
                    if (method.IsDefined(typeof(InjectAttribute), false) && !Methods.Any(m => m.GetBaseDefinition() == method.GetBaseDefinition()))
                    {
                        Methods.Add(method);
                    }
                }
            }
        }

        public static InjectPoint Point(ICustomAttributeProvider member, Type type)
        {
            InjectAttribute inject = (InjectAttribute) member.GetCustomAttributes(typeof(InjectAttribute), false).FirstOrDefault();
            InjectOptionalAttribute optional = (InjectOptionalAttribute) member.GetCustomAttributes(typeof(InjectOptionalAttribute), false).FirstOrDefault();
            if (inject == null && optional == null)
            {
                return null;
            }
            return new InjectPoint
            {
                Type = type,
                Id = inject != null ? inject.Id : optional.Id,
                Optional = optional != null || inject.Optional
            };
        }

        public static ConstructorInfo Constructor(Type type)
        {
            ConstructorInfo[] all = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            ConstructorInfo marked = all.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute), false));
            if (marked != null)
            {
                return marked;
            }
            ConstructorInfo[] pool = all.Any(c => c.IsPublic) ? all.Where(c => c.IsPublic).ToArray() : all;
            return pool.OrderBy(c => c.GetParameters().Length).FirstOrDefault();
        }
    }
}
