/*
 * Shows one improvement slot in a room's improvement list. The slot holds either a built
 * improvement (Model set through Show) or only a template set through
 * SetRoomImprovementStaticModel. Enable draws it accordingly: a level badge and upgrade marker for
 * a built one, a lock or build marker for an unbuilt one, then the portrait and localized name
 * from the template. Clicks go to the callback given in SetClickCallback.
 */
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Rooms.Improvements;
using Zaltanix.Zombies.UI.Widgets;
using Zaltanix.Zombies.Utils.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.Zombies.Views.Rooms.Improvements
{
    public class RoomImprovementWidgetView : View<RoomImprovement>
    {
        public delegate void OnClicked(RoomImprovementWidgetView widgetView);

        [SerializeField]
        private TextMeshProUGUI _levelLabel;
        [SerializeField]
        private GameObject _levelWidget;
        [SerializeField]
        private Image _portrait;
        [SerializeField]
        private TextMeshProUGUI _nameLabel;
        [SerializeField]
        private GameObject _lockIcon;
        [SerializeField]
        private GameObject _levelUpIcon;

        [SerializeField]
        private Color _lockedColor;

        [Inject]
        private IWarehouse<RoomModel> _roomsWarehouse;

        [Inject]
        private IAssetProvider _assetProvider;

        private OnClicked _clickCallback;

        public RoomImprovementStaticModel StaticModel { get; private set; }
        public RoomModel Room { get; set; }

        public int Index { get; private set; }

        /// <summary>
        /// The callback, template and room are cleared whenever the object is deactivated, so a
        /// reused slot must get StaticModel and Room again before Enable, which reads both.
        /// </summary>
        private void OnDisable()
        {
            _clickCallback = null;
            StaticModel = null;
            Room = null;
        }

        protected override void Show(RoomImprovement model)
        {
            // The room is looked up by id in the warehouse so Enable can compare its level with
            // the improvement's requirements.
            Room = _roomsWarehouse.Find(model.RoomId);
            SetRoomImprovementStaticModel(model.Template);
        }

        public void SetClickCallback(OnClicked clickCallback)
        {
            _clickCallback = clickCallback;
        }

        public void SetRoomImprovementStaticModel(RoomImprovementStaticModel staticModel)
        {
            gameObject.name = staticModel.id;
            StaticModel = staticModel;
        }

        public void SetIndex(int index)
        {
            Index = index;
        }

        public void Enable()
        {
            gameObject.SetActive(true);

            if (Model != null)
            {
                _levelWidget.SetActive(true);
                // Levels are stored from zero and shown from one, so Level 0 displays "1".
                _levelLabel.text = (Model.Level + 1).ToString();
                _lockIcon.SetActive(false);
                _nameLabel.color = Color.white;

                // The upgrade marker appears only below max level and when the room meets
                // UpgradeRoomLevelRequired, the same checks the info widget makes before offering
                // an upgrade.
                if (Model.Level >= Model.MaxLevel)
                {
                    _levelUpIcon.SetActive(false);
                }
                else if (Room.Level >= Model.UpgradeRoomLevelRequired)
                {
                    _levelUpIcon.SetActive(true);
                }
                else
                {
                    _levelUpIcon.SetActive(false);
                }
            }
            else
            {
                _levelWidget.SetActive(false);

                // An unbuilt slot unlocks once the room level reaches the first entry of
                // room_level_required (a requirement of 2 means room level 2 or higher); otherwise
                // it is locked and tinted with _lockedColor.
                if (Room.Level >= StaticModel.room_level_required[0])
                {
                    _levelUpIcon.SetActive(true);
                    _lockIcon.SetActive(false);
                    _nameLabel.color = Color.white;
                }
                else
                {
                    _levelUpIcon.SetActive(false);
                    _lockIcon.SetActive(true);
                    _nameLabel.color = _lockedColor;
                }
            }

            // The portrait is loaded by name from the improvements sprite folder with
            // CleanType.NEVER.
            _portrait.sprite = _assetProvider.ProvideResourceByName<Sprite>(
                $"Zaltanix/Zombies/Sprites/Improvements/{StaticModel.portrait}",
                cleanType: CleanType.NEVER);

            _nameLabel.text = LocalizationSystem.Localize(StaticModel.name, 
                LocalizationSystem.ECategory.Improvements);
        }

        public void Disable()
        {
            gameObject.SetActive(false);
        }

        private void ShowLocked()
        {
            _lockIcon.SetActive(true);
            _levelUpIcon.SetActive(false);
            _nameLabel.color = _lockedColor;
        }

        private void ShowLevelAvailable()
        {
            _lockIcon.SetActive(false);
            _levelUpIcon.SetActive(true);
            _nameLabel.color = Color.white;
        }

        private void ShowNormal()
        {
            _lockIcon.SetActive(false);
            _levelUpIcon.SetActive(false);
            _nameLabel.color = Color.white;
        }

        public void OnButtonClick()
        {
            _clickCallback?.Invoke(this);
        }
    }
}
