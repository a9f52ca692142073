// Stand-in for Zenject's installers (Zenject is a Unity asset not available here).
using UnityEngine;

namespace Zenject
{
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
