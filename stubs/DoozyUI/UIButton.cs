// Stand-in for DoozyUI's UIButton (the DoozyUI asset is not available outside Unity): a click runs its OnClick event unless clicks are disabled.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace DoozyUI
{
    public class UIButton : MonoBehaviour, IPointerClickHandler
    {
        public UnityEvent OnClick = new UnityEvent();

        private bool _allowClicks = true;

        public void EnableButtonClicks()
        {
            _allowClicks = true;
        }

        public void DisableButtonClicks()
        {
            _allowClicks = false;
        }

        public void ExecuteButtonClick()
        {
            if (_allowClicks && isActiveAndEnabled)
            {
                OnClick.Invoke();
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            ExecuteButtonClick();
        }
    }
}
