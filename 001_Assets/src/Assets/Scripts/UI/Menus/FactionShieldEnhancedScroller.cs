/*
 * Builds a fixed set of placeholder clans, one per shield slot, and feeds them to an
 * EnhancedScroller as its delegate. Each clan's visual keys name the shield base, inside base and
 * insignia by slot index, and which keys are added depends on the two show flags. Cell views come
 * from a pool that the factions controller finds by name. While scrolling, the index of the cell
 * at the viewport centre is passed to the callback set with SetOnIndexChanged. Snapping is off
 * while the left mouse button is held.
 */
using Zaltanix.Core.Utils.Extensions;
using Zaltanix.Zombies.Utils.Factions;
using Zaltanix.Zombies.Views.Factions;
using System;
using UnityEngine;
using Zenject;
using Zaltanix.Zombies.UI.Widgets;
using Zaltanix.Zombies.Controllers.Factions;
using EnhancedUI.EnhancedScroller;
using Zaltanix.Frameworks.Clans.Model;
using System.Collections.Generic;

namespace Zaltanix.Zombies.UI.Menus
{
    public class FactionShieldEnhancedScroller : Widget, IEnhancedScrollerDelegate
    {
        #region Serialized Fields
        [SerializeField]
        private string _poolName = "baseShieldCell";
        [SerializeField]
        private int _numberOfShields;
        [SerializeField]
        private bool _showBase;
        [SerializeField]
        private bool _showInsignia;
        public EnhancedScroller scroller;
		#endregion

		#region References          
        private List<IClan> _dataList;
        #endregion

        #region Injected Fields     
        [Inject]
		private FactionsController _factionsController;
		#endregion

		private Action<int> _onIndexChanged;

        protected override void CleanWidget()
        {
            _dataList = null;
            _onIndexChanged = null;
        }

        protected override void InitializeWidget()
        {
            // The list doubles as an initialized flag, so setup runs once until CleanWidget sets
            // it back to null.
            if (_dataList == null)
            {
                scroller.Delegate = this;
                _dataList = new List<IClan>();
                for (int i = 0; i < _numberOfShields; i++)
                {
                    Clan clan = new Clan();
                    ClanDynamicModel clanDynamicModel = new ClanDynamicModel();
                    clanDynamicModel.visuals = new Dictionary<string, string>();
                    if (_showBase)
                    {
                        clanDynamicModel.visuals.Add("ShieldBase", "ShieldBase" + i);
                        clanDynamicModel.visuals.Add("ShieldInsideBase", "ShieldInsideBase" + i);
                        // The base colour is stored as "#" followed by the RGBA hex of grey.
                        clanDynamicModel.visuals.Add("ColorShield", "#" + ColorUtility.ToHtmlStringRGBA(Color.gray));
                    }
                    if (_showInsignia)
                    {
                        clanDynamicModel.visuals.Add("ShieldInsignia", "ShieldInsignia" + i);
                    }
                    
                    clan.AssociateWith(clanDynamicModel);
                    // Ids follow the slot index, giving "Shield id 0", "Shield id 1" and so on.
                    clan.Id = "Shield id " + i;
                    _dataList.Add(clan);
                }
                
                scroller.SetCellController(_factionsController.FindPool(_poolName));
                scroller.scrollerScrolled = OnScrollerScrolled;
                scroller.ReloadData();
            }
        }
		
		public void SetOnIndexChanged(Action<int> onIndexChanged)
        {
        	_onIndexChanged = onIndexChanged;
        }

		private void OnScrollerScrolled(
            EnhancedScroller scroller, Vector2 val, float position)
        {
            // Adding half the viewport size samples the cell at the viewport centre, and the
            // modulo folds the cell index back into the shield range. For example, with 5 shields
            // a cell index of 7 reports 2.
            int index = scroller.GetCellViewIndexAtPosition(position + scroller.ScrollRectSize * 0.5f) % _numberOfShields;
            
            if (_onIndexChanged != null)
            {
            _onIndexChanged(index);
            }
        }

		/// <summary>
		/// Snapping is turned off when the button is pressed so a drag moves freely. It is turned
		/// back on at release so the scroller settles on a cell.
		/// </summary>
		void Update()
		{
			if (Input.GetMouseButtonDown(0))
			{
				EnableSnapping(false);
			}
			else if (Input.GetMouseButtonUp(0))
			{
				EnableSnapping(true);
			}
		}
		
		private void EnableSnapping(bool enabled)
		{
			scroller.snapping = enabled;
		}

        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            return _numberOfShields;
        }

        /// <summary>
        /// Every cell has the same size of 100, whatever its index.
        /// </summary>
        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            return 100f;
        }

        public IEnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            // dataIndex indexes _dataList directly, so the cell count and the list length must
            // agree; both come from _numberOfShields.
            FactionCellView cellData = scroller.GetCellView(_dataList[dataIndex]) as FactionCellView;
            cellData.name = "Cell " + dataIndex;
			
            return cellData;
        }
    }
}
