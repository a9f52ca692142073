using System;
using System.Collections.Generic;
using zaltanix.corebase;
using zaltanix.resources;
using Zenject;

namespace zaltanix.buildings
{
    public class BuildingsController
    {
        public const string TIME_RESOURCE = "time";
        private const int BOOST_FACTOR = 2;

        [Inject] public ResourcesWarehouse resources;
        [Inject(Optional = true)] private IGameStaticModel _gameStaticModel;
        [Inject(Id = "localplayer", Optional = true)] private IGameDynamicModel _gameDynamicModel;

        public string main_building_id;
        public int time;
        public BuildingOperation lastOperation = new BuildingOperation(ErrorCodes.BuildingsNone);

        private readonly Dictionary<string, BuildingStaticModel> _templates = new Dictionary<string, BuildingStaticModel>();
        private readonly Dictionary<string, BuildingDynamicModel> _data = new Dictionary<string, BuildingDynamicModel>();
        private readonly HashSet<string> _freeBuilds = new HashSet<string>();

        #region Data

        public void AddTemplate(BuildingStaticModel template)
        {
            _templates[template.id] = template;
        }

        public void RemoveData(string id)
        {
            if (id != null)
            {
                _data.Remove(id);
            }
        }

        public void Clear()
        {
            _templates.Clear();
            _data.Clear();
        }

        public BuildingStaticModel GetTemplate(string templateId)
        {
            if (templateId == null)
            {
                return null;
            }
            BuildingStaticModel template;
            if (_templates.TryGetValue(templateId, out template))
            {
                return template;
            }
            return _gameStaticModel != null ? _gameStaticModel.GetBuilding(templateId) : null;
        }

        public BuildingDynamicModel GetData(string id)
        {
            if (id == null)
            {
                return null;
            }
            BuildingDynamicModel data = _gameDynamicModel != null ? _gameDynamicModel.GetBuilding(id) : null;
            if (data == null)
            {
                _data.TryGetValue(id, out data);
            }
            return data;
        }

        public int QuantityOf(string templateId)
        {
            int quantity = 0;
            foreach (BuildingDynamicModel data in AllData())
            {
                if (data.templateId == templateId)
                {
                    quantity++;
                }
            }
            return quantity;
        }

        public void UpdateTime(int time)
        {
            this.time = time;
        }

        #endregion

        #region Rules

        public bool RequiresWorker(string templateId)
        {
            BuildingStaticModel template = GetTemplate(templateId);
            return template != null && template.RequiresWorker();
        }

        public bool IsWorkerAvailable(string workerId, bool instantly)
        {
            if (instantly || string.IsNullOrEmpty(workerId) || workerId == BuildingStaticModel.NO_WORKER)
            {
                return true;
            }
            return resources.Get(workerId) > 0;
        }

        public bool CanBeBuiltByLevel(string templateId, int level)
        {
            BuildingStaticModel template = GetTemplate(templateId);
            return template != null && level >= 0 && level <= template.GetMaxLevel()
                && GetMainBuildingLevel() >= template.GetMainBuildingRequirement(level);
        }

        public bool CanBeBuiltByResources(string templateId, int level)
        {
            BuildingStaticModel template = GetTemplate(templateId);
            return template != null && CanAfford(template, level);
        }

        public bool CanBeBuiltByQuantity(string templateId)
        {
            BuildingStaticModel template = GetTemplate(templateId);
            return template != null && QuantityOf(templateId) < template.GetMaxPerMainBuildingLevel(GetMainBuildingLevel());
        }

        public int CalculateMaxCapacity(string resourceId)
        {
            int capacity = 0;
            foreach (BuildingDynamicModel data in AllData())
            {
                BuildingStaticModel template = GetTemplate(data.templateId);
                if (template == null || data.level < 0)
                {
                    continue;
                }
                if (template.GetResourceProduced(data.level) == resourceId)
                {
                    capacity += template.GetResourceStorage(data.level);
                }
            }
            return capacity;
        }

        public int CalculateBuildRemainingTime(string id, int level)
        {
            BuildingDynamicModel data = GetData(id);
            BuildingStaticModel template = data != null ? GetTemplate(data.templateId) : null;
            if (template == null)
            {
                return -1;
            }
            if (data.bIsBuilding != 0 && level == data.level + 1)
            {
                return Math.Max(0, data.buildEndTime - time);
            }
            return template.GetBuildDuration(level);
        }

