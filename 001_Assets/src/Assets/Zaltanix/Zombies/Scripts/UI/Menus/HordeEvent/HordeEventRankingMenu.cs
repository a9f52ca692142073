/*
 * Shows the player ranking of a horde event in a recycling scroller. ShowMenu clears the old rows.
 * If the ranking cache is expired, it asks the horde event system to refresh it behind a loading
 * popup; otherwise it uses the cached ranking. ShowRanking copies the ranking items into
 * _rankingModels, which the scroller reads back through the IEnhancedScrollerDelegate methods to
 * size and build the cells.
 */
using System.Collections.Generic;
using zaltanix.ui;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Messaging;
using Zaltanix.Zombies.Controllers.Ranking;
using Zaltanix.Zombies.Model.Ranking;
using Zaltanix.Zombies.Systems.HordeEvent;
using Zaltanix.Zombies.UI.Widgets;
using Zaltanix.Zombies.Utils.Localization;
using Zaltanix.Zombies.Model.HordeEvent;
using DoozyUI;
using EnhancedUI.EnhancedScroller;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Zaltanix.Zombies.Views.Ranking;

namespace Zaltanix.Zombies.UI.Menus.HordeEvent
{
    public class HordeEventRankingMenu : Menu, IEnhancedScrollerDelegate
    {
        [Inject]
        private RankingViewController _rankingViewController;

        [Inject]
        private RankingController _rankingController;

        [Inject]
        private MenuProvider _menuProvider;

        [Inject]
        private HordeEventSystem _hordeEventSystem;

        [SerializeField]
        private ScrollRect _scrollRect;

        [SerializeField]
        private EnhancedScroller _enhancedScroller;

        /// <summary>
        /// Rows backing the scroller; it is created in InitializeMenu and refilled on each show.
        /// </summary>
        private List<PlayerRankingItemModel> _rankingModels;

        /// <summary>
        /// Used only for the expiry check; the ranking itself is looked up by the event id in
        /// ShowRanking.
        /// </summary>
        private const string RANKING_ID = "EVENT";

        private HordeEventModel _hordeEvent;

        protected override void CleanMenu()
        {

        }

        protected override void HideMenu()
        {
            ClearRanking();
        }

        protected override void InitializeMenu()
        {
            _rankingModels = new List<PlayerRankingItemModel>();
            _enhancedScroller.Delegate = this;
        }

        protected override void ShowMenu()
        {
            RefreshPlayerRanking();
        }

        public void SetEvent(HordeEventModel hordeEvent)
        {
            _hordeEvent = hordeEvent;
        }

        private void RefreshPlayerRanking()
        {
            ClearRanking();

            if (_rankingController.IsRankingExpired(RANKING_ID))
            {
                // The scroller stays hidden while the request runs, and ShowRanking reactivates
                // it.
                _enhancedScroller.gameObject.SetActive(false);
                LoadingPopup loadingPopup = _menuProvider.GetMenuNow<LoadingPopup>("UI_LoadingPopup");
                loadingPopup.SetLocalPosition(Vector3.zero);
                loadingPopup.SetDescription(LocalizationSystem.Localize("UI_WAITING_SERVER"));
                loadingPopup.Initialize();
                loadingPopup.Show();

                // Success and error both hide the popup and show the cached ranking, so a failed
                // refresh still displays whatever data is stored.
                _hordeEventSystem.RefreshRanking(_hordeEvent, () => {
                    loadingPopup.Hide();
                    ShowRanking();
                }, (errorCode) => {
                    loadingPopup.Hide();
                    ShowRanking();
                });
            }
            else 
            {
                ShowRanking();
            }
        }

        private void ClearRanking()
        {
            _rankingModels.Clear();
            _enhancedScroller.ClearAll();
        }

        private void ShowRanking()
        {
            // With no event set, the scroller is left as it is, which after an expiry check means
            // hidden.
            if (_hordeEvent == null) return;

            _enhancedScroller.gameObject.SetActive(true);
            PlayerRankingModel ranking = (PlayerRankingModel)_rankingController.GetRanking(_hordeEvent.Id);
            if (ranking != null)
            {
                for (int rankingIndex = 0, rankingCount = ranking.GetRankingCount(); rankingIndex < rankingCount; rankingIndex++)
                {
                    var playerRankingModel = (PlayerRankingItemModel)ranking.GetRankingItem(rankingIndex);
                    _rankingModels.Add(playerRankingModel);
                }

                // Rows are drawn from the "event" cell pool of the ranking view controller before
                // the scroller reloads.
                _enhancedScroller.SetCellController(_rankingViewController.FindPool("event"));
                _enhancedScroller.ReloadData();
            }
        }

        public override void BindModel(IModel model)
        {
            SetEvent(model as HordeEventModel);
        }

        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            return _rankingModels != null ? _rankingModels.Count : 0;
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            // Each row has a fixed height, whatever its data.
            return 59.6f;
        }

        public IEnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            var rankingView = scroller.GetCellView(_rankingModels[dataIndex]) as PlayerRankingView;
            // Ranks are 1-based from the cell index, e.g. cell 0 shows position 1.
            rankingView.SetRankingPosition(cellIndex + 1);

            return rankingView;
        }
    }
}
