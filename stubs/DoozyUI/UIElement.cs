// Stand-in for DoozyUI's UIElement (the DoozyUI asset is not available outside Unity): showing activates the element's GameObject, hiding deactivates it at the end of the frame; the animation events are raised at once.
using UnityEngine;

namespace DoozyUI
{
    public class UIElement : MonoBehaviour
    {
        public string elementName = "";
        public bool startHidden;
        public bool isVisible;
        public UnityEngine.Events.UnityEvent onInAnimationsStart = new UnityEngine.Events.UnityEvent();
        public UnityEngine.Events.UnityEvent onInAnimationsFinish = new UnityEngine.Events.UnityEvent();
        public UnityEngine.Events.UnityEvent onOutAnimationsStart = new UnityEngine.Events.UnityEvent();
        public UnityEngine.Events.UnityEvent onOutAnimationsFinish = new UnityEngine.Events.UnityEvent();

        private InitialData _initialData;

        public RectTransform GetRectTransform
        {
            get { return GetComponent<RectTransform>(); }
        }

        public InitialData GetInitialData
        {
            get
            {
                if (_initialData == null)
                {
                    _initialData = new InitialData(GetRectTransform);
                }
                return _initialData;
            }
        }

        private void Awake()
        {
            isVisible = !startHidden;
            if (startHidden)
            {
                UIManager.ScheduleHide(this);
            }
            if (_initialData == null)
            {
                _initialData = new InitialData(GetRectTransform);
            }
        }

        public void Show(bool instant = false)
        {
            UIManager.CancelHide(this);
            bool shown = isVisible && gameObject.activeSelf;
            isVisible = true;
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
            if (!shown)
            {
                onInAnimationsStart.Invoke();
                onInAnimationsFinish.Invoke();
            }
        }

        public void Hide(bool instant = false, bool shouldDisable = true)
        {
            bool shown = isVisible;
            isVisible = false;
            if (shown)
            {
                onOutAnimationsStart.Invoke();
                onOutAnimationsFinish.Invoke();
            }
            if (shouldDisable)
            {
                UIManager.ScheduleHide(this);
            }
        }
    }

    public class InitialData
    {
        public readonly Vector3 startAnchoredPosition;
        public readonly Vector3 startRotation;
        public readonly Vector3 startScale;

        internal InitialData(RectTransform rectTransform)
        {
            if (rectTransform == null)
            {
                startScale = Vector3.one;
                return;
            }
            startAnchoredPosition = rectTransform.anchoredPosition3D;
            startRotation = rectTransform.localEulerAngles;
            startScale = rectTransform.localScale;
        }
    }
}
