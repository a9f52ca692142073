// Stand-in for UnityEngine.SceneManagement (the Unity engine is not available outside Unity): scenes are built in code by the host, which registers a builder for each.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }

        public int buildIndex { get; internal set; }

        public bool isLoaded { get; internal set; }

        public bool IsValid()
        {
            return name != null;
        }

        public GameObject[] GetRootGameObjects()
        {
            string sceneName = name;
            return GameObject.AllObjects().Where(go => go.transform.parent == null && go.scene.name == sceneName).ToArray();
        }
    }

    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public static class SceneManager
    {
        private static readonly Dictionary<int, KeyValuePair<string, Action>> _builders = new Dictionary<int, KeyValuePair<string, Action>>();
        private static Scene _activeScene = new Scene {name = string.Empty, buildIndex = -1};
        private static int? _pendingLoad;
        private static AsyncOperation _pendingOperation;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static event Action<Scene> sceneUnloaded;

        public static void RegisterScene(int buildIndex, string name, Action build)
        {
            _builders[buildIndex] = new KeyValuePair<string, Action>(name, build);
        }

        public static Scene GetActiveScene()
        {
            return _activeScene;
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
        {
            _pendingLoad = sceneBuildIndex;
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(IndexOf(sceneName));
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            LoadScene(IndexOf(sceneName), mode);
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            AsyncOperation operation = new AsyncOperation();
            operation.Finish();
            return operation;
        }

        private static int IndexOf(string sceneName)
        {
            foreach (KeyValuePair<int, KeyValuePair<string, Action>> pair in _builders)
            {
                if (pair.Value.Key == sceneName)
                {
                    return pair.Key;
                }
            }
            throw new ArgumentException("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
        }

        public static bool LoadPendingScene()
        {
            if (!_pendingLoad.HasValue)
            {
                return false;
            }
            int index = _pendingLoad.Value;
            _pendingLoad = null;
            AsyncOperation operation = _pendingOperation;
            _pendingOperation = null;
            Scene previous = _activeScene;
            EngineLoop.DestroyAll(go => !go.dontDestroyOnLoad);
            if (previous.IsValid() && previous.buildIndex >= 0)
            {
                sceneUnloaded?.Invoke(previous);
            }
            KeyValuePair<string, Action> builder = _builders[index];
            _activeScene = new Scene {name = builder.Key, buildIndex = index, isLoaded = true};
            builder.Value();
            sceneLoaded?.Invoke(_activeScene, LoadSceneMode.Single);
            operation?.Finish();
            return true;
        }

        internal static void Reset()
        {
            _pendingLoad = null;
            _pendingOperation = null;
            _activeScene = new Scene {name = string.Empty, buildIndex = -1};
        }
    }
}
