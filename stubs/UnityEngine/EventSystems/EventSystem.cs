// Stand-in for Unity's EventSystem and RaycastResult (the Unity engine is not available outside Unity).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }

        public Vector2 screenPosition;
    }

    [DisallowMultipleComponent]
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> _systems = new List<EventSystem>();

        private bool _selectionGuard;

        public static EventSystem current
        {
            get
            {
                _systems.RemoveAll(s => s == null);
                return _systems.Count > 0 ? _systems[0] : null;
            }
            set
            {
                if (_systems.Remove(value))
                {
                    _systems.Insert(0, value);
                }
            }
        }

        public bool alreadySelecting
        {
            get { return _selectionGuard; }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            if (_selectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            _selectionGuard = true;
            _selectionGuard = false;
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            GameObject hit = PointerInput.HitUiObject();
            if (hit != null)
            {
                raycastResults.Add(new RaycastResult {gameObject = hit, screenPosition = eventData.position});
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            _systems.Add(this);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            _systems.Remove(this);
        }
    }
}
