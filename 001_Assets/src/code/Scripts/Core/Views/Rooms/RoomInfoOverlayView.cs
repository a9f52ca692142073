/*
 * Shows a clickable info overlay over a room. Show sizes and positions the child canvas from the
 * room's width and height, toggles three notification panels and fills the fighters label with
 * occupied and total slots. Clicking hands the room to the base camp view's room-info mode and
 * releases this overlay through its controller.
 */
using Zaltanix.Zombies.Assets;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Rooms;
using Zaltanix.Zombies.Controllers.Rooms.Improvements;
using Zaltanix.Zombies.Events.Analytics;
using Zaltanix.Zombies.Model.Analytics;
using Zaltanix.Zombies.Model.Analytics.Attributes;
using Zaltanix.Zombies.Model.Analytics.Dimensions;
using Zaltanix.Zombies.Services;
using Zenject;
using UnityEngine;
using Zaltanix.Zombies.Utils.Localization;

namespace Zaltanix.Zombies.Views.Rooms
{
    public class RoomInfoOverlayView : View<RoomModel>
    {
        [Header("Upgrade Notification")]
        public RectTransform upgradeNotification;
        public LocalizedLabel upgradeNotificationLabel;

        [Header("Fighters Notification")]
        public RectTransform fightersNotification;
        public FormattedLocalizedLabel fightersNotificationLabel;

        [Header("Improvements Notification")]
        public RectTransform improvementNotification;
        public LocalizedLabel improvementNotificationLabel;

        [Inject] private BaseCampController _baseCampController;
        [Inject] private RoomController _roomController;
        [Inject] private RoomImprovementsController _roomImprovementsController;
        [Inject] private RoomInfoOverlayController roomInfoOverlayController;

        private RectTransform _canvas;
        private float _referenceWidth;
        private float _referenceHeight;

        private void Awake()
        {
            // GetComponentInChildren also matches this object's own RectTransform. Half the canvas
            // width and its full height become the per-cell size, so Awake must run before the
            // first Show.
            _canvas = gameObject.GetComponentInChildren<RectTransform>();

            _referenceWidth = _canvas.rect.width / 2;
            _referenceHeight = _canvas.rect.height;
        }

        protected override void Show(RoomModel model)
        {
            // Example: a 200 by 100 canvas gives references 100 and 100, so a 2x3 room gets a 200
            // by 300 canvas at local position (4, 5.25).
            var width = _referenceWidth * model.Width;
            var height = _referenceHeight * model.Height;
            
            var rectangle = new Rect((2 * model.Width), 1.75f * (model.Height), width, height);

            _canvas.transform.localPosition = new Vector3(rectangle.x, rectangle.y, 0);
            _canvas.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
            _canvas.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);

            // All three relevance checks return false, so these panels are hidden on every Show.
            upgradeNotification.gameObject.SetActive(IsUpgradeNotificationRelevant());
            fightersNotification.gameObject.SetActive(IsFightersNotificationRelevant());
            improvementNotification.gameObject.SetActive(IsImprovementNotificationRelevant());

            // Only non-null entries of Fighters count as occupied; the label receives that count
            // and FighterSlotsCount as its two format arguments.
            var numberOfFightersInside = 0;
            foreach (var fighter in model.Fighters)
            {
                if (fighter is null)
                {
                    continue;
                }

                numberOfFightersInside++;
            }

            fightersNotificationLabel.Localize(new object[]
            {
                numberOfFightersInside,
                model.FighterSlotsCount
            });
        }

        public override void Clean()
        {
            base.Clean();
        }

        /// <summary>
        /// Returns "orchard" for an Orchard room and otherwise the size as "WxH", e.g. "2x3".
        /// </summary>
        private string CalculatePoolType(RoomModel model)
        {
            if (model is Orchard)
            {
                return "orchard";
            }

            return model.Width + "x" + model.Height;
        }

        private bool IsUpgradeNotificationRelevant()
        {
            return false;
        }

        private bool IsFightersNotificationRelevant()
        {
            return false;
        }

        private bool IsImprovementNotificationRelevant()
        {
            return false;
        }

        public void OnButtonClicked()
        {
            _baseCampController.View.EnterRoomInfoMode(Model);
            roomInfoOverlayController.FreeView();
        }
    }
}
