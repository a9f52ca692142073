/*
 * Binds the Inspector-assigned QuestController as one shared instance, resolvable only by its
 * concrete type.
 */
using Zaltanix.Zombies.Controllers.Quests;
using Zenject;

public class DIQuestControllersInstaller : MonoInstaller
{
    public QuestController questController;

    public override void InstallBindings() {
        Container.Bind<QuestController>().FromInstance(questController).AsSingle();
    }
}
