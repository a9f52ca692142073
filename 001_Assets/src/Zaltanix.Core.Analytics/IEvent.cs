namespace Zaltanix.Core.Analytics
{
    public interface IEvent
    {
    }
}
