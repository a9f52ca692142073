// Stand-in for UnityEngine.Events (the Unity engine is not available outside Unity): events whose listeners are really called.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] private readonly List<Delegate> _listeners = new List<Delegate>();

        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        // A listener a scene or prefab file holds (target object and method name): it follows the target into clones.
        public void AddPersistentListener(Object target, string methodName)
        {
            m_PersistentCalls.Add(new PersistentCall {target = target, methodName = methodName});
        }

        public Object GetPersistentTarget(int index)
        {
            return m_PersistentCalls[index].target;
        }

        public string GetPersistentMethodName(int index)
        {
            return m_PersistentCalls[index].methodName;
        }

        // Each held call runs its target's method with the event's arguments (a parameter left over takes its default).
        protected void InvokePersistent(params object[] args)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToList())
            {
                System.Reflection.MethodInfo method = call.target.GetType().GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
                    .First(m => m.Name == call.methodName && m.GetParameters().Length >= args.Length && m.GetParameters().Skip(args.Length).All(p => p.IsOptional));
                method.Invoke(call.target, args.Concat(method.GetParameters().Skip(args.Length).Select(p => p.DefaultValue)).ToArray());
            }
        }

        protected void AddDelegate(Delegate call)
        {
            _listeners.Add(call);
        }

        protected void RemoveDelegate(Delegate call)
        {
            int index = _listeners.LastIndexOf(call);
            if (index >= 0)
            {
                _listeners.RemoveAt(index);
            }
        }

        protected IEnumerable<Delegate> Listeners()
        {
            return _listeners.ToList();
        }

        public void RemoveAllListeners()
        {
            _listeners.Clear();
        }

        public int GetPersistentEventCount()
        {
            return m_PersistentCalls.Count;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            AddDelegate(call);
        }

        public void RemoveListener(UnityAction call)
        {
            RemoveDelegate(call);
        }

        public void Invoke()
        {
            InvokePersistent();
            foreach (Delegate listener in Listeners())
            {
                ((UnityAction) listener)();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            AddDelegate(call);
        }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0);
            foreach (Delegate listener in Listeners())
            {
                ((UnityAction<T0>) listener)(arg0);
            }
        }
    }

    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
    }
}
