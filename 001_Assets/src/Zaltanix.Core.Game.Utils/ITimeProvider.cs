namespace Zaltanix.Core.Game.Utils
{
    public interface ITimeProvider
    {
        int Time { get; }
    }
}
