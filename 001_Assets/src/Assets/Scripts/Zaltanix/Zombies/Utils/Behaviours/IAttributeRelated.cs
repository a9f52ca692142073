namespace Zaltanix.Zombies.Utils.Behaviours
{
    public interface IAttributeRelated
    {
        float GetAttribute(string name);
    }
}
