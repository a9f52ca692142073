/*
 * Fills one build-menu category with a widget for each room template of its configured type,
 * taking widgets from a pool when the menu is initialized and returning them to the pool when it
 * is cleaned. Each time the category animates in, it marks itself visible and refreshes every
 * widget's quantities; animating out only clears the visibility flag.
 */
namespace Zaltanix.Zombies.UI.Menus.Build
{
	using System.Collections.Generic;
	using Zaltanix.Core.Game.Utils.ExtensionMethods;
	using Zaltanix.Core.Game.Utils.Pools;
	using Zaltanix.Game;
	using Zaltanix.Zombies.Model.Rooms;
	using Zaltanix.Zombies.UI.Widgets;
	using UnityEngine;
	using Zenject;

	public class BuildMenuCategory : Menu
	{
		[Header("Parameters")]
		public RoomModel.EType category;

		[Header("References")]
		public Transform widgetsParent;

		[Inject(Id = "buildMenuWidgets")]
		private ObjectPool _roomWidgetPool;
		[Inject]
		private GameStaticModel _gameStaticModel;

		private List<BuildRoomWidget> _widgets;

		protected override void InitializeMenu()
		{
			_widgets = new List<BuildRoomWidget>();
			foreach (var roomId in _gameStaticModel.Rooms)
			{
				// Room ids that contain the substring "test" (case-sensitive) are never listed.
				if (roomId.Contains("test")) continue;

				var roomTemplate = _gameStaticModel.GetRoom(roomId);
				// A template gets a widget only if its type string, converted to EType with None
				// passed as the fallback argument, matches this category.
				if (roomTemplate.type.ToEnum(RoomModel.EType.None) != category) continue;

				var provided = _roomWidgetPool.Provide();
				var o = provided.GetComponent<BuildRoomWidget>();
				if (o == null)
				{
					Debug.LogWarning("Object " + provided.name + " has no BuildRoomWidget component, so room " + roomTemplate.id + " will be shown in the category " + this.name);
					continue;
				}

				o.RoomTemplate = roomTemplate;
				o.transform.SetParent(widgetsParent);
				// SetParent keeps the world transform, so the local scale is reset to one after
				// the widget is moved under the container.
				o.transform.localScale = Vector3.one;
				o.Initialize();
				_widgets.Add(o);
			}
		}

		public void OnInAnimationStart()
		{
			IsVisible = true;

			for (int i = 0; i < _widgets.Count; i++)
			{
				_widgets[i].UpdateQuantities();
			}
		}

		public void OnOutAnimationStart()
		{
			IsVisible = false;
		}
		
		protected override void ShowMenu()
		{
			
		}

		protected override void CleanMenu()
		{
			for (int i = 0; i < _widgets.Count; i++)
			{
				_roomWidgetPool.Free(_widgets[i].gameObject);
			}
			_widgets.Clear();
		}

		protected override void HideMenu()
		{

		}
	}
}
