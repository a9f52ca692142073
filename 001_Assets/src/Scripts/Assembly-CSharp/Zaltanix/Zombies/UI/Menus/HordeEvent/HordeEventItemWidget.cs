/*
 * Shows one item slot in the horde event UI. SetItem adds up the quantities of every warehouse
 * item whose template id matches and looks up the item's static model. InitializeWidget then shows
 * that amount in one of three colour and size styles and loads the icon named after the item id.
 * SetItem must run first; without a static model InitializeWidget cleans and deactivates the
 * widget.
 */
namespace Zaltanix.Zombies.UI.Menus.HordeEvent {
    using Zaltanix.Core.Game.Base.Warehouses;
    using Zaltanix.Game;
    using Zaltanix.Zombies.Utils.Data;
    using Zaltanix.Zombies.UI.Widgets;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;
    using Zenject;

    public class HordeEventItemWidget : Widget {

        #region Files

        [SerializeField]
        Image _icon;

        [SerializeField]
        TextMeshProUGUI _amount;

        [SerializeField]
        Color _staticAmountColor;

        [SerializeField]
        Color _emptyAmountColor;

        [SerializeField]
        Color _defaultAmountColor;

        [SerializeField]
        int _staticAmountFontSize;

        [SerializeField]
        int _emptyAmountFontSize;

        [SerializeField]
        int _defaultAmountFontSize;

        #endregion

        #region Inject

        [Inject]
        IconManager _iconManager;

        [Inject]
        IWarehouse<zaltanix.corebase.Item> _itemWarehouse;

        [Inject]
        GameStaticModel _gameStaticModel;

        #endregion

        #region Data

        int _quantity;
        zaltanix.corebase.ItemStaticModel _itemStaticModel;

        /// <summary>
        /// Picks the static style, but only for quantities other than zero.
        /// </summary>
        bool _isStatic;

        #endregion

        #region Behaviour

        protected override void CleanWidget() {
            
        }

        protected override void InitializeWidget() {
            // An id with no static model cleans and deactivates the widget instead of showing it.
            if(_itemStaticModel == null) {
                Clean();
                gameObject.SetActive(false);
                return;
            }

            // Zero always uses the empty style, even for static items, then static, then default;
            // the number is wrapped in TextMeshPro rich-text color and size tags built from the
            // serialized values.
            if(_quantity == 0) {
                _amount.text = "<color=#" + ColorUtility.ToHtmlStringRGBA(_emptyAmountColor) + "><size=" + _emptyAmountFontSize + ">" + _quantity + "</size></color>";
            } else if(_isStatic) {
                _amount.text = "<color=#" + ColorUtility.ToHtmlStringRGBA(_staticAmountColor) + "><size=" + _staticAmountFontSize + ">" + _quantity + "</size></color>";
            } else {
                _amount.text = "<color=#" + ColorUtility.ToHtmlStringRGBA(_defaultAmountColor) + "><size=" + _defaultAmountFontSize + ">" + _quantity + "</size></color>";
            }

            // The icon key is the item id with _ICON appended.
            _icon.sprite = _iconManager.Get(_itemStaticModel.id + "_ICON");
        }

        public void SetItem(string itemId, bool isStatic) {
            // Starts from zero and adds every matching stack, so stacks of 3 and 4 give 7 and no
            // match leaves 0.
            _quantity = 0;

            foreach(var item in _itemWarehouse.Find(i => i.Template.id == itemId)) {
                _quantity += item.Quantity;
            }

            _itemStaticModel = _gameStaticModel.GetItem(itemId);
            _isStatic = isStatic;
        }

        #endregion
    }
}
