// Stand-in for UnityEngine.MonoBehaviour (the Unity engine is not available outside Unity): the message methods and coroutines, run by EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        private static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> _messages = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        internal bool awakened;
        internal bool started;

        internal static MethodInfo FindMessage(Type type, string name)
        {
            KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
            MethodInfo method;
            if (_messages.TryGetValue(key, out method))
            {
                return method;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (candidate.Name == name && candidate.GetParameters().Length <= 1 && !candidate.IsAbstract && !candidate.ContainsGenericParameters)
                    {
                        method = candidate;
                        break;
                    }
                }
                if (method != null)
                {
                    break;
                }
            }
            _messages[key] = method;
            return method;
        }

        internal object CallMessage(string name)
        {
            MethodInfo method = FindMessage(GetType(), name);
            if (method == null || method.GetParameters().Length != 0)
            {
                return null;
            }
            try
            {
                return method.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, this);
                return null;
            }
        }

        internal void InvokeMessage(string name, object value)
        {
            MethodInfo method = FindMessage(GetType(), name);
            if (method == null)
            {
                return;
            }
            try
            {
                object result = method.Invoke(this, method.GetParameters().Length == 0 ? null : new[] {value});
                if (result is IEnumerator routine && isActiveAndEnabled)
                {
                    StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, this);
            }
        }

        internal override void OnHierarchyActivated()
        {
            if (!awakened)
            {
                awakened = true;
                EngineLoop.Register(this);
                CallMessage("Awake");
            }
            if (enabled && gameObject.activeInHierarchy && !isDestroyed)
            {
                CallMessage("OnEnable");
            }
        }

        internal override void OnHierarchyDeactivated()
        {
            if (awakened && enabled)
            {
                CallMessage("OnDisable");
            }
            EngineLoop.StopCoroutines(this);
        }

        internal override void OnEnabledChanged(bool value)
        {
            if (!awakened)
            {
                OnHierarchyActivated();
                return;
            }
            CallMessage(value ? "OnEnable" : "OnDisable");
        }

        internal override void OnDestroyed()
        {
            EngineLoop.StopCoroutines(this);
            if (awakened)
            {
                CallMessage("OnDestroy");
            }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!", this);
                return null;
            }
            return EngineLoop.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            EngineLoop.StopCoroutine(routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            EngineLoop.StopCoroutine(this, routine);
        }

        public void StopAllCoroutines()
        {
            EngineLoop.StopCoroutines(this);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal bool done;
        internal int readyFrame;
        internal Func<bool> ready;
        internal bool atEndOfFrame;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitWhile(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return _predicate(); }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }

        public event Action<AsyncOperation> completed;

        internal void Finish()
        {
            isDone = true;
            completed?.Invoke(this);
        }
    }
}