        public int CalculateFinishPremiumCost(string id, int level)
        {
            return resources.CalculateConversionToPremium(TIME_RESOURCE, Math.Max(0, CalculateBuildRemainingTime(id, level)));
        }

        public int CalculateBuildPremiumCost(string id, int level)
        {
            BuildingDynamicModel data = GetData(id);
            BuildingStaticModel template = data != null ? GetTemplate(data.templateId) : null;
            if (template == null)
            {
                return 0;
            }
            return resources.CalculateConversionToPremium(TIME_RESOURCE, template.GetBuildDuration(level))
                + resources.CalculateConversionToPremium(template.GetBuildResource(level, 0), template.GetBuildCost(level, 0))
                + resources.CalculateConversionToPremium(template.GetBuildResource(level, 1), template.GetBuildCost(level, 1));
        }

        public int CalculateBoostPremiumCost(string id)
        {
            BuildingDynamicModel data = GetData(id);
            BuildingStaticModel template = data != null ? GetTemplate(data.templateId) : null;
            if (template == null)
            {
                return 0;
            }
            int extraProduction = (int)Math.Ceiling(template.GetResourceProduction(data.level) * (BOOST_FACTOR - 1) * template.GetBoostDuration(data.level) / 3600.0);
            return resources.CalculateConversionToPremium(template.GetResourceProduced(data.level), extraProduction);
        }

        public int CalculateRemainingBoostTime(string id)
        {
            BuildingDynamicModel data = GetData(id);
            return data == null ? 0 : Math.Max(0, data.boostEndTime - time);
        }

        #endregion

        #region Operations

        public bool Create(string id, string templateId, bool? spendResources)
        {
            BuildingStaticModel template = GetTemplate(templateId);
            if (template == null)
            {
                return Fail(ErrorCodes.BuildingsTemplateNotFound);
            }
            if (GetData(id) != null)
            {
                return Fail(ErrorCodes.BuildingsAlreadyExists);
            }
            if (!CanBeBuiltByQuantity(templateId))
            {
                return Fail(ErrorCodes.BuildingsMaxQuantity);
            }
            int error = CheckBuild(id, template, 0, spendResources != false, true);
            if (error != ErrorCodes.BuildingsNone)
            {
                return Fail(error);
            }
            BuildingDynamicModel data = new BuildingDynamicModel
            {
                id = id,
                templateId = templateId,
                level = -1,
                lastProductionTime = time
            };
            StartBuild(data, template, 0, spendResources != false);
            _data[id] = data;
            return Succeed();
        }

        public bool Build(string id, int level, bool? spendResources)
        {
            BuildingDynamicModel data = GetData(id);
            BuildingStaticModel template = data != null ? GetTemplate(data.templateId) : null;
            int error = CheckUpgrade(data, template, level);
            if (error == ErrorCodes.BuildingsNone)
            {
                error = CheckBuild(id, template, level, spendResources != false, true);
            }
            if (error != ErrorCodes.BuildingsNone)
            {
                return Fail(error);
            }
            ProduceResources(id);
            StartBuild(data, template, level, spendResources != false);
            return Succeed();
        }

        public bool BuildInstantly(string id, int level, bool? spendResources)
        {
            BuildingDynamicModel data = GetData(id);
            BuildingStaticModel template = data != null ? GetTemplate(data.templateId) : null;
            int error = CheckUpgrade(data, template, level);
            if (error == ErrorCodes.BuildingsNone)
            {
                error = CheckBuild(id, template, level, false, false);
            }
            if (error != ErrorCodes.BuildingsNone)
            {
                return Fail(error);
            }
            if (spendResources != false && !SpendPremium(CalculateBuildPremiumCost(id, level)))
            {
                return Fail(ErrorCodes.BuildingsNotEnoughPremium);
            }
            ProduceResources(id);
            data.level = level;
            data.lastProductionTime = time;
            return Succeed();
        }

        public bool FinishBuild(string id)
        {
            BuildingDynamicModel data = GetData(id);
            if (data == null || GetTemplate(data.templateId) == null)
            {
                return Fail(ErrorCodes.BuildingsNotFound);
            }
            if (data.bIsBuilding == 0)
            {
                return Fail(ErrorCodes.BuildingsNotBuilding);
            }
            if (time < data.buildEndTime)
            {
                return Fail(ErrorCodes.BuildingsNotFinished);
            }
            EndBuild(data, GetTemplate(data.templateId));
            return Succeed();
        }

