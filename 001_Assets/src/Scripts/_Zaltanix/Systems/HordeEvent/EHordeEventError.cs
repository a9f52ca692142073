namespace Zaltanix.Zombies.Systems.HordeEvent
{
    public enum EHordeEventError
    {
        None = 0,
        NetworkError = 4,
        EventNotFound = 1501,
        NotStarted = 1502,
        AlreadyFinished = 1503,
        NotEnoughtLevel = 1504,
        NotEnoughResources = 1505,
        NotPlaying = 1506,
        InvalidToken = 1507,
        InvalidScore = 1508
    }
}
