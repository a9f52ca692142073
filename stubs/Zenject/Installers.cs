// Stand-in for Zenject's installers (Zenject is a Unity asset not available here).
using UnityEngine;

namespace Zenject
{
    public abstract class InstallerBase
    {
        [Inject]
        private DiContainer _container;

        protected DiContainer Container
        {
            get { return _container; }
        }

        public abstract void InstallBindings();
    }

    public abstract class Installer<TDerived> : InstallerBase where TDerived : Installer<TDerived>
    {
        public static void Install(DiContainer container)
        {
            container.Instantiate<TDerived>().InstallBindings();
        }
    }

    public class MonoInstaller : MonoBehaviour
    {
        [Inject]
        private DiContainer _container;

        protected DiContainer Container
        {
            get { return _container; }
        }

        internal void SetContainer(DiContainer container)
        {
            _container = container;
        }

        public virtual void InstallBindings()
        {
        }
    }

    public class ScriptableObjectInstaller : ScriptableObject
    {
        [Inject]
        private DiContainer _container;

        protected DiContainer Container
        {
            get { return _container; }
        }

        internal void SetContainer(DiContainer container)
        {
            _container = container;
        }

        public virtual void InstallBindings()
        {
        }
    }

    public class ScriptableObjectInstaller<TDerived> : ScriptableObjectInstaller where TDerived : ScriptableObjectInstaller<TDerived>
    {
    }
}