        public bool FinishBuildInstantly(string id, bool? spendResources)
        {
            BuildingDynamicModel data = GetData(id);
            if (data == null || GetTemplate(data.templateId) == null)
            {
                return Fail(ErrorCodes.BuildingsNotFound);
            }
            if (data.bIsBuilding == 0)
            {
                return Fail(ErrorCodes.BuildingsNotBuilding);
            }
            if (spendResources != false && !SpendPremium(CalculateFinishPremiumCost(id, data.level + 1)))
            {
                return Fail(ErrorCodes.BuildingsNotEnoughPremium);
            }
            EndBuild(data, GetTemplate(data.templateId));
            return Succeed();
        }

        public bool CancelBuild(string id)
        {
            BuildingDynamicModel data = GetData(id);
            BuildingStaticModel template = data != null ? GetTemplate(data.templateId) : null;
            if (template == null)
            {
                return Fail(ErrorCodes.BuildingsNotFound);
            }
            if (data.bIsBuilding == 0)
            {
                return Fail(ErrorCodes.BuildingsNotBuilding);
            }
            int level = data.level + 1;
            if (!_freeBuilds.Remove(id))
            {
                for (int index = 0; index < 2; index++)
                {
                    AddResource(template.GetBuildResource(level, index), template.GetBuildCost(level, index));
                }
            }
            if (template.RequiresWorker())
            {
                AddResource(template.worker_required, 1);
            }
            data.bIsBuilding = 0;
            data.buildStartTime = 0;
            data.buildEndTime = 0;
            data.lastProductionTime = time;
            if (data.level < 0)
            {
                _data.Remove(id);
            }
            return Succeed();
        }

        public int ProduceResources(string id)
        {
            return ProduceResources(id, 1f);
        }

        public int ProduceResources(string id, float productionFactor)
        {
            BuildingDynamicModel data = GetData(id);
            BuildingStaticModel template = data != null ? GetTemplate(data.templateId) : null;
            if (template == null || data.level < 0 || data.bIsBuilding != 0)
            {
                return 0;
            }
            double rate = template.GetResourceProduction(data.level) * (double)productionFactor;
            int capacity = template.GetResourceStorage(data.level);
            if (rate <= 0 || data.storedResources >= capacity)
            {
                data.lastProductionTime = time;
                return 0;
            }
            int elapsed = time - data.lastProductionTime;
            if (elapsed <= 0)
            {
                return 0;
            }
            int boosted = Math.Max(0, Math.Min(time, data.boostEndTime) - data.lastProductionTime);
            int produced = (int)Math.Floor((elapsed + boosted * (BOOST_FACTOR - 1)) * rate / 3600.0);
            if (produced <= 0)
            {
                return 0;
            }
            if (data.storedResources + produced >= capacity)
            {
                produced = capacity - data.storedResources;
                data.lastProductionTime = time;
            }
            else if (boosted > 0)
            {
                data.lastProductionTime = time;
            }
            else
            {
                data.lastProductionTime += (int)Math.Floor(produced * 3600.0 / rate);
            }
            data.storedResources += produced;
            return produced;
        }

        public int CollectResources(string id)
        {
            BuildingDynamicModel data = GetData(id);
            BuildingStaticModel template = data != null ? GetTemplate(data.templateId) : null;
            if (template == null || data.level < 0)
            {
                return 0;
            }
            int collected = data.storedResources;
            if (collected >= template.GetResourceStorage(data.level))
            {
                data.lastProductionTime = time;
            }
            data.storedResources = 0;
            AddResource(template.GetResourceProduced(data.level), collected);
            return collected;
        }

        public bool BoostProduction(string id, bool? spendResources)
        {
            BuildingDynamicModel data = GetData(id);
            BuildingStaticModel template = data != null ? GetTemplate(data.templateId) : null;
            if (template == null)
            {
                return Fail(ErrorCodes.BuildingsNotFound);
            }
            if (data.level < 0 || data.bIsBuilding != 0)
            {
                return Fail(ErrorCodes.BuildingsAlreadyBuilding);
            }
            if (template.GetResourceProduction(data.level) <= 0 || template.GetBoostDuration(data.level) <= 0)
            {
                return Fail(ErrorCodes.BuildingsNotProducing);
            }
            if (data.boostEndTime > time)
            {
                return Fail(ErrorCodes.BuildingsAlreadyBoosted);
            }
            if (spendResources != false && !SpendPremium(CalculateBoostPremiumCost(id)))
            {
                return Fail(ErrorCodes.BuildingsNotEnoughPremium);
            }
            ProduceResources(id);
            data.lastProductionTime = time;
            data.boostEndTime = time + template.GetBoostDuration(data.level);
            return Succeed();
        }

