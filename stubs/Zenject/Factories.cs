// Stand-in for Zenject's factories (Zenject is a Unity asset not available here).
using System;

namespace Zenject
{
    public interface IFactory<TValue>
    {
        TValue Create();
    }

    public interface IFactory<TParam1, TValue>
    {
        TValue Create(TParam1 param);
    }

    public interface IFactory<TParam1, TParam2, TValue>
    {
        TValue Create(TParam1 param1, TParam2 param2);
    }

    internal interface IBoundFactory
    {
        void Attach(Func<object[], object> create);
    }

    public class Factory<TValue> : IFactory<TValue>, IBoundFactory
    {
        private Func<object[], object> _create;

        void IBoundFactory.Attach(Func<object[], object> create)
        {
            _create = create;
        }

        public virtual TValue Create()
        {
            return (TValue) FactoryRunner.Run(_create, this);
        }
    }

    public class Factory<TParam1, TValue> : IFactory<TParam1, TValue>, IBoundFactory
    {
        private Func<object[], object> _create;

        void IBoundFactory.Attach(Func<object[], object> create)
        {
            _create = create;
        }

        public virtual TValue Create(TParam1 param)
        {
            return (TValue) FactoryRunner.Run(_create, this, param);
        }
    }

    public class Factory<TParam1, TParam2, TValue> : IFactory<TParam1, TParam2, TValue>, IBoundFactory
    {
        private Func<object[], object> _create;

        void IBoundFactory.Attach(Func<object[], object> create)
        {
            _create = create;
        }

        public virtual TValue Create(TParam1 param1, TParam2 param2)
        {
            return (TValue) FactoryRunner.Run(_create, this, param1, param2);
        }
    }

    internal static class FactoryRunner
    {
        public static object Run(Func<object[], object> create, object factory, params object[] args)
        {
            if (create == null)
            {
                throw new ZenjectException("Factory '" + factory.GetType().FullName + "' was not bound with BindFactory.");
            }
            return create(args);
        }
    }
}
