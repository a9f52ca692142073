namespace zaltanix.buildings
{
    public class BuildingOperation
    {
        public int errorCode;

        public BuildingOperation(int errorCode)
        {
            this.errorCode = errorCode;
        }
    }
}
