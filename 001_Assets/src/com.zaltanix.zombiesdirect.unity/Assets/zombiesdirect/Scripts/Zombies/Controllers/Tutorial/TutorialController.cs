/*
 * Drives one PlayMaker-scripted tutorial and stores its progress on the server under the chapter
 * "tutorial_" + tutorialId. CanBeEnabled checks the settings, an optional ITutorialCondition on
 * the same GameObject and whether the tutorial is complete. Enable then fetches the tutorial
 * widgets and chooses an FSM state to resume from among states made only of resumable steps. It
 * starts the FSM there, or marks the tutorial complete if no state qualifies. Disable stops the
 * FSM, clears the user's running-tutorial fields and drops the building-finished subscription made
 * by Enable.
 */
using zaltanix.ui;
using zaltanix.corebase.user;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.progress;
using zaltanix.core.model.character;
using zaltanix.input;
using HutongGames.PlayMaker;
using Zaltanix.Core.Game.Audio;
using Zaltanix.Core.Game.Base.Events;
using Zaltanix.Core.Game.Base.Extensions;
using Zaltanix.Core.Game.Base.Model.Progress;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Core.Analytics;
using Zaltanix.Zombies.Actions;
using Zaltanix.Zombies.Actions.Encounter;
using Zaltanix.Zombies.Actions.Guide;
using Zaltanix.Zombies.Actions.Skills;
using Zaltanix.Zombies.Actions.TutorialSpecific;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Characters;
using Zaltanix.Zombies.Controllers.Governments;
using Zaltanix.Zombies.Controllers.Modules;
using Zaltanix.Zombies.Controllers.Pathfinder;
using Zaltanix.Zombies.Controllers.Rooms;
using Zaltanix.Zombies.Controllers.Squads;
using Zaltanix.Zombies.Controllers.States;
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Model.Governments;
using Zaltanix.Zombies.Model.PvE;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Rooms.RoomImprovements;
using Zaltanix.Zombies.Model.Squads;
using Zaltanix.Zombies.Settings;
using Zaltanix.Zombies.UI;
using Zaltanix.Zombies.UI.Menus;
using Zaltanix.Zombies.UI.Widgets;
using Zaltanix.Zombies.Utils;
using Zaltanix.Zombies.Views.BaseCamps;
using Zaltanix.Zombies.Systems.Tutorial;
using Zaltanix.Messaging;
using Zaltanix.Zombies.Utils.Characters;
using Zaltanix.Zombies.Utils.Extensions;
using Zaltanix.Zombies.Views.Rooms;
using Pathfinding;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Controllers.Tutorial
{
    public class TutorialController : MonoBehaviour
    {
        
        #region --> External Dependency Injections <---
        [Inject] [HideInInspector]
        public MenuProvider menuProvider;

        [Inject] [HideInInspector]
        public UIController uiController;

        [Inject(Id = "localplayer")] [HideInInspector]
        public UserModel userModel;

        [Inject] [HideInInspector]
        public FilteredInputModule inputModule;

        [Inject] [HideInInspector]
        public IAnalyticsProvider analyticsProvider;

        [Inject] [HideInInspector]
        public Game.GameStaticModel gameStaticModel;

        [Inject(Id = "localplayer")] [HideInInspector]
        public Game.GameDynamicModel gameDynamicModel;

        [Inject(Id = "mainCamera")] [HideInInspector]
        public CameraBoxedZoom gameCamera;

        [Inject] [HideInInspector]
        public BaseCampController baseCampController;

        [Inject(Id="player")] [HideInInspector]
        public Faction playerFaction;
        
        [Inject(Id = "rival")] [HideInInspector]
        public Faction rivalFaction;

        [Inject] [HideInInspector]
        public IWarehouse<Level> levelWarehouse;

        [Inject] [HideInInspector]
        public IWarehouse<RoomModel> roomWarehouse;

        [Inject] [HideInInspector]
        public RoomController roomsController;

        [Inject] [HideInInspector]
        public SquadController squadController;

        [Inject] [HideInInspector]
        public IWarehouse<Squad> squadWarehouse;

        [Inject] [HideInInspector]
        public IWarehouse<Character> characterWarehouse;

        [Inject] [HideInInspector]
        public CharactersController charactersController;

        [Inject] [HideInInspector]
        public CallFactory callFactory;

        [Inject] [HideInInspector]
		public DiContainer zenject;

        [Inject] [HideInInspector]
		public AudioSystem audioSystem;

        [Inject]
        private IMessageBus _messageBus;

        [Inject]
        private ZombiesGameSettings _gameSettings;

        [Inject]
        private TutorialSystem _tutorialSystem;

        #endregion

        public PlayMakerFSM fsm;
        public string tutorialId;

        /// <summary>
        /// Progress level that means completed; SetProgress never moves a chapter away from it.
        /// </summary>
        public const int COMPLETED_PROGRESS_LEVEL = 100000;

        public delegate void OnTutorialFinished();
        public OnTutorialFinished finishCallback;

        public ArrowWidget TutorialArrowWidget { get; private set; }
        public DialogMenu DialogMenu { get; private set; }
        public TutorialTipMenu TutorialTipMenu { get; private set; }
        public HandWidget TutorialHandWidget { get; private set; }
        public EmoticonWidget EmoticonWidget { get; private set; }

        public string ProgressId
        {
            get { return "tutorial_" + tutorialId; }
        }

        /// <summary>
        /// Set when Enable starts the FSM; cleared by Disable or by the finish callback.
        /// </summary>
        public bool IsRunning { get; private set; }
        private System.Action<IMessageBusEvent> _onBuildingFinishedAction;

        public bool CanBeEnabled()
        {
            if (fsm == null) return false;
            if (_gameSettings.TUTORIAL_DISABLED) return false;

            // The condition component is optional; without one only the settings and completion
            // checks apply.
            ITutorialCondition iTutorialCondition = gameObject.GetComponent<ITutorialCondition>();
            if (iTutorialCondition != null)
            {
                if (!iTutorialCondition.CanEnableTutorial()) return false;
            }
            
            if (IsTutorialCompleted()) return false;
            return true;
        }

        public void Enable()
        {
            if (IsRunning) return;
            
            if (_tutorialSystem.IsTutorialGuidedFinished) return;
            
            // The widgets are fetched on every Enable that passes the guards, even when the
            // tutorial ends up marked complete below.
            TutorialArrowWidget = menuProvider.GetMenuNow<ArrowWidget>("UI_TutorialArrowWidget");
            DialogMenu = menuProvider.GetMenuNow<DialogMenu>("UI_DialogMenu");
            TutorialTipMenu = menuProvider.GetMenuNow<TutorialTipMenu>("UI_TutorialTipMenu");
            TutorialHandWidget = menuProvider.GetMenuNow<HandWidget>("UI_TutorialHandWidget");
            EmoticonWidget = menuProvider.GetMenuNow<EmoticonWidget>("UI_EmoticonWidget");

            FsmState newState = null;
            ResumableTutorialStep earliestResumableTutorialStep = null;

            // A state qualifies only if each action is a ResumableTutorialStep that should resume,
            // with a step strictly lower than the best found so far. The last qualifying state
            // wins. For example, with states at steps 3, 1 and 2, step 3 is taken, then 1, and 2
            // is rejected. A state with no actions also qualifies and resets the best step to
            // null.
            foreach (var state in fsm.Fsm.States) {
                bool isNewStateValid = true;
                ResumableTutorialStep candidateForEarliestResumableStep = null;

                foreach (var action in state.Actions) {
                    FinishTutorial finishAction = action as FinishTutorial;
                    // A state holding FinishTutorial never becomes the resume target. The callback
                    // is attached only if FinishTutorial comes before any action that breaks the
                    // loop.
                    if (finishAction != null) {
                        isNewStateValid = false;
                        finishAction.SetFinishCallback(() => {
                            fsm.Fsm.Stop();
                            fsm.enabled = false;
                            IsRunning = false;
                            if (finishCallback != null) {
                                finishCallback();
                            }
                        });
                        break;
                    }

                    ResumableTutorialStep resumableTutorialStep = action as ResumableTutorialStep;

                    if (IsEarlierValidResumableStep(resumableTutorialStep, earliestResumableTutorialStep)) {
                        candidateForEarliestResumableStep = resumableTutorialStep;
                    } else {
                        isNewStateValid = false;
                        break;
                    }
                }

                if (isNewStateValid) {
                    earliestResumableTutorialStep = candidateForEarliestResumableStep;
                    newState = state;
                }
            }

            // The lambda is kept in a field so Disable can unsubscribe the same instance; it is
            // subscribed whichever branch follows.
            _onBuildingFinishedAction = (eventData) => {
                fsm.SendEvent("OnBuildingFinished");
            };

            _messageBus.Subscribe<BuildingFinishedEvent>(_onBuildingFinishedAction);

            if (newState != null) {
                IsRunning = true;
                userModel.isTutorialRunning = true;
                userModel.currentTutorialId = tutorialId;
                fsm.enabled = true;
                fsm.Fsm.Start();
                // Start begins the FSM at its start state, and SwitchState then jumps to the
                // chosen resume state.
                fsm.Fsm.SwitchState(newState);
            } else {
                // With no resumable state the tutorial counts as done; analytics fire only when a
                // progress call was actually sent.
                bool sent = SetProgress(COMPLETED_PROGRESS_LEVEL);
                if(sent) {
                    TrackTutorialCompletion();
                }
                if (finishCallback != null) { 
                    finishCallback(); 
                }                
            }
        }

        public void TrackTutorialCompletion(){
            var eventTrack = new TutorialCompletionEvent(this.tutorialId.ToString());
            this.analyticsProvider.SendEvent(eventTrack);
        }

        public bool IsTutorialCompleted()
        {
            return GetProgress() == COMPLETED_PROGRESS_LEVEL;
        }

        public int GetProgress()
        {
            string progressId = ProgressId;
            return gameDynamicModel.GetProgressLevel(progressId);
        }

        public bool SetProgress(int progressLevel)
        {
            string progressId = ProgressId;
            // Progress only moves forward. With 3 stored, a request for 2 returns false, while 5
            // or 100000 is sent. With 100000 stored, every request returns false. A chapter not
            // yet present is always sent.
            if (gameDynamicModel.progress.ContainsKey(progressId))
            {
                ProgressDynamicModel progressModel = gameDynamicModel.GetProgressByTemplateId(progressId);
                if (progressModel.currentLevel != COMPLETED_PROGRESS_LEVEL)
                {
                    if (progressModel.currentLevel < progressLevel ||
                        progressLevel == COMPLETED_PROGRESS_LEVEL)
                    {
                        DoSetProgress(progressLevel);
                        return true;
                    }
                }
            }
            else
            {
                DoSetProgress(progressLevel);
                return true;
            }
            return false;
        }

        private void DoSetProgress(int progressLevel)
        {
            CallProgressSet call = callFactory.Create<CallProgressSet>();
            call.chapter = ProgressId;
            call.currentLevel = progressLevel;
            // The call has null callbacks, so true from SetProgress means only that the call was
            // issued.
            call.Call(null, null);
        }

        public void Disable()
        {
            IsRunning = false;
            // The user fields are cleared only when they belong to this tutorial, so disabling a
            // different tutorial leaves a running one marked.
            if (userModel.currentTutorialId == tutorialId)
            {
                userModel.isTutorialRunning = false;
                userModel.currentTutorialId = null;
            }

            if (fsm != null)
            {
                fsm.Fsm.Stop();
                fsm.enabled = false;
            }

            _messageBus.UnSubscribe<BuildingFinishedEvent>(_onBuildingFinishedAction);
        }

        public virtual void ResetTutorial() {
           
        }

        public virtual void SkipTutorial() {
            FsmState newState = null;
            ResumableTutorialStep earliestResumableTutorialStep = null;
            FinishTutorial finishAction = null;

            // The first pass finds the earliest resumable step that should resume and the first
            // FinishTutorial seen. A match ends the scan of that state's remaining actions.
            foreach (var state in fsm.Fsm.States) {
                foreach (var action in state.Actions) {
                    ResumableTutorialStep resumableTutorialStep = action as ResumableTutorialStep;

                    if (IsEarlierValidResumableStep(resumableTutorialStep, earliestResumableTutorialStep)) {
                        earliestResumableTutorialStep = resumableTutorialStep;
                        newState = state;
                        break;
                    }

                    if (finishAction == null) {
                        finishAction = action as FinishTutorial;
                    }
                }
            }

            // The second pass skips every resumable step at or after the earliest one; if none was
            // found, nothing is skipped.
            foreach (var state in fsm.Fsm.States) {
                foreach (var action in state.Actions) {
                    ResumableTutorialStep tutorialStep = action as ResumableTutorialStep;

                    if (tutorialStep != null && earliestResumableTutorialStep != null && tutorialStep.tutorialStep.Value >= earliestResumableTutorialStep.tutorialStep.Value) {
                        tutorialStep.SkipTutorialStep();
                    }
                }
            }

            // The tutorial ends through the first FinishTutorial action found in the first pass.
            finishAction.DoFinishTutorial();
        }

        private bool IsEarlierValidResumableStep(ResumableTutorialStep newStep,ResumableTutorialStep previousEarliestStep) {
            // Only a strictly lower step wins, so among equal step values the first one met stays
            // the earliest.
            return newStep != null && newStep.ShouldResume() && 
                (previousEarliestStep == null || newStep.tutorialStep.Value < previousEarliestStep.tutorialStep.Value);
        }
    }
}
