using System;
using System.Collections.Generic;
using System.Linq;
using zaltanix.taskmanager;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace zaltanix.kernel
{
    public class Kernel : MonoBehaviour
    {
        public KernelSettings settings;

        private readonly HashSet<Task> _finishedTasks = new HashSet<Task>();
        private List<Task> _tasks = new List<Task>();
        private int _taskIndex;
        private bool _waiting;
        private bool _advancing;
        private bool _booting;
        private SceneModel _loadingScene;
        private Action _onSceneEntered;

        public SceneModel CurrentScene { get; private set; }

        public Task CurrentTask
        {
            get { return _waiting ? _tasks[_taskIndex] : null; }
        }

        public bool IsIdle
        {
            get { return _loadingScene == null && !_waiting && _taskIndex >= _tasks.Count; }
        }

        private void Awake()
        {
            // The kernel kept from the first boot runs the boot scene again: the scene's own copy goes.
            if (FindObjectsOfType<Kernel>().Any(kernel => kernel != this))
            {
                DestroyImmediate(gameObject);
                return;
            }
            DontDestroyOnLoad(gameObject);
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        private void OnDestroy()
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }

        private void Start()
        {
            _booting = true;
            CurrentScene = settings.GetSceneById(SceneManager.GetActiveScene().buildIndex);
            RunTasks();
        }

        public void EnterScene(int id, Action onSceneEntered = null)
        {
            EnterScene(settings.GetSceneById(id), onSceneEntered);
        }

        public void EnterScene(SceneModel scene, Action onSceneEntered = null)
        {
            Debug.Log("Kernel: entering scene " + scene.id + " " + scene.name);
            _tasks = new List<Task>();
            _taskIndex = 0;
            _waiting = false;
            _loadingScene = scene;
            _onSceneEntered = onSceneEntered;
            SceneManager.LoadScene(scene.name);
        }

        private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (_loadingScene != null && scene.name == _loadingScene.name)
            {
                CurrentScene = _loadingScene;
                _loadingScene = null;
                RunTasks();
            }
        }

        private void RunTasks()
        {
            _tasks = SceneManager.GetActiveScene().GetRootGameObjects().SelectMany(root => root.GetComponentsInChildren<Task>(true)).ToList();
            _taskIndex = -1;
            _waiting = false;
            Advance();
        }

        private void Advance()
        {
            if (_advancing)
            {
                return;
            }
            _advancing = true;
            while (!_waiting && _taskIndex < _tasks.Count)
            {
                _taskIndex++;
                if (_taskIndex == _tasks.Count)
                {
                    OnTasksFinished();
                    break;
                }
                Task task = _tasks[_taskIndex];
                if (_finishedTasks.Contains(task))
                {
                    continue;
                }
                Debug.Log("Kernel: " + task.GetType().Name);
                _waiting = true;
                task.Completed += OnTaskCompleted;
                try
                {
                    task.Run();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, task);
                }
            }
            _advancing = false;
        }

        private void OnTaskCompleted(Task task)
        {
            task.Completed -= OnTaskCompleted;
            if (task.DontRunAgain)
            {
                _finishedTasks.Add(task);
            }
            if (!_waiting || _tasks[_taskIndex] != task)
            {
                return;
            }
            _waiting = false;
            Advance();
        }

        private void OnTasksFinished()
        {
            Debug.Log("Kernel: scene " + CurrentScene.id + " " + CurrentScene.name + " ready");
            if (_booting)
            {
                _booting = false;
                EnterScene(settings.firstSceneId);
                return;
            }
            Action onSceneEntered = _onSceneEntered;
            _onSceneEntered = null;
            onSceneEntered?.Invoke();
        }
    }
}
