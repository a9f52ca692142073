namespace Zaltanix.Zombies.Utils.Behaviours
{
    public interface IClickable
    {
        void OnClick();
    }
}
