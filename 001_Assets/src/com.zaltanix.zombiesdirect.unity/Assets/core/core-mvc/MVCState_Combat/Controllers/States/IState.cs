namespace Zaltanix.Zombies.Controllers.States
{
    public interface IState
    {
        public static class EStateId
        {
            public const string Management = "Management";
            public const string Building = "Building";
            public const string Battle = "Battle";
            public const string Edit = "Edit";
            public const string EditRoomImprovements = "EditRoomImprovements";
            public const string HordeEvent = "HordeEvent";
        }
    }
}
