/*
 * Lists clans the player can join. On show, it snapshots the scene, disables the main camera,
 * shows a loading popup and asks the clan system for suggestions. Ending an edit in the search
 * field clears the results and sends either a name search or another suggestion request. Each
 * server reply hides the popup and then shows a localized error or fills the scroll content with
 * pooled join views. Joining through a view copies the clan's id, name and visuals into the local
 * user model and moves the UI to the own-faction state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using zaltanix.ui;
using Zaltanix.Core.Game.Utils.Pools;
using Zaltanix.Frameworks.Clans;
using Zaltanix.Frameworks.Clans.Model;
using Zaltanix.Frameworks.Clans.Systems;
using Zaltanix.Zombies.Controllers;
using Zaltanix.Zombies.Model.User;
using Zaltanix.Zombies.Utils;
using Zaltanix.Zombies.Utils.Assets;
using Zaltanix.Zombies.Utils.Localization;
using Zaltanix.Zombies.Views.Factions;

namespace Zaltanix.Zombies.UI.Menus
{
	public class FactionsMenu : Menu
	{
		#region Injected Fields
		[Inject(Id = "localplayer")]
		private UserModel _player;
		[Inject(Id = "factionPool")]
		private ObjectPool _factionPool;
		[Inject]
		private ClanSystem _clanSystem;
		[Inject]
		private MenuProvider _menuProvider;
		[Inject]
		private SnapshotCamera _snapshotCamera;
		[Inject(Id = "mainCamera")]
		private CameraBoxedZoom _mainCamera;
		[Inject]
		private UIController _uiController;
		#endregion

		#region Serialized Fields
		[SerializeField] private Transform _scrollContent = null;
		[SerializeField] private InputField _searchInput = null;
		#endregion

		#region References
		private readonly List<GameObject> _factionWidgets = new List<GameObject>();
		[HideInInspector]
		public MainMenu mainMenu;
		private CanvasGroup _canvasGroup = null;
		#endregion

		protected override void CleanMenu()
		{
			Clear();
		}

		protected override void ShowMenu()
		{
			_snapshotCamera.TakeSnapshot();
			_mainCamera.Camera.enabled = false;
			_canvasGroup.interactable = true;
			ClearFactionPool();
			_searchInput.text = string.Empty;
			// The listener is added on each show, and Clear, run from CleanMenu, removes every
			// listener from the field.
			_searchInput.onEndEdit.AddListener(OnEndEdit);
			LoadingPopup loadingPopup = _menuProvider.GetMenuNow<LoadingPopup>("UI_LoadingPopup");
			loadingPopup.SetLocalPosition(Vector3.zero);
			loadingPopup.SetDescription(LocalizationSystem.Localize("UI_WAITING_SERVER", LocalizationSystem.ECategory.UI));
			loadingPopup.Initialize();
			loadingPopup.Show(false);
			// Results arrive later through OnFindClansServerReplyCallback, which also hides the
			// popup shown above.
			_clanSystem.FindSuggestions(OnFindClansServerReplyCallback);
		}

		protected override void HideMenu()
		{
			_mainCamera.Camera.enabled = true;
		}

		protected override void InitializeMenu()
		{
			_factionPool.Initialize();
			_canvasGroup = GetComponent<CanvasGroup>();
		}
		
		public void OnCreateFactionButtonClicked()
		{
			_uiController.TransitionTo(UIController.EState.CreateFaction);
		}

		public void OnEndEdit(string text)
		{
			ClearFactionPool();
			LoadingPopup loadingPopup = _menuProvider.GetMenuNow<LoadingPopup>("UI_LoadingPopup");
			loadingPopup.SetLocalPosition(Vector3.zero);
			loadingPopup.SetDescription(LocalizationSystem.Localize("UI_WAITING_SERVER", LocalizationSystem.ECategory.UI));
			loadingPopup.Initialize();
			loadingPopup.Show(false);
			// Empty or whitespace-only text falls back to suggestions instead of a name search.
			if (text.Trim() == string.Empty)
			{
				_clanSystem.FindSuggestions(OnFindClansServerReplyCallback);
			}
			else
			{
				_clanSystem.Find(text, OnFindClansServerReplyCallback);
			}
		}

		/// <summary>
		/// The popup is hidden before the error check, so it closes on failure as well as on
		/// success.
		/// </summary>
		private void OnFindClansServerReplyCallback(IEnumerable<IClan> clans, EClanOperationError error)
		{
			LoadingPopup loadingPopup = _menuProvider.GetMenuNow<LoadingPopup>("UI_LoadingPopup");
			loadingPopup.Hide(false);
			if (error != EClanOperationError.OK)
			{
				ShowClanError(_clanSystem, error);
				return;
			}
			CreateFactions(clans);
		}

		private void Clear()
		{
			ClearFactionPool();
			_searchInput.onEndEdit.RemoveAllListeners();
		}

		/// <summary>
		/// Each tracked widget goes back to the pool and the tracking list is emptied, so a new
		/// batch of results never mixes with the previous one.
		/// </summary>
		private void ClearFactionPool()
		{
			foreach (GameObject member in _factionWidgets)
			{
				_factionPool.Free(member);
			}
			_factionWidgets.Clear();
		}

		private void CreateFactions(IEnumerable<IClan> clans)
		{
			foreach (IClan clan in clans)
			{
				FactionJoinView factionView = _factionPool.Provide().GetComponent<FactionJoinView>();
				factionView.OnEnterClanCallback = OnEnterClanCallback;
				factionView.UpdateView(clan);
				_factionWidgets.Add(factionView.GameObject);
				Transform factionTransform = factionView.transform;
				factionTransform.SetParent(_scrollContent);
				// The scale is reset to one after reparenting so the pooled view appears at its
				// normal size inside the scroll content.
				factionTransform.localScale = Vector3.one;
			}
		}

		/// <summary>
		/// Join views receive this as their callback. On success, the clan's visual elements are
		/// copied key by key into a new dictionary owned by the player model.
		/// </summary>
		private void OnEnterClanCallback(IClan clan, EClanOperationError error)
		{
			LoadingPopup loadingPopup = _menuProvider.GetMenuNow<LoadingPopup>("UI_LoadingPopup");
			loadingPopup.Hide(false);
			if (error != EClanOperationError.OK)
			{
				ShowClanError(_clanSystem, error);
				return;
			}
			_player.clanId = clan.Id;
			_player.clanName = clan.Name;
			Dictionary<string, string> visuals = new Dictionary<string, string>();
			foreach (string visualElement in clan.VisualElements)
			{
				visuals.Add(visualElement, clan.GetVisualValue(visualElement));
			}
			_player.clanVisuals = visuals;
			_uiController.TransitionTo(UIController.EState.OwnFaction);
		}

		/// <summary>
		/// Every error uses the UI_ERROR title, and its description key is "ER_" plus the enum
		/// name. Only InCooldownToLeave formats the description with the remaining time before
		/// joining, converted to readable text.
		/// </summary>
		public static void ShowClanError(ClanSystem clanSystem, EClanOperationError error)
		{
			string title;
			string description;
			switch (error)
			{
				case EClanOperationError.InCooldownToLeave:
					int timeToJoin = clanSystem.CalculateRemainigTimeToJoin();
					title = LocalizationSystem.Localize("UI_ERROR", LocalizationSystem.ECategory.UI);
					description = string.Format(LocalizationSystem.Localize("ER_" + error.ToString(), LocalizationSystem.ECategory.Errors), timeToJoin.ToReadableTime());
					break;
				default:
					title = LocalizationSystem.Localize("UI_ERROR", LocalizationSystem.ECategory.UI);
					description = LocalizationSystem.Localize("ER_" + error.ToString(), LocalizationSystem.ECategory.Errors);
					break;
			}

			DoozyUI.UIManager.ShowNotification("Notification-Zombies", 3.5f, false, title, description);
		}
	}
}
