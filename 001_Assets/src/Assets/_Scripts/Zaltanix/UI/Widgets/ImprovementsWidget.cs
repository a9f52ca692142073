/*
 * Lists a room's improvements as widget views and opens an info pop-up for the one tapped. Show
 * resets the selection, initializes and hides the pop-up, then builds one view per improvement
 * template id of the room. A built improvement reuses or creates a controller view, an unbuilt one
 * takes a pooled view that carries only the static model, and the room's built main improvement is
 * left out. Clean hands every tracked view back to the controller. After a build or upgrade, the
 * pop-up calls OnRoomImprovementUpgraded, which binds a newly created improvement to its view and
 * raises OnImprovementUpgraded.
 */
using System.Collections.Generic;
using Zaltanix.Game;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Rooms.Improvements;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Rooms.Improvements;
using Zaltanix.Zombies.Utils.Localization;
using Zaltanix.Zombies.Views.Rooms.Improvements;
using UnityEngine;
using Zaltanix.Zombies.Widgets.Rooms.Improvements;
using Zaltanix.Core.Game.Base.Warehouses;
using Zenject;

namespace Zaltanix.Zombies.UI.Widgets
{
	public class ImprovementsWidget : View<RoomModel>
	{
		public delegate void ImprovementEvent (RoomImprovementWidgetView widget);
		
		[SerializeField]
		private RoomImprovementInfoWidget _roomImprovementInfoWidget;

		[SerializeField]
		private Transform _widgetsContainer;
		[SerializeField]
		private LocalizedLabel _noImprovementsLabel;

#pragma warning disable 0649

		[Inject]
		private RoomImprovementViewController _roomImprovementViewController;

		[Inject]
		private GameStaticModel _gameStaticModel;

        [Inject]
        private  BaseCampController _baseCampController;

		[Inject]
		private IWarehouse<RoomModel> _roomWarehouse;
#pragma warning restore 0649

		/// <summary>
		/// Every view that this widget added, so Clean can free them; a view found already shown by
		/// the controller is not added again.
		/// </summary>
		private readonly List<RoomImprovementWidgetView> _widgets = new List<RoomImprovementWidgetView>();
		// Contains the selected widget view
		private RoomImprovementWidgetView _selectedWidgetView;
        /// <summary>
        /// Starts as an empty handler, so Invoke works when nobody has subscribed.
        /// </summary>
        public ImprovementEvent OnImprovementUpgraded = DefaultAction;
        
		private static void DefaultAction(RoomImprovementWidgetView widget)
        {
            
        }
		protected override void Show (RoomModel model)
		{
			// OnRoomImprovementUpgraded reads this selection, so it is only valid after a click.
			_selectedWidgetView = null;

			_roomImprovementInfoWidget.Initialize ();
			_roomImprovementInfoWidget.Hide ();

			RefreshImprovements (model);
		}

        
		public override void Clean ()
		{
			foreach (RoomImprovementWidgetView widgetView in _widgets)
			{
				_roomImprovementViewController.FreeView (widgetView);
			}

			_widgets.Clear ();
			_roomImprovementInfoWidget.gameObject.SetActive (false);
			_selectedWidgetView = null;

			base.Clean ();
		}

		public void HideRoomImprovementInfoWidget ()
		{
			_roomImprovementInfoWidget.Hide ();
		}

		/// <summary>
		/// The list is built only if at least one template counts as upgradable; defense
		/// improvements are still listed in that case, because only the count skips them.
		/// </summary>
		private void RefreshImprovements (RoomModel room)
		{
			if (HasUpgradableImprovements (room))
			{
				_noImprovementsLabel.gameObject.SetActive (false);

				foreach (string improvementTemplateId in room.Template.improvements)
				{
					RoomImprovement improvement = room.GetImprovement (improvementTemplateId);
					RoomImprovementStaticModel improvementTemplate = _gameStaticModel.GetRoomImprovement (improvementTemplateId);
					RoomImprovementWidgetView widgetView;

					// If the improvement exists show it (it's already created),
					//	if not show its static model instead; such an improvement
					//	can't be upgraded, only created
					if (improvement != null)
					{
						// The main improvement is left out only when it exists; an unbuilt
						// template always gets a view.
						if (IsMainImprovement (room, improvement))
						{
							continue;
						}

						widgetView = RefreshImprovement (room, improvement);
					}
					else
					{
						widgetView = RefreshImprovement (room, improvementTemplate);
					}

					widgetView.transform.SetParent (_widgetsContainer);
				}
			}
			else
			{
				_noImprovementsLabel.gameObject.SetActive (true);
			}
		}

		private bool HasMainImprovement (RoomModel room)
		{
			return room.MainImprovement != null;
		}

