/*
 * Tutorial action that selects or deselects the base camp's warehouses according to shouldSelect,
 * then finishes.
 */
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Tutorial;
using Zaltanix.Zombies.Views.BaseCamps;
using HutongGames.PlayMaker;

namespace Zaltanix.Zombies.Actions {
    [ActionCategory("CustomTutorial")]
    public class SelectWarehouses : FsmStateAction {
        public FsmBool shouldSelect;

        public override void OnEnter() {
            var tutorialController = Owner.GetComponent<TutorialController>();
            var baseCampController = tutorialController.baseCampController;
            var baseCampView = baseCampController.View;
            if (shouldSelect.Value) {
                baseCampView.SelectWarehouses();
            } else {
                baseCampView.DeselectWarehouses();
            }
            Finish();
        }
    }
}
