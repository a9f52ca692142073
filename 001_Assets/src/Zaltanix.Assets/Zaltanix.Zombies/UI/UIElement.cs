/*
 * Base for injected UI components. Initialize and Clean work in pairs, guarded by IsInitialized,
 * so repeated calls do nothing until the opposite call runs. Initialize caches the RectTransform,
 * injects the game object and then runs the subclass's InitializeInternal. IsPointerInside tests
 * the current pointer against this element through the UI camera.
 */
using Zaltanix.Zombies.UI;
using Zaltanix.Zombies.Utils.Injection;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.UI
{
    public abstract class UIElement : MonoBehaviour, IInitializable
    {
        [Inject] protected UIController ui = null;
        
        protected RectTransform RectTransform { get; private set; }
        /// <summary>
        /// Uses the first touch when there is one, else the mouse position. It returns false when
        /// the RectTransform has not been cached yet (before Initialize) or when the UI controller
        /// or its camera is missing.
        /// </summary>
        protected bool         IsPointerInside
        {
            get
            {
                if (RectTransform == null) return false;
                if (ui == null || ui.uiCamera == null)
                {
                    return false;
                }

                Vector2 pointer;
                if (Input.touchCount < 1)
                {
                    pointer = Input.mousePosition;
                }
                else
                {
                    pointer = Input.GetTouch(0).position;
                }

                Vector2 localPoint;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(RectTransform, pointer, ui.uiCamera, out localPoint);
                return RectTransformUtility.RectangleContainsScreenPoint(RectTransform, pointer, ui.uiCamera);
            }
        }

        public bool IsInitialized { get; private set; }

        /// <summary>
        /// RectTransform is fetched and injection runs before InitializeInternal, so subclasses can
        /// rely on both there. The flag is set only after InitializeInternal returns.
        /// </summary>
        public void Initialize()
        {
            if (IsInitialized) return;

            RectTransform = GetComponent<RectTransform>();
            
            InjectionSystem.Zenject.InjectGameObject(gameObject);
            InitializeInternal();
            
            IsInitialized = true;
        }

        /// <summary>
        /// Runs CleanInternal only once per Initialize; after that, Initialize can run again.
        /// </summary>
        public void Clean()
        {
            if (!IsInitialized) return;

            CleanInternal();

            IsInitialized = false;
        }

        protected abstract void InitializeInternal();
        protected abstract void CleanInternal();
    }
}
