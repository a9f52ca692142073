using System;
using System.Collections.Generic;

namespace Zaltanix.Core.Game.Base.Warehouses
{
    public interface IWarehouse<T> : IEnumerable<T>
    {
        T Find(string id);

        IEnumerable<T> Find(Func<T, bool> predicate);

        void Register(string id, T model);

        void RegisterAndResolve(string id, T model);

        void Unregister(string id);

        void ResolvePending();

        void ResolveFailed();

        void ResolveAllReferences();

        void ResolveReferences(T model);

        void ResolveReferences(string id);

        void Clear();
    }
}
