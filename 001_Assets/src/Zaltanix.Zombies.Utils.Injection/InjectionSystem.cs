namespace Zaltanix.Zombies.Utils.Injection
{
    using Zenject;
    using UnityEngine;

    public class InjectionSystem : MonoBehaviour
    {
        /// <summary>
        /// The sceneContext active in the scene
        /// </summary>
        public SceneContext sceneContext;

        /// <summary>
        /// Gets or sets the active Zenject
        /// </summary>
        public static DiContainer Zenject { get; private set; }

        /// <summary>
        /// Automatically updates the current context
        /// </summary>
        private void Awake()
        {
            // Anything reading Zenject before this Awake sees null or a container set by an
            // earlier call.
            UpdateContext(sceneContext);
        }

        /// <summary>
        /// Updates the used context for the injections
        /// </summary>
        /// <param name="context">The new context to use</param>
        public static void UpdateContext(SceneContext context)
        {
            // The property is static, so the last call wins for every reader. The context must not
            // be null.
            Zenject = context.Container;
        }
    }
}
