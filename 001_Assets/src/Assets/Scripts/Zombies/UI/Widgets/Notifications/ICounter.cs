namespace Zaltanix.Zombies.UI.Widgets.Notifications
{
    public interface ICounter
    {
        int CalculateCount();
    }
}
