using Zaltanix.Zombies.Model.Skills;

namespace Zaltanix.Zombies.Gameplay.Skills
{
    public interface ISkillPerformer
    {
        void Initialize();
        void Setup(Skill skill);
        void Perform();
    }
}
