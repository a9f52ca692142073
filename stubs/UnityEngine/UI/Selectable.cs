// Stand-in for Unity's UI Selectable and ColorBlock (the Unity engine is not available outside Unity).
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        [SerializeField] private Color _normalColor;
        [SerializeField] private Color _highlightedColor;
        [SerializeField] private Color _pressedColor;
        [SerializeField] private Color _disabledColor;
        [SerializeField] private float _colorMultiplier;

        public Color normalColor
        {
            get { return _normalColor; }
            set { _normalColor = value; }
        }

        public Color highlightedColor
        {
            get { return _highlightedColor; }
            set { _highlightedColor = value; }
        }

        public Color pressedColor
        {
            get { return _pressedColor; }
            set { _pressedColor = value; }
        }

        public Color disabledColor
        {
            get { return _disabledColor; }
            set { _disabledColor = value; }
        }

        public float colorMultiplier
        {
            get { return _colorMultiplier; }
            set { _colorMultiplier = value; }
        }

        public static ColorBlock defaultColorBlock
        {
            get
            {
                return new ColorBlock
                {
                    normalColor = new Color32(255, 255, 255, 255),
                    highlightedColor = new Color32(245, 245, 245, 255),
                    pressedColor = new Color32(200, 200, 200, 255),
                    disabledColor = new Color32(200, 200, 200, 128),
                    colorMultiplier = 1f
                };
            }
        }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler
    {
        [SerializeField] private bool _interactable = true;
        [SerializeField] private ColorBlock _colors = ColorBlock.defaultColorBlock;
        [SerializeField] private Graphic _targetGraphic;

        public bool interactable
        {
            get { return _interactable; }
            set { _interactable = value; }
        }

        public ColorBlock colors
        {
            get { return _colors; }
            set { _colors = value; }
        }

        public Graphic targetGraphic
        {
            get { return _targetGraphic; }
            set { _targetGraphic = value; }
        }

        public Image image
        {
            get { return _targetGraphic as Image; }
            set { _targetGraphic = value; }
        }

        protected override void Awake()
        {
            base.Awake();
            if (_targetGraphic == null)
            {
                _targetGraphic = GetComponent<Graphic>();
            }
        }

        public virtual bool IsInteractable()
        {
            if (!_interactable)
            {
                return false;
            }
            for (Transform t = transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.interactable)
                    {
                        return false;
                    }
                    if (group.ignoreParentGroups)
                    {
                        return true;
                    }
                }
            }
            return true;
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsInteractable() && EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(gameObject);
            }
        }
    }
}
