// Stand-in for Unity's player loop (the Unity engine is not available outside Unity): the host calls Step once a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, float>> _destroyQueue = new List<KeyValuePair<Object, float>>();

        public static event Action endOfFrame;

        internal static void Register(MonoBehaviour behaviour)
        {
            _behaviours.Add(behaviour);
        }

        public static void Step(float deltaTime)
        {
            Time.Advance(deltaTime);
            foreach (MonoBehaviour behaviour in LiveBehaviours())
            {
                if (!behaviour.started && behaviour.isActiveAndEnabled)
                {
                    behaviour.started = true;
                    object result = behaviour.CallMessage("Start");
                    if (result is IEnumerator routine && behaviour.isActiveAndEnabled)
                    {
                        StartCoroutine(behaviour, routine);
                    }
                }
            }
            CallOnStarted("FixedUpdate");
            PhysicsStep.Run(deltaTime);
            CallOnStarted("Update");
            foreach (Coroutine coroutine in _coroutines.ToList())
            {
                if (coroutine.done || coroutine.atEndOfFrame || Time.frameCount < coroutine.readyFrame || (coroutine.ready != null && !coroutine.ready()))
                {
                    continue;
                }
                coroutine.ready = null;
                Advance(coroutine);
            }
            CallOnStarted("LateUpdate");
            foreach (Coroutine coroutine in _coroutines.ToList())
            {
                if (!coroutine.done && coroutine.atEndOfFrame)
                {
                    coroutine.atEndOfFrame = false;
                    Advance(coroutine);
                }
            }
            ProcessDestroyQueue();
            Input.EndFrame();
            SceneManagement.SceneManager.LoadPendingScene();
            endOfFrame?.Invoke();
            _coroutines.RemoveAll(c => c.done);
            _behaviours.RemoveAll(b => b.isDestroyed);
        }

        private static List<MonoBehaviour> LiveBehaviours()
        {
            return _behaviours.Where(b => !b.isDestroyed).ToList();
        }

        private static void CallOnStarted(string message)
        {
            foreach (MonoBehaviour behaviour in LiveBehaviours())
            {
                if (behaviour.started && behaviour.isActiveAndEnabled && MonoBehaviour.FindMessage(behaviour.GetType(), message) != null)
                {
                    behaviour.CallMessage(message);
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine {owner = owner, root = routine};
            coroutine.stack.Push(routine);
            _coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        private static void Advance(Coroutine coroutine)
        {
            while (coroutine.stack.Count > 0 && !coroutine.done)
            {
                IEnumerator top = coroutine.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, coroutine.owner);
                    coroutine.done = true;
                    return;
                }
                if (coroutine.done)
                {
                    return;
                }
                if (!moved)
                {
                    coroutine.stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    coroutine.stack.Push(nested);
                    continue;
                }
                Wait(coroutine, current);
                return;
            }
            coroutine.done = true;
        }

        private static void Wait(Coroutine coroutine, object instruction)
        {
            coroutine.readyFrame = Time.frameCount + 1;
            if (instruction is WaitForSeconds wait)
            {
                float until = Time.time + wait.seconds;
                coroutine.ready = () => Time.time >= until;
            }
            else if (instruction is Coroutine other)
            {
                coroutine.readyFrame = Time.frameCount;
                coroutine.ready = () => other.done;
            }
            else if (instruction is AsyncOperation operation)
            {
                coroutine.ready = () => operation.isDone;
            }
            else if (instruction is WaitForEndOfFrame)
            {
                coroutine.atEndOfFrame = true;
            }
        }

        internal static void StopCoroutine(Coroutine coroutine)
        {
            if (coroutine != null)
            {
                coroutine.done = true;
            }
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine coroutine in _coroutines.Where(c => c.owner == owner && c.root == routine))
            {
                coroutine.done = true;
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine coroutine in _coroutines.Where(c => ReferenceEquals(c.owner, owner)))
            {
                coroutine.done = true;
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            _destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        private static void ProcessDestroyQueue()
        {
            foreach (KeyValuePair<Object, float> pending in _destroyQueue.ToList())
            {
                if (pending.Value <= Time.time)
                {
                    _destroyQueue.Remove(pending);
                    DestroyNow(pending.Key);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            if (obj is GameObject go)
            {
                List<Transform> hierarchy = go.transform.SelfAndDescendants().ToList();
                if (go.activeInHierarchy)
                {
                    foreach (Transform t in hierarchy)
                    {
                        foreach (Component component in t.gameObject.ComponentList().ToList())
                        {
                            if (component is Behaviour behaviour && t.gameObject.activeInHierarchy)
                            {
                                behaviour.OnHierarchyDeactivated();
                            }
                        }
                    }
                }
                foreach (Transform t in hierarchy)
                {
                    foreach (Component component in t.gameObject.ComponentList().ToList())
                    {
                        (component as Behaviour)?.OnDestroyed();
                        component.isDestroyed = true;
                    }
                }
                go.transform.SetParentSilently(null);
                foreach (Transform t in hierarchy)
                {
                    t.gameObject.isDestroyed = true;
                    GameObject.Forget(t.gameObject);
                }
                return;
            }
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            if (obj is Component comp)
            {
                if (comp is Behaviour behaviour)
                {
                    if (behaviour.isActiveAndEnabled)
                    {
                        behaviour.OnHierarchyDeactivated();
                    }
                    behaviour.OnDestroyed();
                }
                comp.gameObject.RemoveComponent(comp);
            }
            obj.isDestroyed = true;
        }

        // The application goes to the background for the given real seconds and comes back: OnApplicationPause(true), then (false).
        public static void Pause(float seconds)
        {
            foreach (MonoBehaviour behaviour in LiveBehaviours().Where(b => b.isActiveAndEnabled))
            {
                behaviour.InvokeMessage("OnApplicationPause", true);
            }
            Time.Sleep(seconds);
            foreach (MonoBehaviour behaviour in LiveBehaviours().Where(b => b.isActiveAndEnabled))
            {
                behaviour.InvokeMessage("OnApplicationPause", false);
            }
        }

        public static void MakeAsset(GameObject prefab)
        {
            prefab.isAsset = true;
            prefab.dontDestroyOnLoad = true;
        }

        public static void DestroyAll(Func<GameObject, bool> predicate)
        {
            foreach (GameObject go in GameObject.AllObjects().Where(g => g.transform.parent == null && predicate(g)).ToList())
            {
                DestroyNow(go);
            }
        }

        public static void Reset()
        {
            DestroyAll(go => true);
            _behaviours.Clear();
            _coroutines.Clear();
            _destroyQueue.Clear();
            Time.Reset();
            SceneManagement.SceneManager.Reset();
            PlayerPrefs.DeleteAll();
        }
    }
}
