namespace Zaltanix.Frameworks.Achievements.Systems
{
    public interface IAchievementSystem
    {
        void Unlock(string name);
    }
}
