/*
 * Shows the player's own clan. On show, it snapshots the scene, disables the main camera and
 * requests the clan by the stored id. The reply fills the faction header and a pooled member list
 * sorted by descending elo. Clicking a member opens a contextual widget behind a blocker, unless
 * that member is the leader or kicking is not allowed. A successful kick clears the list and
 * requests the clan again. Abandoning asks for confirmation, sends the leave request and returns
 * to management at once. The user's clan fields are reset only when the server confirms.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using zaltanix.ui;
using Zaltanix.Core.Game.Utils.Pools;
using Zaltanix.Frameworks.Clans.Model;
using Zaltanix.Frameworks.Clans.Systems;
using Zaltanix.Zombies.Model.User;
using Zaltanix.Zombies.Utils;
using Zaltanix.Zombies.Utils.Assets;
using Zaltanix.Zombies.Utils.Localization;
using Zaltanix.Zombies.Views.Factions;
using Zaltanix.Assets.Zaltanix.Zombies.UI.Widgets;

namespace Zaltanix.Zombies.UI.Menus
{
	public class OwnFactionMenu : Menu
	{
		#region Injected Fields
		[Inject(Id = "memberFactionPool")]
		private ObjectPool _memberPool;
		[Inject(Id = "localplayer")]
		private UserModel _player;
		[Inject]
		private ClanSystem _clanSystem;
		[Inject]
		private MenuProvider _menuProvider;
		[Inject]
		private SnapshotCamera _snapshotCamera;
		[Inject(Id = "mainCamera")]
		private CameraBoxedZoom _mainCamera;
		#endregion

		#region Serialized Fields
		[SerializeField] private Transform _scrollContent = null;
		[SerializeField] private FactionView _factionView = null;
		#endregion
		
		#region References
		private readonly List<GameObject> _memberWidgets = new List<GameObject>();
		[HideInInspector]
		public MainMenu mainMenu;
		[SerializeField] private ClanContextualWidget _clanContextualWidget;
		[SerializeField] private GameObject _blocker;
		[SerializeField] private VerticalLayoutGroup _layout;
		#endregion

		protected override void CleanMenu()
		{
			Clear();
		}

		protected override void ShowMenu()
		{
			_snapshotCamera.TakeSnapshot();
			_mainCamera.Camera.enabled = false;
			// The clan arrives asynchronously. The contextual widget is hidden right away so one
			// left from an earlier visit does not show.
			_clanSystem.GetClan(_player.clanId, OnGetResult);
			HideClanContextualWidget();
		}

		private void OnGetResult(IClan clan, EClanOperationError error)
		{
			if (error != EClanOperationError.OK)
			{
				FactionsMenu.ShowClanError(_clanSystem, error);
				return;
			}
			_factionView.UpdateView(clan);
			CreateMembers(clan.Members);
			
			// The layout is rebuilt immediately so the vertical group places the new member
			// widgets in the same frame.
			LayoutRebuilder.ForceRebuildLayoutImmediate(_layout.rectTransform());
		}
		
		protected override void HideMenu()
		{
			Clear();
			_mainCamera.Camera.enabled = true;
		}

		protected override void InitializeMenu()
		{
			_memberPool.Initialize();
		}

		private void Clear()
		{
			for (int i = 0; i < _memberWidgets.Count; i++)
			{
				_memberPool.Free(_memberWidgets[i]);
			}
			_memberWidgets.Clear();
		}

		public void OnAbandonButtonClicked()
		{
			ConfirmationPopup confirmationPopup = _menuProvider.GetMenuNow<ConfirmationPopup>("UI_ConfirmationPopup");
			confirmationPopup.Initialize();
			confirmationPopup.SetLocalPosition(Vector3.zero);
			confirmationPopup.SetAcceptCallback(AbandonClan);
			confirmationPopup.SetDescription(Language.Get("UI_ABANDON_CLAN", "UI"));
			confirmationPopup.SetAcceptText(Language.Get("UI_ACCEPT", "UI"));
			confirmationPopup.Show(false);
		}

		private void AbandonClan()
		{
			LoadingPopup loadingPopup = _menuProvider.GetMenuNow<LoadingPopup>("UI_LoadingPopup");
			loadingPopup.SetLocalPosition(Vector3.zero);
			loadingPopup.SetDescription(LocalizationSystem.Localize("UI_WAITING_SERVER", LocalizationSystem.ECategory.UI));
			loadingPopup.Initialize();
			loadingPopup.Show(false);
			// The menu hides and management opens without waiting for the reply. OnServerReply
			// later handles the result or shows the error.
			_clanSystem.Leave(_player.clanId, OnServerReply);
			Hide(false);
			mainMenu.OnBackToManagement();
			
		}

		private void OnServerReply(EClanOperationError error)
		{
			LoadingPopup loadingPopup = _menuProvider.GetMenuNow<LoadingPopup>("UI_LoadingPopup");
			loadingPopup.Hide(false);
			if (error != EClanOperationError.OK)
			{
				FactionsMenu.ShowClanError(_clanSystem, error);
				return;
			}
			// "none" is the id stored for a player without a clan, and the name and visuals are
			// cleared with it.
			_player.clanId = "none";
			_player.clanName = string.Empty;
			_player.clanVisuals = null;
		}

		public void OnSettingsButtonClicked()
		{

		}

		private void CreateMembers(IEnumerable<IClanMember> members)
		{
			// ResetIndex runs before any member view of this batch is updated.
			MemberFactionView.ResetIndex();
			// Members with the highest elo come first: for example, elos 900, 1200 and 1000 show
			// as 1200, 1000, 900.
			members = members.OrderByDescending(x => x.elo);
			foreach (IClanMember member in members)
			{
				MemberFactionView memberView = _memberPool.Provide().GetComponent<MemberFactionView>();
				// Each member must be a ClanMember instance, or the cast throws.
				memberView.UpdateView((ClanMember) member);
				memberView.OnMemberClicked = OnMemberClick;
				Transform memberTransform = memberView.transform;
				memberTransform.SetParent(_scrollContent);
				memberTransform.localScale = Vector3.one;
				_memberWidgets.Add(memberView.gameObject);
			}
		}

		public void OnBlockerClick()
		{
			HideClanContextualWidget();
		}

		private void OnMemberClick(MemberFactionView memberFactionView)
		{
			// Leaders cannot be targeted, and no member opens the widget when the clan system does
			// not allow kicking.
			if (_clanSystem.IsLeader(memberFactionView.Model.Id, _player.clanId) || !_clanSystem.CanKickPlayers())
			{
				return;
			}
			
			ShowClanContextualWidget();

			_clanContextualWidget.Initialize(memberFactionView.Model.Id, OnKickServerReply);
			
			// The widget is shifted left by half the member row's width; for example, a row 400
			// wide moves it 200 units left. Its world y is then copied from the row so it lines up
			// with the clicked member.
			Vector2 anchoredPosition = (memberFactionView.rectTransform().anchoredPosition);
			anchoredPosition.x -= memberFactionView.rectTransform().sizeDelta.x * 0.5f;
			_clanContextualWidget.rectTransform().anchoredPosition = anchoredPosition;
			anchoredPosition = _clanContextualWidget.transform.position;
			anchoredPosition.y = memberFactionView.transform.position.y;
			_clanContextualWidget.transform.position = anchoredPosition;
			_clanContextualWidget.transform.localScale = Vector2.one;
		}

		private void OnKickServerReply(EClanOperationError error)
		{
			LoadingPopup loadingPopup = _menuProvider.GetMenuNow<LoadingPopup>("UI_LoadingPopup");
			loadingPopup.Hide(false);
			if (error != EClanOperationError.OK)
			{
				FactionsMenu.ShowClanError(_clanSystem, error);
				return;
			}
			
			HideClanContextualWidget();
			
			// Pooled rows are freed before the refetch so the kicked member does not stay in the
			// list.
			Clear();
			_clanSystem.GetClan(_player.clanId, OnGetResult);
		}
		
		/// <summary>
		/// The blocker is shown together with the widget, and OnBlockerClick hides them both.
		/// </summary>
		private void ShowClanContextualWidget()
		{
			_clanContextualWidget.gameObject.SetActive(true);
			_blocker.SetActive(true);
		}

		private void HideClanContextualWidget()
		{
			_clanContextualWidget.gameObject.SetActive(false);
			_blocker.SetActive(false);
		}
		
	}
}
