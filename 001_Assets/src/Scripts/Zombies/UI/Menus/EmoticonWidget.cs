/*
 * Places an icon sprite at a stored world position plus a local offset. Both are applied when the
 * widget shows and again when it hides. Set them before Show, since they are only read at that
 * point.
 */
namespace Zaltanix.Zombies.UI.Menus
{
	using UnityEngine;
	using UnityEngine.UI;

	public class EmoticonWidget : Menu
	{
		[SerializeField] private Image _icon = null;

		private Vector3 _newPosition = default(Vector3);
		private Vector3 _deltaLocalPosition = Vector3.zero;

		public void SetIcon(Sprite sprite)
		{
			_icon.sprite = sprite;
			// Resizes the image to the sprite's own pixel size.
			_icon.SetNativeSize();
		}

		public void SetPosition(Vector3 position)
		{
			_newPosition = position;
		}

		public void AddToLocalPosition(Vector3 localPosition)
		{
			// Replaces any earlier offset rather than adding to it.
			_deltaLocalPosition = localPosition;
		}

		protected override void InitializeMenu() {}

		protected override void CleanMenu() {}

		protected override void ShowMenu()
		{
			OnInAnimationStart();
		}

		protected override void HideMenu()
		{
			OnOutAnimationStart();
		}

		public void OnInAnimationStart()
		{
			transform.position = _newPosition;
			// The offset is applied after the world position, so it is measured from that spot.
			transform.localPosition = transform.localPosition + _deltaLocalPosition;
		}

		public void OnOutAnimationStart()
		{
			OnInAnimationStart();
		}
	}
}
