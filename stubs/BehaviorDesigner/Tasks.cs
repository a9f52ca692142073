// Stand-in for Behavior Designer's tasks (the Behavior Designer asset is not available outside Unity).
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    public enum TaskStatus
    {
        Inactive,
        Failure,
        Success,
        Running
    }

    public abstract class Task
    {
        private string _friendlyName;

        public Behavior Owner { get; internal set; }

        public string FriendlyName
        {
            get { return _friendlyName ?? (_friendlyName = SplitCamelCase(GetType().Name)); }
            set { _friendlyName = value; }
        }

        internal virtual Task Copy()
        {
            return (Task) MemberwiseClone();
        }

        public virtual void OnAwake()
        {
        }

        public virtual void OnStart()
        {
        }

        public virtual TaskStatus OnUpdate()
        {
            return TaskStatus.Success;
        }

        public virtual void OnEnd()
        {
        }

        private static string SplitCamelCase(string name)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                if (i > 0 && char.IsUpper(name[i]) && !char.IsUpper(name[i - 1]))
                {
                    sb.Append(' ');
                }
                sb.Append(name[i]);
            }
            return sb.ToString();
        }
    }

    public abstract class Action : Task
    {
    }

    public abstract class Conditional : Task
    {
    }

    public class Wait : Action
    {
        public SharedFloat waitTime = 1f;
        private float _startTime;

        public override void OnStart()
        {
            _startTime = Time.time;
        }

        public override TaskStatus OnUpdate()
        {
            return Time.time - _startTime < waitTime.Value ? TaskStatus.Running : TaskStatus.Success;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class TaskCategoryAttribute : Attribute
    {
        public TaskCategoryAttribute(string category)
        {
            Category = category;
        }

        public string Category { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequiredComponentAttribute : Attribute
    {
        public RequiredComponentAttribute(Type componentType)
        {
            ComponentType = componentType;
        }

        public Type ComponentType { get; private set; }
    }

    public enum AbortType
    {
        None,
        Self
    }

    public abstract class ParentTask : Task
    {
        public List<Task> Children = new List<Task>();
        public AbortType abortType;
        private int _current;
        private bool _started;

        protected abstract TaskStatus StopsOn { get; }

        internal override Task Copy()
        {
            ParentTask copy = (ParentTask) base.Copy();
            copy.Children = Children.ConvertAll(c => c.Copy());
            return copy;
        }

        public override void OnStart()
        {
            _current = 0;
            _started = false;
        }

        public override TaskStatus OnUpdate()
        {
            for (int i = 0; _started && abortType == AbortType.Self && i < _current; i++)
            {
                if (Children[i] is Conditional && Children[i].OnUpdate() == StopsOn)
                {
                    OnEnd();
                    return StopsOn;
                }
            }
            for (; _current < Children.Count; _current++)
            {
                if (!_started)
                {
                    Children[_current].OnStart();
                    _started = true;
                }
                TaskStatus status = Children[_current].OnUpdate();
                if (status == TaskStatus.Running)
                {
                    return status;
                }
                Children[_current].OnEnd();
                _started = false;
                if (status == StopsOn)
                {
                    return status;
                }
            }
            return StopsOn == TaskStatus.Failure ? TaskStatus.Success : TaskStatus.Failure;
        }

        public override void OnEnd()
        {
            if (_started && _current < Children.Count)
            {
                Children[_current].OnEnd();
            }
            _started = false;
        }
    }

    public class Sequence : ParentTask
    {
        protected override TaskStatus StopsOn
        {
            get { return TaskStatus.Failure; }
        }
    }

    public class Selector : ParentTask
    {
        protected override TaskStatus StopsOn
        {
            get { return TaskStatus.Success; }
        }
    }
}
