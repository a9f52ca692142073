namespace Zaltanix.Zombies.Model.Pathfinder
{
    public enum INodeType
    {
        Locked,
        Horizontal,
        Vertical,
        VerticalDown,
        Rooftop,
        Max
    }
}
