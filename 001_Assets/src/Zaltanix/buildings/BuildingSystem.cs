using System;
using System.Collections.Generic;
using zaltanix.corebase.user;
using zaltanix.coreserver.controllers;
using zaltanix.resources;
using Zaltanix.Core.Game.Base.Events;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Kernel;
using Zenject;

namespace zaltanix.buildings
{
    public class BuildingSystem
    {
        [Inject] private BuildingsController _buildingsController;
        [Inject] private IWarehouse<Building> _buildingWarehouse;
        [Inject] private ServerTimeController _serverTime;
        [Inject] private UserController _userController;
        [Inject] private IMessageBusGlobalSubscriber _messageBus;

        private int _idCounter;

        private ResourcesWarehouse Resources
        {
            get { return _buildingsController.resources; }
        }

        public string GetNewBuildingId(string templateId)
        {
            string mainBuildingId = _buildingsController.main_building_id;
            if (mainBuildingId != null && mainBuildingId.StartsWith(templateId + "-") && _buildingsController.GetData(mainBuildingId) == null)
            {
                return mainBuildingId;
            }
            string id;
            do
            {
                id = templateId + "-" + _serverTime.GetServerTimestamp() + "-" + (++_idCounter);
            }
            while (_buildingsController.GetData(id) != null || _buildingWarehouse.Find(id) != null);
            return id;
        }

        public void UpdateTime()
        {
            _buildingsController.UpdateTime(_serverTime.GetServerTimestamp());
        }

        public void UpdateResources()
        {
            foreach (string resourceId in Resources.Ids)
            {
                Resources.Set(resourceId, _userController.GetResourceAmount(resourceId));
            }
        }

        public int Create(string id, string templateId, bool spendResources)
        {
            int error = Apply(() => _buildingsController.Create(id, templateId, spendResources));
            if (error == ErrorCodes.BuildingsNone)
            {
                Register(id);
            }
            return error;
        }

        public int CreateInstantly(string id, string templateId, bool spendResources)
        {
            int error = Create(id, templateId, spendResources);
            if (error != ErrorCodes.BuildingsNone)
            {
                return error;
            }
            error = FinishBuildInstantly(id, spendResources);
            if (error != ErrorCodes.BuildingsNone)
            {
                CancelBuild(id);
            }
            return error;
        }

        public int Build(string id, int level, bool spendResources)
        {
            return Apply(() => _buildingsController.Build(id, level + 1, spendResources));
        }

        public int FinishBuild(string id, bool notify)
        {
            int error = Apply(() => _buildingsController.FinishBuild(id));
            if (error == ErrorCodes.BuildingsNone && notify)
            {
                Building building = _buildingWarehouse.Find(id);
                if (building != null)
                {
                    _messageBus.Notify(new BuildingFinishedEvent(building));
                }
            }
            return error;
        }

        public int FinishBuildInstantly(string id, bool spendResources)
        {
            return Apply(() => _buildingsController.FinishBuildInstantly(id, spendResources));
        }

        public int CancelBuild(string id)
        {
            int error = Apply(() => _buildingsController.CancelBuild(id));
            if (error == ErrorCodes.BuildingsNone && _buildingsController.GetData(id) == null)
            {
                _buildingWarehouse.Unregister(id);
            }
            return error;
        }

        public bool CheckBuildCompletion(string id)
        {
            BuildingDynamicModel data = _buildingsController.GetData(id);
            return data != null && data.bIsBuilding != 0 && _buildingsController.time >= data.buildEndTime;
        }

        public int CalculateBuildRemainingTime(string id, int level)
        {
            UpdateTime();
            return _buildingsController.CalculateBuildRemainingTime(id, level);
        }

        public int BoostProduction(string id)
        {
            return Apply(() => _buildingsController.BoostProduction(id, true));
        }

        public int CalculateRemainingBoostTime(string id)
        {
            UpdateTime();
            return _buildingsController.CalculateRemainingBoostTime(id);
        }

        public int CollectResources(string id)
        {
            int collected = 0;
            Apply(() =>
            {
                _buildingsController.ProduceResources(id);
                collected = _buildingsController.CollectResources(id);
                return true;
            });
            return collected;
        }

        public int GetMaxCapacity(string resourceId)
        {
            ResourceStaticModel template = Resources.GetTemplate(resourceId);
            int minCapacity = template != null ? template.min_warehouse_capacity : 0;
            return Math.Max(minCapacity, _buildingsController.CalculateMaxCapacity(resourceId));
        }

        public int GetPremiumForResource(string resourceId, int amount)
        {
            return Resources.CalculateConversionToPremium(resourceId, amount);
        }

        private int Apply(Func<bool> operation)
        {
            UpdateTime();
            UpdateResources();
            Dictionary<string, int> before = new Dictionary<string, int>();
            foreach (string resourceId in Resources.Ids)
            {
                before[resourceId] = Resources.Get(resourceId);
            }
            if (!operation())
            {
                return _buildingsController.lastOperation.errorCode;
            }
            foreach (KeyValuePair<string, int> pair in before)
            {
                int difference = Resources.Get(pair.Key) - pair.Value;
                if (difference < 0)
                {
                    _userController.SpendResource(pair.Key, -difference);
                }
                else if (difference > 0)
                {
                    _userController.AddResourceAmount(pair.Key, difference);
                }
            }
            return ErrorCodes.BuildingsNone;
        }

        private void Register(string id)
        {
            BuildingDynamicModel data = _buildingsController.GetData(id);
            _buildingWarehouse.RegisterAndResolve(id, new Building(_buildingsController.GetTemplate(data.templateId), data));
        }
    }
}
