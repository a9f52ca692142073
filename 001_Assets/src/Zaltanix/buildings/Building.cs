namespace zaltanix.buildings
{
    public class Building
    {
        public BuildingStaticModel Template { get; private set; }
        public BuildingDynamicModel Data { get; private set; }

        public string Id { get { return Data.id; } }
        public string TemplateId { get { return Template != null ? Template.id : Data.templateId; } }
        public int Level { get { return Data.level; } }
        public int MaxLevel { get { return Template.GetMaxLevel(); } }
        public bool IsBuilding { get { return Data.bIsBuilding != 0; } }
        public int Width { get { return Template.width; } }
        public int Height { get { return Template.height; } }
        public string WorkerRequired { get { return Template.worker_required; } }

        public Building()
        {
        }

        public Building(BuildingStaticModel template, BuildingDynamicModel data)
        {
            Init(template, data);
        }

        public void Init(BuildingStaticModel template, BuildingDynamicModel data)
        {
            Template = template;
            Data = data;
        }

        public string GetBuildResource(int level, int index = 0)
        {
            return Template.GetBuildResource(level, index);
        }

        public int GetBuildCost(int level, int index = 0)
        {
            return Template.GetBuildCost(level, index);
        }

        public int GetBuildDuration(int level)
        {
            return Template.GetBuildDuration(level);
        }

        public string GetResourceProduced(int level)
        {
            return Template.GetResourceProduced(level);
        }

        public int GetMainBuildingRequirement(int level)
        {
            return Template.GetMainBuildingRequirement(level);
        }
    }
}
