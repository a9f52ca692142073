/*
 * Provides one shared TutorialSystem under all its interfaces, and a factory for
 * tutorial-completion calls that is created only when first requested because it has no NonLazy.
 */
using Zaltanix.Zombies.Calls.Tutorial;
using Zaltanix.Zombies.Systems.Tutorial;
using Zenject;

namespace Zaltanix.Zombies.Installers
{
    public class DITutorialSystemInstaller : MonoInstaller
    {
        public override void InstallBindings() {
            // System.
            Container.BindAllInterfacesAndSelf<TutorialSystem>().To<TutorialSystem>().AsSingle();
            
            // Calls.
            Container.BindFactory<CallCompleteTutorial, CallCompleteTutorial.Factory>();
        }
    }
}
