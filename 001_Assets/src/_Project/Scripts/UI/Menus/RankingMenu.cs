/*
 * Shows the global player ranking in a recycled scroller, along with the first season that has not
 * finished. ShowMenu stops the main camera and then either shows the cached ranking or, when it
 * has expired, shows a loading icon and asks for a refresh. Success and failure both run
 * ShowRanking, which copies the ranking items into _rankingModels for the scroller delegate
 * methods to read by index. A coroutine then swaps the icon for the scroller and reloads it once
 * the frame ends. HideMenu clears the list and hands control back to the main menu.
 */
using Zaltanix.Core.Game.Base.Model.Seasons;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Core.Game.Ranking;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Frameworks.CleanTween;
using Zaltanix.Zombies.Controllers.Ranking;
using Zaltanix.Zombies.Model.Ranking;
using Zaltanix.Zombies.UI.Widgets;
using Zaltanix.Zombies.Utils;
using DoozyUI;
using EnhancedUI.EnhancedScroller;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.Zombies.UI.Menus
{
	public class RankingMenu : Menu, IEnhancedScrollerDelegate
	{
		#region Serialized Props

		[SerializeField] private ScrollRect _scrollRect;
		[SerializeField] private DoozyUI.UIElement _darkBackground;

		[SerializeField] private Image _rankingIcon;

		[SerializeField] private SeasonRankingController _rankingViewController;
		[SerializeField] private EnhancedScroller _enhancedScroller;

		[Header("Season")]
		[SerializeField] private SeasonWidget _seasonWidget;

		#endregion

		#region Injected Props

		[Inject] private RankingController _rankingController;
		[Inject] private IWarehouse<ISeason> _seasonsWarehouse;
		[Inject] private SnapshotCamera _snapshotCamera;
		[Inject(Id = "mainCamera")] private CameraBoxedZoom _mainCamera;
		[Inject] private Core.Game.Base.System.SeasonSystem _seasonSystem;

		#endregion

		public MainMenu MainMenu { get; set; }
		/// <summary>
		/// Backing data for the scroller; it is cleared before each refresh and on hide, and
		/// GetCellView indexes it by dataIndex.
		/// </summary>
		private List<PlayerRankingItemModel> _rankingModels;

		#region Properties

		private const string RANKING_ID = "GLOBAL";

		#endregion

		protected override void InitializeMenu()
		{
			_rankingViewController.Initialize();
			_rankingModels = new List<PlayerRankingItemModel>();

			//Margin for iPhoneX (static value but depending on display method)
			if (IPhoneXDetector.IsIPhoneX)
				_enhancedScroller.padding.left = 62;

			_enhancedScroller.Delegate = this;
		}

		protected override void ShowMenu()
		{
			_snapshotCamera.TakeSnapshot();
			_mainCamera.DisableRendering();

			RefreshPlayerRanking();

			ISeason buildersClubSeason = null;

			// Picks the first non-null season, in warehouse order, that has not finished; if none
			// qualifies, the widget gets null.
			foreach (var season in _seasonsWarehouse)
			{
				if (season == null)
					continue;

				if (_seasonSystem.HasFinished(season.Id))
					continue;

				buildersClubSeason = season;
				break;
			}

			_seasonWidget.UpdateView(buildersClubSeason);
		}

		protected override void CleanMenu()
		{

		}

		protected override void HideMenu()
		{
			_mainCamera.EnableRendering();
			ClearRanking();
			_seasonWidget.Clean();
			MainMenu.OnBackToManagement();
		}

		#region Public Methods

		private void ClearRanking()
		{
			_rankingModels.Clear();
		}

		#endregion

		#region Private Methods

		private void RefreshPlayerRanking()
		{
			ClearRanking();

			//Request ranking content if get ranking data is expired
			if (_rankingController.IsRankingExpired(RANKING_ID))
			{
				_rankingIcon.gameObject.SetActive(true);
				_enhancedScroller.gameObject.SetActive(false);
				// Both callbacks show whatever ranking is cached, so a failed refresh still swaps
				// out the loading icon while the menu is active.
				_rankingController.RefreshRanking(RANKING_ID, () => ShowRanking(), () => ShowRanking());
				return;
			}

			ShowRanking();
		}

		private void ShowRanking()
		{
			// A null ranking leaves the list empty, so the scroller reloads with zero cells.
			PlayerRankingModel rankingModel = (PlayerRankingModel) _rankingController.GetRanking(RANKING_ID);

			if (rankingModel != null)
			{
				int rankCount = rankingModel.GetRankingCount();

				for (int i = 0; i < rankCount; i++)
				{
					PlayerRankingItemModel item = (PlayerRankingItemModel) rankingModel.GetRankingItem(i);
					_rankingModels.Add(item);
				}
			}

			// A coroutine can only start on an active object, so if the menu is inactive when a
			// refresh returns, the items are added but the layout is not reloaded.
			if (gameObject.activeInHierarchy)
			{
				StartCoroutine(RefreshLayout());
			}
		}

		private IEnumerator RefreshLayout()
		{
			_rankingIcon.gameObject.SetActive(false);
			_enhancedScroller.gameObject.SetActive(true);

			//Wait until the end of frame for not broke layout
			yield return new WaitForEndOfFrame();
			// Scrolls to the top, since 1 is the top for the vertical normalised position, before
			// reloading.
			_scrollRect.verticalNormalizedPosition = 1f;
			_enhancedScroller.SetCellController(_rankingViewController);
			//Refresh data for update base controller properties
			_enhancedScroller.ReloadData();
		}

		#endregion

		#region Callbacks

		public void OnInAnimationStart()
		{
			if (_darkBackground != null)
			{
				_darkBackground.Show();
			}
		}

		public void OnOutAnimationStart()
		{
			if (_darkBackground != null)
			{
				_darkBackground.Hide();
			}
		}

		public int GetNumberOfCells(EnhancedScroller scroller)
		{
			return _rankingModels != null ? _rankingModels.Count : 0;
		}

		public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
		{
			return 59.6f;
		}

		public IEnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
		{
			var ranking = scroller.GetCellView(_rankingModels[dataIndex]);

			var playerRankingView = ranking as Views.Ranking.PlayerRankingView;

			// Ranks are shown 1-based, so cell index 0 shows position 1.
			playerRankingView.SetRankingPosition(cellIndex + 1);

			return playerRankingView;
		}
		
		#endregion
	}
}
