/*
 * Binds every tutorial controller in the Inspector array under its ProgressId, so consumers pick
 * one by id.
 */
using Zaltanix.Zombies.Controllers.Tutorial;
using Zenject;
using UnityEngine;

namespace Zaltanix.Zombies.Installers
{
    public class DITutorialControllersInstaller : MonoInstaller
    {
        public TutorialController[] tutorials;

        public override void InstallBindings() {
            for (var i = 0; i < tutorials.Length; i++) {
                var controller = tutorials[i];
                // An empty array adds no bindings; two controllers sharing a ProgressId leave that
                // id with two matches.
                var progressId = controller.ProgressId;
                Container.Bind<TutorialController>().WithId(progressId).FromInstance(controller);
            }
        }
    }
}
