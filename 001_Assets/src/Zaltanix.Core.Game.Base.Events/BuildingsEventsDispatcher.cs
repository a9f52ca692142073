using System.Collections.Generic;
using zaltanix.buildings;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Kernel;
using UnityEngine;
using Zenject;

namespace Zaltanix.Core.Game.Base.Events
{
    public class BuildingsEventsDispatcher
    {
        private class Ticker : MonoBehaviour
        {
            public BuildingsEventsDispatcher dispatcher;

            private void Update()
            {
                dispatcher.DispatchFinishedBuildings();
            }
        }

        [Inject] private BuildingSystem _buildingSystem;
        [Inject] private IWarehouse<Building> _buildingWarehouse;
        [Inject] private IMessageBusGlobalSubscriber _messageBus;

        private readonly HashSet<string> _notified = new HashSet<string>();
        private Ticker _ticker;

        public void Enable()
        {
            if (_ticker == null)
            {
                _ticker = new GameObject("BuildingsEventsDispatcher").AddComponent<Ticker>();
                _ticker.dispatcher = this;
            }
            _ticker.enabled = true;
        }

        public void Disable()
        {
            if (_ticker != null)
            {
                _ticker.enabled = false;
            }
        }

        private void DispatchFinishedBuildings()
        {
            _buildingSystem.UpdateTime();
            List<Building> finished = new List<Building>();
            foreach (Building building in _buildingWarehouse)
            {
                if (!building.IsBuilding)
                {
                    _notified.Remove(building.Id);
                }
                else if (_buildingSystem.CheckBuildCompletion(building.Id) && _notified.Add(building.Id))
                {
                    finished.Add(building);
                }
            }
            foreach (Building building in finished)
            {
                _messageBus.Notify(new BuildingFinishedEvent(building));
            }
        }
    }
}
