namespace Zaltanix.Zombies.Model.Skills.Actions
{
    public enum ETargeteableType
    {
        Character,
        RoomImprovement,
        Obstacle,
        Max
    }
}
