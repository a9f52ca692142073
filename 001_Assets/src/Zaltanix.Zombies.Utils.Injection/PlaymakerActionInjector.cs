namespace Zaltanix.Zombies.Utils.Injection
{
    using HutongGames.PlayMaker;
    using UnityEngine;
    using Zenject;

    /// <summary>
    /// A class that allows to inject dependencies inside PlayMaker actions
    /// </summary>
    [RequireComponent(typeof(PlayMakerFSM))]
    public class PlayMakerActionInjector : MonoBehaviour
    {
        /// <summary>
        /// The dependency container
        /// </summary>
        private DiContainer _container;

        /// <summary>
        /// Initialize this instance
        /// </summary>
        /// <param name="container">The container to use</param>
        [Inject]
        private void Initialize(DiContainer container)
        {
            // Zenject calls this while injecting this component. Until then _container is null.
            _container = container;
        }

        /// <summary>
        /// Injects dependencies in the specified PlayMaker action
        /// </summary>
        /// <param name="action">The action to inject dependencies in</param>
        public void Inject(FsmStateAction action)
        {
            // Calling this before this component has been injected throws a NullReferenceException
            // on _container.
            _container.Inject(action);
        }
    }
}
