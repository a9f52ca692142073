using Zenject;

using zaltanix.ui;

using Zaltanix.Zombies.UI.Menus;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Controllers.Rooms;
using Zaltanix.Zombies.Utils.Behaviours.States;

namespace Zaltanix.Zombies.States.MainScene
{
	public class RoomInfoState : State
	{
		#region Menus

		private RoomMenu _roomMenu;

		#endregion

		#region Controllers

		[Inject] private MenuProvider _menuProvider;
		[Inject] private RoomEditorController _roomEditor;

		#endregion

		public RoomModel RoomToShow { get; set; }

		protected override void OnEnter()
		{
			_menuProvider.GetMenu<RoomMenu>("UI_RoomMenu", (menu) => {
				_roomMenu = menu;
				// RoomToShow is copied only when set, so a null value leaves the menu's previous
				// room in place.
				if (RoomToShow != null)
				{
					_roomMenu.roomToShow = RoomToShow;
				}			
				_roomMenu.Initialize();
				_roomMenu.Show(false);
			});
		}

		protected override void OnExit()
		{
			// The menu is fetched again here because the cached reference is not used on exit.
			_menuProvider.GetMenu<RoomMenu>("UI_RoomMenu", (menu) => {
				menu.Hide(false);
			});
		}
	}
}
