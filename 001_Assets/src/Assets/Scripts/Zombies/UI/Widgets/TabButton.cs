/*
 * Switches a tab between selected and deselected looks. Selecting turns the frame white, moves the
 * tab last among its siblings so it draws on top, sets its height to _selectedSizeY and offsets it
 * from its recorded position; deselecting restores the tint, height and position.
 */
using UnityEngine.UI;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.UI.Widgets
{
	public class TabButton : MonoBehaviour, IInitializable
	{
		[SerializeField]
		float _selectedSizeY = 68f;

		[SerializeField]
		float _deselectedSizeY = 60f;

		[SerializeField]
		float _selectedPositionY = -4f;

		[SerializeField]
		Image _frame;

		[SerializeField]
		Button _button;

		[SerializeField]
		Color _deselectedColor;

		RectTransform _rectTransform;

		Vector3 _originalPosition;

		public void Select ()
		{
			Initialize ();

			_frame.color = Color.white;
			transform.SetAsLastSibling ();

			Vector2 size = _rectTransform.sizeDelta;
			size.y = _selectedSizeY;
			_rectTransform.sizeDelta = size;

			Vector3 position = _originalPosition;
			// Subtracting the default of -4 raises the tab: a recorded y of 10 becomes 14.
			position.y -= _selectedPositionY;
			_rectTransform.localPosition = position;
		}

		public void Deselect ()
		{
			Initialize ();

			_frame.color = _deselectedColor;

			Vector2 size = _rectTransform.sizeDelta;
			size.y = _deselectedSizeY;
			_rectTransform.sizeDelta = size;

			_rectTransform.localPosition = _originalPosition;
		}

		/// <summary>
		/// Caches the RectTransform and position on the first call only, so both states measure
		/// from where the tab stood then.
		/// </summary>
		public void Initialize ()
		{
			if (_rectTransform != null)
				return;

			_rectTransform = GetComponent<RectTransform> ();
			_originalPosition = _rectTransform.localPosition;
		}
	}
}
