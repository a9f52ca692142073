using zaltanix.buildings;

namespace zaltanix.rooms
{
    public static class RoomOperations
    {
        public static int ProduceResourcesClient(BuildingsController buildings, string buildingId, Worker[] workers)
        {
            return buildings.ProduceResources(buildingId, CalculateProductionFactor(workers));
        }

        public static int ProduceResourcesCombinedClient(BuildingsController buildings, string buildingId, Worker[] workers)
        {
            return ProduceResourcesClient(buildings, buildingId, workers);
        }

        private static float CalculateProductionFactor(Worker[] workers)
        {
            float factor = 1f;
            if (workers != null)
            {
                foreach (Worker worker in workers)
                {
                    if (worker != null)
                    {
                        factor += worker.production;
                    }
                }
            }
            return factor;
        }
    }
}