        #endregion

        #region Helpers

        private IEnumerable<BuildingDynamicModel> AllData()
        {
            if (_gameDynamicModel != null)
            {
                foreach (string id in _gameDynamicModel.Buildings)
                {
                    yield return _gameDynamicModel.GetBuilding(id);
                }
            }
            foreach (KeyValuePair<string, BuildingDynamicModel> pair in _data)
            {
                if (_gameDynamicModel == null || _gameDynamicModel.GetBuilding(pair.Key) == null)
                {
                    yield return pair.Value;
                }
            }
        }

        private int GetMainBuildingLevel()
        {
            BuildingDynamicModel mainBuilding = GetData(main_building_id);
            return mainBuilding != null ? Math.Max(0, mainBuilding.level) : 0;
        }

        private int CheckUpgrade(BuildingDynamicModel data, BuildingStaticModel template, int level)
        {
            if (template == null)
            {
                return ErrorCodes.BuildingsNotFound;
            }
            if (data.bIsBuilding != 0)
            {
                return ErrorCodes.BuildingsAlreadyBuilding;
            }
            if (level > template.GetMaxLevel())
            {
                return ErrorCodes.BuildingsMaxLevel;
            }
            if (level != data.level + 1)
            {
                return ErrorCodes.BuildingsInvalidLevel;
            }
            return ErrorCodes.BuildingsNone;
        }

        private int CheckBuild(string id, BuildingStaticModel template, int level, bool spendResources, bool needsWorker)
        {
            if (id != main_building_id && GetMainBuildingLevel() < template.GetMainBuildingRequirement(level))
            {
                return ErrorCodes.BuildingsMainBuildingLevel;
            }
            if (needsWorker && template.RequiresWorker() && !IsWorkerAvailable(template.worker_required, false))
            {
                return ErrorCodes.BuildingsNoWorker;
            }
            if (spendResources && !CanAfford(template, level))
            {
                return ErrorCodes.BuildingsNotEnoughResources;
            }
            return ErrorCodes.BuildingsNone;
        }

        private bool CanAfford(BuildingStaticModel template, int level)
        {
            string resource1 = template.GetBuildResource(level, 0);
            string resource2 = template.GetBuildResource(level, 1);
            int cost1 = template.GetBuildCost(level, 0);
            int cost2 = template.GetBuildCost(level, 1);
            if (resource1 != null && resource1 == resource2)
            {
                return resources.Get(resource1) >= cost1 + cost2;
            }
            return (cost1 <= 0 || resources.Get(resource1) >= cost1) && (cost2 <= 0 || resources.Get(resource2) >= cost2);
        }

        private void StartBuild(BuildingDynamicModel data, BuildingStaticModel template, int level, bool spendResources)
        {
            if (spendResources)
            {
                for (int index = 0; index < 2; index++)
                {
                    AddResource(template.GetBuildResource(level, index), -template.GetBuildCost(level, index));
                }
            }
            else
            {
                _freeBuilds.Add(data.id);
            }
            if (template.RequiresWorker())
            {
                AddResource(template.worker_required, -1);
            }
            data.bIsBuilding = 1;
            data.buildStartTime = time;
            data.buildEndTime = time + template.GetBuildDuration(level);
        }

        private void EndBuild(BuildingDynamicModel data, BuildingStaticModel template)
        {
            _freeBuilds.Remove(data.id);
            if (template.RequiresWorker())
            {
                AddResource(template.worker_required, 1);
            }
            data.level++;
            data.bIsBuilding = 0;
            data.lastProductionTime = time;
        }

        private bool SpendPremium(int cost)
        {
            if (cost <= 0)
            {
                return true;
            }
            string premiumId = resources.GetPremiumId();
            if (resources.Get(premiumId) < cost)
            {
                return false;
            }
            AddResource(premiumId, -cost);
            return true;
        }

        private void AddResource(string resourceId, int amount)
        {
            if (resourceId != null && amount != 0)
            {
                resources.Set(resourceId, resources.Get(resourceId) + amount);
            }
        }

        private bool Succeed()
        {
            lastOperation = new BuildingOperation(ErrorCodes.BuildingsNone);
            return true;
        }

        private bool Fail(int errorCode)
        {
            lastOperation = new BuildingOperation(errorCode);
            return false;
        }

        #endregion
    }
}
