namespace zaltanix.buildings
{
    public class BuildingStaticModel
    {
        public const string NO_WORKER = "none";

        public string id;
        public string name;
        public int width;
        public int height;
        public string worker_required;
        public int[] max_per_main_building_level;
        public int[] main_building_requeriment;
        public string[] build_resource_1;
        public int[] build_cost_1;
        public string[] build_resource_2;
        public int[] build_cost_2;
        public int[] build_duration;
        public string[] resource_produced;
        public int[] resource_production;
        public int[] resource_storage;
        public int[] boost_duration;

        public int GetMaxLevel()
        {
            return build_duration == null ? -1 : build_duration.Length - 1;
        }

        public bool RequiresWorker()
        {
            return !string.IsNullOrEmpty(worker_required) && worker_required != NO_WORKER;
        }

        public string GetBuildResource(int level, int index)
        {
            return At(index == 0 ? build_resource_1 : index == 1 ? build_resource_2 : null, level);
        }

        public int GetBuildCost(int level, int index)
        {
            return At(index == 0 ? build_cost_1 : index == 1 ? build_cost_2 : null, level);
        }

        public int GetBuildDuration(int level)
        {
            return At(build_duration, level);
        }

        public int GetMainBuildingRequirement(int level)
        {
            return At(main_building_requeriment, level);
        }

        public int GetMaxPerMainBuildingLevel(int mainBuildingLevel)
        {
            if (max_per_main_building_level == null || max_per_main_building_level.Length == 0)
            {
                return 0;
            }
            return max_per_main_building_level[Clamp(mainBuildingLevel, max_per_main_building_level.Length)];
        }

        public string GetResourceProduced(int level)
        {
            return At(resource_produced, level);
        }

        public int GetResourceProduction(int level)
        {
            return At(resource_production, level);
        }

        public int GetResourceStorage(int level)
        {
            return At(resource_storage, level);
        }

        public int GetBoostDuration(int level)
        {
            return At(boost_duration, level);
        }

        private static T At<T>(T[] values, int level)
        {
            return values != null && level >= 0 && level < values.Length ? values[level] : default(T);
        }

        private static int Clamp(int index, int length)
        {
            return index < 0 ? 0 : index >= length ? length - 1 : index;
        }
    }
}
