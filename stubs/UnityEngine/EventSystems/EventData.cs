// Stand-in for Unity's BaseEventData and PointerEventData (the Unity engine is not available outside Unity).
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        private readonly EventSystem _eventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            _eventSystem = eventSystem;
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
            pointerId = -1;
            button = InputButton.Left;
        }

        public int pointerId { get; set; }

        public Vector2 position { get; set; }

        public Vector2 pressPosition { get; set; }

        public Vector2 delta { get; set; }

        public InputButton button { get; set; }

        public int clickCount { get; set; }

        public GameObject pointerPress { get; set; }
    }
}
