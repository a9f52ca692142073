/*
 * Tutorial action that, on entering its state, locks navigation on the base camp view through the
 * owner's TutorialController, then finishes right away.
 */
using Zaltanix.Zombies.Controllers.Tutorial;
using HutongGames.PlayMaker;

namespace Zaltanix.Zombies.Actions
{
    [ActionCategory("CustomTutorial")]
    public class LockBaseCampNavigation : FsmStateAction
    {
        public override void OnEnter()
        {
            var controller = Owner.GetComponent<TutorialController>();
            controller.baseCampController.View.LockNavigation();          
            
            Finish();
        }
    }
}
