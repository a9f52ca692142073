// Stand-in for Zenject's scene and project contexts and scene loader (Zenject is a Unity asset not available here).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Zenject
{
    public enum LoadSceneContainerMode
    {
        None,
        Child
    }

    public abstract class Context : MonoBehaviour
    {
        private List<MonoInstaller> _installers = new List<MonoInstaller>();
        private List<ScriptableObjectInstaller> _scriptableObjectInstallers = new List<ScriptableObjectInstaller>();
        private DiContainer _container;

        public List<MonoInstaller> Installers
        {
            get { return _installers; }
            set { _installers = value ?? new List<MonoInstaller>(); }
        }

        public virtual DiContainer Container
        {
            get { return _container ?? (_container = CreateContainer()); }
        }

        protected abstract DiContainer CreateContainer();

        protected void Install(DiContainer container, IEnumerable<GameObject> roots, Action<DiContainer> extraBindings)
        {
            container.Bind<ZenjectSceneLoader>().FromInstance(new ZenjectSceneLoader(container));
            extraBindings?.Invoke(container);
            foreach (MonoInstaller installer in _installers.Where(i => i != null))
            {
                installer.SetContainer(container);
                installer.InstallBindings();
            }
            foreach (ScriptableObjectInstaller installer in _scriptableObjectInstallers.Where(i => i != null))
            {
                installer.SetContainer(container);
                installer.InstallBindings();
            }
            foreach (ZenjectBinding binding in roots.SelectMany(root => root.GetComponentsInChildren<ZenjectBinding>(true)).ToList())
            {
                binding.Bind(container);
            }
            foreach (GameObject root in roots.ToList())
            {
                container.InjectGameObject(root);
            }
            container.ResolveRoots();
            if (!(this is SceneContext))
            {
                container.InitializeAll();
            }
        }

        private void OnDestroy()
        {
            _container?.DisposeAll();
        }
    }

    public class SceneContext : Context
    {
        internal static Action<DiContainer> nextExtraBindings;
        internal static DiContainer nextParentContainer;

        private bool _hasRun;

        protected override DiContainer CreateContainer()
        {
            DiContainer parent = nextParentContainer ?? ProjectContext.Instance.Container;
            nextParentContainer = null;
            return new DiContainer(parent);
        }

        private void Awake()
        {
            Run();
        }

        private void Start()
        {
            Container.InitializeAll();
        }

        public void Run()
        {
            if (_hasRun)
            {
                return;
            }
            _hasRun = true;
            DiContainer container = Container;
            Action<DiContainer> extraBindings = nextExtraBindings;
            nextExtraBindings = null;
            container.Bind<SceneContext>().FromInstance(this);
            Install(container, SceneManager.GetActiveScene().GetRootGameObjects().Where(go => !go.dontDestroyOnLoad), extraBindings);
        }
    }

    public class ProjectContext : Context
    {
        private static ProjectContext _instance;

        private bool _installed;

        public static ProjectContext Instance
        {
            get
            {
                if (_instance == null)
                {
                    GameObject gameObject = new GameObject("ProjectContext");
                    DontDestroyOnLoad(gameObject);
                    _instance = gameObject.AddComponent<ProjectContext>();
                }
                return _instance;
            }
        }

        public override DiContainer Container
        {
            get
            {
                DiContainer container = base.Container;
                if (!_installed)
                {
                    _installed = true;
                    container.Bind<ProjectContext>().FromInstance(this);
                    Install(container, new[] {gameObject}, null);
                }
                return container;
            }
        }

        protected override DiContainer CreateContainer()
        {
            return new DiContainer();
        }
    }

    public class ZenjectSceneLoader
    {
        private readonly DiContainer _container;

        public ZenjectSceneLoader(DiContainer container)
        {
            _container = container;
        }

        public void LoadScene(string sceneName, LoadSceneMode loadMode = LoadSceneMode.Single, Action<DiContainer> extraBindings = null, LoadSceneContainerMode containerMode = LoadSceneContainerMode.None)
        {
            Prepare(extraBindings, containerMode);
            SceneManager.LoadScene(sceneName, loadMode);
        }

        public void LoadSceneAdditive(string sceneName, LoadSceneContainerMode containerMode = LoadSceneContainerMode.None, Action<DiContainer> extraBindings = null)
        {
            LoadScene(sceneName, LoadSceneMode.Additive, extraBindings, containerMode);
        }

        private void Prepare(Action<DiContainer> extraBindings, LoadSceneContainerMode containerMode)
        {
            SceneContext.nextExtraBindings = extraBindings;
            SceneContext.nextParentContainer = containerMode == LoadSceneContainerMode.Child ? _container : null;
        }
    }
}
