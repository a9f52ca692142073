namespace Zaltanix.Zombies.Controllers.Tutorial
{
    public interface ITutorialCondition
    {
        bool CanEnableTutorial();
    }
}
