/*
 * Puts the base camp view into horde event mode when the attached Button is clicked. The listener
 * is added in InitializeWidget and removed in CleanWidget, so these two calls must run in pairs.
 */
namespace Zaltanix.Zombies.UI.Widgets.Buttons
{
	using UnityEngine;
	using UnityEngine.UI;
	using Zenject;
	using Zaltanix.Zombies.Controllers.BaseCamps;

	[RequireComponent(typeof(Button))]
	public class HordeEventButton : Widget
	{
		#region Injections

		[Inject] private BaseCampController _baseCampController;

		#endregion

		private Button _button;

		protected override void InitializeWidget()
		{
			_button = GetComponent<Button>();
			_button.onClick.AddListener(OnClick);
		}

		protected override void CleanWidget()
		{
			_button.onClick.RemoveListener(OnClick);
		}

		private void OnClick()
		{
			_baseCampController.View.EnterHordeEvent();
		}
	}
}
