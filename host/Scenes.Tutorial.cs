using System.Linq;
using HutongGames.PlayMaker;
using Zaltanix.Zombies.Actions;
using Zaltanix.Zombies.Controllers.Tutorial;
using Zaltanix.Zombies.Systems.Tutorial.Actions;
using UnityEngine;

namespace Zaltanix.Zombies.Host
{
    // The tutorial FSMs the city's scene file holds: states of the game's tutorial actions, each step entered by a resumable step.
    public static partial class Scenes
    {
        private static void ConfigureTutorial(SceneBuilder scene)
        {
            ConfigurePlatformScene(scene);
            Tasks.TaskSetupStates setup = scene.Get<Tasks.TaskSetupStates>();
            setup.states = setup.states.Concat(new[] {"Battle"}).ToArray();
            TutorialController main = scene.GetAll<TutorialController>().First(t => t.tutorialId == "MAIN");
            Transform squad = scene.Child(main.gameObject, "InitialSquad").transform;
            squad.position = new Vector3(-20f, 0f, 0f);
            main.fsm.Fsm.States = new[]
            {
                State("Start", new FsmStateAction[0]),
                State("Resume battle", new FsmStateAction[] {new ProgressResumeStep {tutorialStep = 1, maxProgressLevel = 0}}, "FINISHED", "Intro"),
                State("Intro", new FsmStateAction[]
                {
                    new TrackTutorialStep {tutorialStep = 1}, new ToggleGameCamera {shouldEnableMovement = false, shouldEnableZoom = false},
                    new MoveGameCamera {targetRoomTemplateId = "headquarters", zoom = 30f, duration = 0.5f},
                    new ShowDialog {characterTemplateId = "Sheriff", dialogKey = "TUTORIAL_MAIN_INTRO"}, Tap()
                }, "OnTouchHandled", "Battle"),
                State("Battle", new FsmStateAction[]
                {
                    new HideDialog(), new StartTutorialBattle {initialSquadTransform = squad}, new ShowTip {tipKey = "TUTORIAL_MAIN_BATTLE"},
                    new WaitUntilGuardAttacked {gridX = 7, gridY = 3}, Tap()
                }, "FINISHED", "Victory", "OnTouchHandled", "Victory"),
                State("Victory", new FsmStateAction[]
                {
                    new EndTutorialBattle(), new HideTip(), new SetTutorialProgress {progressLevel = 1},
                    new ShowDialog {characterTemplateId = "Sheriff", dialogKey = "TUTORIAL_MAIN_VICTORY"}, Tap()
                }, "OnTouchHandled", "Resume build"),
                State("Resume build", new FsmStateAction[] {new ProgressResumeStep {tutorialStep = 2, maxProgressLevel = 1}}, "FINISHED", "Build"),
                State("Build", new FsmStateAction[]
                {
                    new TrackTutorialStep {tutorialStep = 2}, new HideDialog(), new ToggleGameCamera {shouldEnableMovement = true, shouldEnableZoom = true},
                    new ShowTip {tipKey = "TUTORIAL_MAIN_BUILD", showArrow = true}, new ShowArrow {targetName = "buildButton", angle = 90f},
                    new FilterInput {clickableObject = "buildButton"}
                }, "OnTouchHandled", "Build menu"),
                State("Build menu", new FsmStateAction[]
                {
                    new HideArrow(), new HideTip(), new ShowDragHand {startGridPosition = new Vector2(-1f, -1f), endGridPosition = new Vector2(2f, 3f), duration = 1f},
                    new SetTutorialProgress {progressLevel = 2}, Tap()
                }, "OnTouchHandled", "Resume end"),
                State("Resume end", new FsmStateAction[] {new ProgressResumeStep {tutorialStep = 3, maxProgressLevel = 2}}, "FINISHED", "Farewell"),
                State("Farewell", new FsmStateAction[]
                {
                    new TrackTutorialStep {tutorialStep = 3}, new ShowDialog {characterTemplateId = "Sheriff", dialogKey = "TUTORIAL_MAIN_END"}, Tap()
                }, "OnTouchHandled", "End"),
                State("End", new FsmStateAction[]
                {
                    new HideHand(), new HideDialog(), new SetTutorialProgress {progressLevel = TutorialController.COMPLETED_PROGRESS_LEVEL}, new CompleteTutorialAction()
                }, "FINISHED", "Finish"),
                State("Finish", new FsmStateAction[] {new FinishTutorial()})
            };
            scene.GetAll<TutorialController>().First(t => t.tutorialId == "PVP").fsm.Fsm.States = new[]
            {
                State("Start", new FsmStateAction[0]),
                State("Resume arenas", new FsmStateAction[] {new AlwaysResumeStep {tutorialStep = 1}}, "FINISHED", "Arenas"),
                State("Arenas", new FsmStateAction[] {new TrackTutorialStep {tutorialStep = 1}, new ShowTip {tipKey = "TUTORIAL_PVP_ARENAS"}, Tap()}, "OnTouchHandled", "End"),
                State("End", new FsmStateAction[] {new HideTip(), new SetTutorialProgress {progressLevel = TutorialController.COMPLETED_PROGRESS_LEVEL}}, "FINISHED", "Finish"),
                State("Finish", new FsmStateAction[] {new FinishTutorial()})
            };
        }

        // Every touch is taken and moves the tutorial on.
        private static FilterInput Tap()
        {
            return new FilterInput {clickableObject = string.Empty};
        }

        // A state and its transitions, given as event and target pairs.
        private static FsmState State(string name, FsmStateAction[] actions, params string[] transitions)
        {
            return new FsmState
            {
                Name = name, Actions = actions,
                Transitions = Enumerable.Range(0, transitions.Length / 2).Select(i => new FsmTransition {FsmEvent = FsmEvent.GetFsmEvent(transitions[2 * i]), ToState = transitions[2 * i + 1]}).ToArray()
            };
        }
    }
}
