/*
 * Shows build progress over a room under construction. For rooms owned by the injected player
 * faction, Show enables the canvas and caches the next level's build duration. For any other
 * faction it hides the canvas. It then takes a building mesh from a pool keyed by room size, moves
 * to the room's grid origin and subscribes to SecondElapsedEvent. Each elapsed second recomputes
 * the remaining time, label and fill. Clean returns the mesh to the pool and unsubscribes.
 */
using System;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Systems.Rooms;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Utils.Data;
using zaltanix.coreserver.controllers;
using Zaltanix.Frameworks.Assertion.Systems;
using Zaltanix.Messaging;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Directors;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.Zombies.Views.Rooms {
    public class RoomBuildingInfoView : View<RoomModel>, IEventSubscriber {
        public TextMeshProUGUI RemainingTimeLabel;
        public Image TimeFilledImage;
        public Transform BuildingAssetPivot;
        public Canvas ContentCanvas;
        [Range(0, 1)] public float updateCycle;

        [Inject] private RoomSystem _roomsSystem;
        [Inject(Id = "RoomBuildingAssetPool")] private PoolByType _roomBuildingAssetPool;
        [Inject(Id = "player")] private Faction _playerFaction;
        [Inject] private BaseCampController _baseCampController;

        [Inject] private IMessageBus _messageBus;
        [Inject] private IAssertionSystem _assertionSystem;

        /// <summary>
        /// Build duration of the next level, cached at Show; it is the divisor for the progress
        /// fill.
        /// </summary>
        private float _totalBuildingTime;
        private GameObject _buildingAsset;

        protected override void Show(RoomModel model) {
            if (_playerFaction == model.Faction)
            {
                ContentCanvas.enabled = true;
                // Level + 1 is used because the time shown is for the level being built, not the
                // current one.
                _totalBuildingTime = model.Building.GetBuildDuration(model.Level + 1);
                TimeFilledImage.fillAmount = 0;
                RemainingTimeLabel.text = _roomsSystem.FormatBuildingTime(_roomsSystem.CalculateBuildRemainingTime(Model.Id, Model.Level + 1));
            }
            else
            {
                ContentCanvas.enabled = false;
            }
            
            // Any mesh from an earlier Show goes back to the pool before a new one is taken, so a
            // reused view holds at most one pooled asset.
            FreeMesh(_buildingAsset);
            _buildingAsset = ProvideMesh(model, BuildingAssetPivot);
            RefreshPosition(model);
            RefreshTimeLeft();
            SubscribeToEvents();
        }

        /// <summary>
        /// Orchard templates use the key "orchard"; every other room uses its size, so a 3 by 2
        /// room asks the pool for "3x2".
        /// </summary>
        private GameObject ProvideMesh(RoomModel room, Transform parent) {
            string roomName;

            if (room.Template.type.Equals("orchard")) {
                roomName = "orchard";
            }
            else {
                roomName = room.Width + "x" + room.Height;
            }

            var assetObject = _roomBuildingAssetPool.Provide(roomName);

            // If the pool yields null, the assertion system reports it and null is returned;
            // FreeMesh then treats that null as nothing to free.
            if (_assertionSystem.IsEqual(null, assetObject,
                    "Unable to provide object for type ")) {
                return null;
            }

            assetObject.transform.SetParent(parent);
            assetObject.transform.localPosition = Vector3.zero;

            return assetObject;
        }

        /// <summary>
        /// Returns false for a null mesh, otherwise whatever the pool's Free returns.
        /// </summary>
        private bool FreeMesh(GameObject mesh) {
            if (mesh == null) {
                return false;
            }

            return _roomBuildingAssetPool.Free(mesh);
        }

        private void RefreshPosition(RoomModel room) {
            var mouseToGrid = _baseCampController.View.mouseToGrid;
            transform.position = mouseToGrid.ConvertToWorldPosition(room.X, room.Y);
        }

        public override void Clean() {
            // The mesh goes back to the pool and the reference is cleared, so a later Show or
            // Clean does not free it twice.
            _totalBuildingTime = 0;

            FreeMesh(_buildingAsset);
            _buildingAsset = null;

            UnSubscribeToEvents();

            base.Clean();
        }

        /// <summary>
        /// Fill is 1 minus the remaining share of the total; with 600 total and 150 left it is
        /// 0.75.
        /// </summary>
        private void RefreshTimeLeft() {
            var timeLeft = _roomsSystem.CalculateBuildRemainingTime(Model.Id, Model.Level + 1);
            RemainingTimeLabel.text = _roomsSystem.FormatBuildingTime(timeLeft);
            TimeFilledImage.fillAmount = 1 - (timeLeft / _totalBuildingTime);
        }

        #region Event Handling

        public bool IsSubscribed { get; private set; }

        /// <summary>
        /// The IsSubscribed guard keeps the handler registered at most once, however many times
        /// Show runs.
        /// </summary>
        public void SubscribeToEvents() {
            if (IsSubscribed) {
                return;
            }

            _messageBus.Subscribe<ServerTimeController.SecondElapsedEvent>(OnSecondElapsedEvent);

            IsSubscribed = true;
        }

        public void UnSubscribeToEvents() {
            if (!IsSubscribed) {
                return;
            }

            _messageBus.UnSubscribe<ServerTimeController.SecondElapsedEvent>(OnSecondElapsedEvent);

            IsSubscribed = false;
        }


        private void OnSecondElapsedEvent(IMessageBusEvent messageBusEvent) {
            // Events of any other type are ignored.
            if (!(messageBusEvent is ServerTimeController.SecondElapsedEvent secondElapsedEvent)) {
                return;
            }

            RefreshTimeLeft();
        }

        #endregion
    }
}
