using System;
using UnityEngine;

namespace zaltanix.taskmanager
{
    public class Task : MonoBehaviour
    {
        protected bool dontRunAgain;

        public event Action<Task> Completed;

        public bool IsRunning { get; private set; }

        public bool IsCompleted { get; private set; }

        public bool DontRunAgain
        {
            get { return dontRunAgain; }
        }

        public void Run()
        {
            IsCompleted = false;
            IsRunning = true;
            DoStart();
        }

        protected virtual void DoStart()
        {
        }

        protected void Complete()
        {
            if (!IsRunning)
            {
                return;
            }
            IsRunning = false;
            IsCompleted = true;
            Completed?.Invoke(this);
        }
    }
}
