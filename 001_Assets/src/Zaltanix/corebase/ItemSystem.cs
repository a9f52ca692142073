namespace zaltanix.corebase
{
    public abstract class ItemSystem
    {
    }
}
