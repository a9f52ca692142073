// Stand-in for Behavior Designer's BehaviorTree (the Behavior Designer asset is not available outside Unity): the tree runs its tasks as one sequence, a step each frame (a Sequence/Selector task runs its children within its step; one that aborts on its conditionals checks them again while a later child runs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    public class BehaviorSource
    {
        public readonly List<Task> Tasks = new List<Task>();
        public readonly Dictionary<string, SharedVariable> Variables = new Dictionary<string, SharedVariable>();
    }

    public abstract class ExternalBehavior : ScriptableObject
    {
    }

    public class ExternalBehaviorTree : ExternalBehavior
    {
        public readonly List<Type> TaskTypes = new List<Type>();
        public readonly List<Task> Tasks = new List<Task>();
        public readonly Dictionary<string, Type> VariableTypes = new Dictionary<string, Type>();
    }

    public abstract class Behavior : MonoBehaviour
    {
        private BehaviorSource _source = new BehaviorSource();
        [SerializeField] private ExternalBehavior _externalBehavior;
        private bool _loaded;
        private bool _running;
        private int _current;
        private bool _currentStarted;

        public bool StartWhenEnabled = true;
        public bool RestartWhenComplete;

        public ExternalBehavior ExternalBehavior
        {
            get { return _externalBehavior; }
            set
            {
                _externalBehavior = value;
                _loaded = false;
                Load();
            }
        }

        private void Load()
        {
            ExternalBehaviorTree tree = _externalBehavior as ExternalBehaviorTree;
            if (_loaded || tree == null)
            {
                return;
            }
            _loaded = true;
            _source = new BehaviorSource();
            foreach (KeyValuePair<string, Type> variable in tree.VariableTypes)
            {
                SetVariable(variable.Key, (SharedVariable) Activator.CreateInstance(variable.Value));
            }
            foreach (Type taskType in tree.TaskTypes)
            {
                AddTask((Task) Activator.CreateInstance(taskType));
            }
            foreach (Task task in tree.Tasks)
            {
                AddTask(task.Copy());
            }
        }

        public void AddTask(Task task)
        {
            task.Owner = this;
            _source.Tasks.Add(task);
            foreach (FieldInfo field in SharedFields(task))
            {
                SharedVariable own = (SharedVariable) field.GetValue(task);
                string name = own != null && !string.IsNullOrEmpty(own.Name) ? own.Name : field.Name;
                SharedVariable shared;
                if (!_source.Variables.TryGetValue(name, out shared))
                {
                    shared = own ?? (SharedVariable) Activator.CreateInstance(field.FieldType);
                    shared.Name = name;
                    _source.Variables[name] = shared;
                }
                if (field.FieldType.IsInstanceOfType(shared))
                {
                    field.SetValue(task, shared);
                }
            }
            task.OnAwake();
            if (task is ParentTask)
            {
                ((ParentTask) task).Children.ForEach(AddChild);
            }
        }

        private void AddChild(Task task)
        {
            AddTask(task);
            _source.Tasks.Remove(task);
        }

        public SharedVariable GetVariable(string name)
        {
            Load();
            SharedVariable variable;
            return _source.Variables.TryGetValue(name, out variable) ? variable : null;
        }

        public void SetVariable(string name, SharedVariable item)
        {
            if (item == null)
            {
                return;
            }
            Load();
            item.Name = name;
            _source.Variables[name] = item;
            foreach (Task task in AllTasks(_source.Tasks))
            {
                foreach (FieldInfo field in SharedFields(task))
                {
                    SharedVariable own = (SharedVariable) field.GetValue(task);
                    string fieldVariable = own != null && !string.IsNullOrEmpty(own.Name) ? own.Name : field.Name;
                    if (fieldVariable == name && field.FieldType.IsInstanceOfType(item))
                    {
                        field.SetValue(task, item);
                    }
                }
            }
        }

        public List<Task> FindTasksWithName(string taskName)
        {
            return AllTasks(_source.Tasks).Where(t => t.FriendlyName == taskName).ToList();
        }

        public void EnableBehavior()
        {
            Load();
            if (_running)
            {
                return;
            }
            _running = true;
            _current = 0;
            _currentStarted = false;
        }

        public void DisableBehavior()
        {
            if (_running && _currentStarted && _current < _source.Tasks.Count)
            {
                _source.Tasks[_current].OnEnd();
            }
            _running = false;
        }

        protected virtual void Start()
        {
            if (StartWhenEnabled)
            {
                EnableBehavior();
            }
        }

        protected virtual void OnDisable()
        {
            DisableBehavior();
        }

        protected virtual void Update()
        {
            Load();
            if (!_running)
            {
                return;
            }
            if (_source.Tasks.Count == 0)
            {
                Complete();
                return;
            }
            Task task = _source.Tasks[_current];
            if (!_currentStarted)
            {
                task.OnStart();
                _currentStarted = true;
            }
            TaskStatus status = task.OnUpdate();
            if (status == TaskStatus.Running)
            {
                return;
            }
            task.OnEnd();
            _currentStarted = false;
            _current++;
            if (status == TaskStatus.Failure || _current >= _source.Tasks.Count)
            {
                Complete();
            }
        }

        private void Complete()
        {
            _current = 0;
            _currentStarted = false;
            if (!RestartWhenComplete)
            {
                _running = false;
            }
        }

        private static IEnumerable<Task> AllTasks(List<Task> tasks)
        {
            foreach (Task task in tasks)
            {
                yield return task;
                if (task is ParentTask)
                {
                    foreach (Task child in AllTasks(((ParentTask) task).Children))
                    {
                        yield return child;
                    }
                }
            }
        }

        private static IEnumerable<FieldInfo> SharedFields(Task task)
        {
            foreach (FieldInfo field in task.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (typeof(SharedVariable).IsAssignableFrom(field.FieldType) && !field.FieldType.IsAbstract)
                {
                    yield return field;
                }
            }
        }
    }

    public class BehaviorTree : Behavior
    {
    }
}
