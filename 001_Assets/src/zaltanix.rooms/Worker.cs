namespace zaltanix.rooms
{
    public class Worker
    {
        public string id;
        public float production;

        public Worker(string id, float production)
        {
            this.id = id;
            this.production = production;
        }
    }
}
