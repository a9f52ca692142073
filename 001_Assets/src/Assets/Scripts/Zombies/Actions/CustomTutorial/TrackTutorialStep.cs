/*
 * Tutorial action that sends one analytics design event for the current tutorial step and then
 * finishes.
 */
using Zaltanix.Core.Analytics;
using Zaltanix.Zombies.Controllers.Tutorial;
using HutongGames.PlayMaker;
using System.Collections.Generic;

namespace Zaltanix.Zombies.Actions {
    [ActionCategory("Tutorial")]
    [Tooltip("Envia el evento de analitica del paso de tutorial")]
    public class TrackTutorialStep : FsmStateAction {
        [Tooltip("Paso de tutorial correspondiente al evento")]
        public FsmInt tutorialStep;

        public override void OnEnter() {
            var tutorialController = Owner.GetComponent<TutorialController>();
            var analyticsProvider = tutorialController.analyticsProvider;
            // The event name is the step number as text, and the tags are Tutorial plus the
            // tutorial id; for step 4 the name is "4".
            var tags = new List<string> { "Tutorial", tutorialController.tutorialId.ToString() };
            analyticsProvider.SendEvent(new DesignEvent(tutorialStep.Value.ToString(), null, tags));
            Finish();
        }
    }
}
