/*
 * Shows one quest group, chosen by the serialized id, in place of the live scene. The group is
 * looked up once in InitializeMenu, and ShowMenu snapshots and stops the main camera before
 * drawing the view. HideMenu turns rendering back on, clears the view and refreshes the main
 * menu's buttons.
 */
using System.Collections.Generic;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Core.Game.Quests;
using Zaltanix.Zombies.Controllers.Quests;
using Zaltanix.Zombies.Utils;
using Zaltanix.Zombies.Views.Quests;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.UI.Menus
{
	public class QuestGroupMenu : Menu
	{
		[Header("Parameters")]
		[SerializeField] private string id;
		[SerializeField] private QuestGroupView _questGroupView;

		[HideInInspector] public MainMenu MainMenu;
		
		[Inject] private QuestController _questController;
		[Inject] private IWarehouse<QuestGroup> _questsGroupsWarehouse;
		[Inject] private SnapshotCamera _snapshotCamera;
		[Inject(Id = "mainCamera")] private CameraBoxedZoom _mainCamera;

		private QuestGroup _questGroup;
		private List<QuestView> _questViewsList;

		private QuestGroup _questGroupModel;
		
		protected override void InitializeMenu()
		{
			_questGroupModel = _questsGroupsWarehouse.Find(id);
		}

		protected override void ShowMenu()
		{
			_snapshotCamera.TakeSnapshot();
			_mainCamera.DisableRendering();

            // Camera rendering is already off at this point, so a missing group leaves the menu
            // empty until it is hidden, which turns rendering back on.
            if (_questGroupModel == null)
            {
				Debug.LogError( "No quests group with id " + id + " was found in the warehouse. Check it is being sent by the server as part of the dynamic model and it's loaded in the warehouse.");
                return;
            }

            _questGroupView.UpdateView(_questGroupModel);
		}

		protected override void CleanMenu()
		{
			_questGroupView.Clean();
		}

		protected override void HideMenu()
		{
			_mainCamera.EnableRendering();

			if (_questGroupView != null)
			{
				_questGroupView.Clean();
			}

			if (MainMenu != null)
				MainMenu.UpdateButtonsRelevantInfo();
		}

		public void OnInAnimationStart()
		{
        }

		public void OnOutAnimationStart()
		{
        }

		/// <summary>
		/// Hides the menu first, then tells the main menu to return to management; MainMenu must be
		/// set, or this call throws.
		/// </summary>
		public void OnCloseButtonClick()
		{
			Hide(false);
			MainMenu.OnBackToManagement();
		}
	}
}
