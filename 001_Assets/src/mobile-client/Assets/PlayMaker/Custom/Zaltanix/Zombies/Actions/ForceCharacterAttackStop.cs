/*
 * PlayMaker tutorial action that, on entering its state, turns off attacking for each base-camp
 * character's AI, then finishes at once.
 */
using Zaltanix.Zombies.Controllers.Tutorial;
using HutongGames.PlayMaker;

namespace Zaltanix.Zombies.Actions
{
    [ActionCategory("CustomTutorial")]
    public class ForceCharacterAttackStop : FsmStateAction
    {
        public override void OnEnter()
        {
            // The owner must carry a TutorialController.
            var controller = Owner.GetComponent<TutorialController>();
            foreach (var character in controller.baseCampController.View.Model.Characters)
            {
                controller.charactersController.FindView(character).AiController.ToggleAttack(false);
            }
            
            // Finish in the same frame so the FSM can transition on.
            Finish();
        }
    }
}
