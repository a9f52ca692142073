using Zenject;

namespace zaltanix.coreserver.calls
{
    public class CallFactory
    {
        [Inject] private DiContainer _container;

        public T Create<T>() where T : CallBase
        {
            return _container.Instantiate<T>();
        }
    }
}
