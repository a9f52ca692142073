using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Zaltanix.Core.Game.Base.Warehouses;

namespace zaltanix.corebase
{
    public abstract class DataWarehouse<T> : IWarehouse<T>
    {
        private readonly Dictionary<string, T> _models = new Dictionary<string, T>();
        private readonly HashSet<string> _pending = new HashSet<string>();
        private readonly HashSet<string> _failed = new HashSet<string>();

        public T Find(string id)
        {
            T model;
            return id != null && _models.TryGetValue(id, out model) ? model : default(T);
        }

        public IEnumerable<T> Find(Func<T, bool> predicate)
        {
            return _models.Values.Where(predicate).ToList();
        }

        public void Register(string id, T model)
        {
            _models[id] = model;
            _failed.Remove(id);
            _pending.Add(id);
        }

        public void RegisterAndResolve(string id, T model)
        {
            Register(id, model);
            Resolve(id);
        }

        public void Unregister(string id)
        {
            _models.Remove(id);
            _pending.Remove(id);
            _failed.Remove(id);
        }

        public void ResolvePending()
        {
            foreach (string id in _pending.ToList())
            {
                Resolve(id);
            }
        }

        public void ResolveFailed()
        {
            foreach (string id in _failed.ToList())
            {
                Resolve(id);
            }
        }

        public void ResolveAllReferences()
        {
            foreach (string id in _models.Keys.ToList())
            {
                Resolve(id);
            }
        }

        void IWarehouse<T>.ResolveReferences(T model)
        {
            string id = _models.FirstOrDefault(pair => ReferenceEquals(pair.Value, model)).Key;
            if (id != null)
            {
                Resolve(id);
            }
            else
            {
                ResolveReferences(model);
            }
        }

        void IWarehouse<T>.ResolveReferences(string id)
        {
            if (id != null && _models.ContainsKey(id))
            {
                Resolve(id);
            }
        }

        public void Clear()
        {
            _models.Clear();
            _pending.Clear();
            _failed.Clear();
        }

        private void Resolve(string id)
        {
            _pending.Remove(id);
            if (ResolveReferences(_models[id]))
            {
                _failed.Remove(id);
            }
            else
            {
                _failed.Add(id);
            }
        }

        protected virtual bool ResolveReferences(T model)
        {
            return true;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _models.Values.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
