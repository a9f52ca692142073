namespace zaltanix.buildings
{
    public class BuildingDynamicModel
    {
        public string id;
        public string templateId;
        public int level;
        public int bIsBuilding;
        public int buildStartTime;
        public int buildEndTime;
        public int storedResources;
        public int lastProductionTime;
        public int boostEndTime;
    }
}