		// Can upgrade = there are improvements no main and no defense
		private bool HasUpgradableImprovements (RoomModel room)
		{
			// Example: templates [main, defense] give a count of 0, so the no-improvements label
			// shows and nothing is listed; adding a production template makes the count 1.
			int improvementsToUpgradeQuantity = 0;

			foreach (string improvementTemplateId in room.Template.improvements)
			{
				if (IsMainImprovement (room, improvementTemplateId))
				{
					continue;
				}

				RoomImprovementStaticModel improvementTemplate = _gameStaticModel.GetRoomImprovement (improvementTemplateId);

				if (improvementTemplate.type == "Defense")
				{
					continue;
				}

				improvementsToUpgradeQuantity++;
			}

			return improvementsToUpgradeQuantity > 0;
		}

		private bool IsMainImprovement (RoomModel room, RoomImprovement improvement)
		{
			return HasMainImprovement (room) && room.MainImprovement.Id == improvement.Id;
		}

		private bool IsMainImprovement (RoomModel room, string improvementTemplateId)
		{
			return HasMainImprovement (room) && room.MainImprovement.Template.id == improvementTemplateId;
		}

		private RoomImprovementWidgetView RefreshImprovement (RoomModel room, RoomImprovement improvement)
		{
			// Reuses a view that the controller already shows for this id; only a new view is
			// parented, indexed, given the click callback and tracked in _widgets.
			RoomImprovementWidgetView view = _roomImprovementViewController.Find (
				delegate(RoomImprovement model) {
				return model != null && model.Id == improvement.Id;
			}
			);

			if (view == null)
			{
				view = _roomImprovementViewController.Show (improvement);
				view.transform.SetParent (_widgetsContainer);
				_widgets.Add (view);

				int improvementIndex = room.IndexOfImprovement (improvement.TemplateId);
				view.SetIndex (improvementIndex);

				view.SetClickCallback (OnRoomImprovementWidgetViewClick);
				view.Enable ();
			}

			return view;
		}

		private RoomImprovementWidgetView RefreshImprovement (RoomModel room, RoomImprovementStaticModel improvementTemplate)
		{
			// An unbuilt improvement has no model, so a pooled view is given the room and static
			// model directly.
			RoomImprovementWidgetView view = _roomImprovementViewController.Pool.Provide ().GetComponent<RoomImprovementWidgetView> ();
			view.transform.SetParent (_widgetsContainer);
			_widgets.Add (view);

			int improvementIndex = room.IndexOfImprovement (improvementTemplate.id);
			view.Room = room;
			view.SetIndex (improvementIndex);

			view.SetClickCallback (OnRoomImprovementWidgetViewClick);
			view.SetRoomImprovementStaticModel (improvementTemplate);
			view.Enable ();

			return view;
		}

		public bool IsRoomImprovementInfoWidgetVisible ()
		{
			return _roomImprovementInfoWidget.gameObject.activeInHierarchy;
		}

		/// <summary>
		/// The pop-up is activated before Show and moved onto the tapped view afterwards; it
		/// receives either the built improvement or, if there is none, the static model.
		/// </summary>
		private void OnRoomImprovementWidgetViewClick (RoomImprovementWidgetView widgetView)
		{			
			_selectedWidgetView = widgetView;

			_roomImprovementInfoWidget.gameObject.SetActive(true);

			RoomImprovement improvement = widgetView.Model;

			if (improvement != null) {
				_roomImprovementInfoWidget.Show (Model, improvement, OnRoomImprovementUpgraded);
			} else {
				_roomImprovementInfoWidget.Show (Model, widgetView.StaticModel, OnRoomImprovementUpgraded);
			}

			_roomImprovementInfoWidget.transform.position = widgetView.transform.position;
		}

		

		public void OnRoomEditButtonClick ()
		{
            _baseCampController.View.EnterRoomImprovementsEditMode (Model, null);	
		}

		/// <summary>
		/// When the selected view showed only a template, the room's references are resolved again
		/// and the new improvement is looked up by template id, so the view can switch to it; if
		/// none is found, the view keeps the template.
		/// </summary>
		public void OnRoomImprovementUpgraded ()
		{
			if (_selectedWidgetView.Model == null)
			{
				_roomWarehouse.ResolveReferences (Model);
				RoomImprovement improvement = Model.GetImprovement (_selectedWidgetView.StaticModel.id);

				if (improvement != null)
				{
					_selectedWidgetView.UpdateView(improvement);
				}		
			}

			_selectedWidgetView.Enable ();
            OnImprovementUpgraded.Invoke(_selectedWidgetView);
		}
	}
}
