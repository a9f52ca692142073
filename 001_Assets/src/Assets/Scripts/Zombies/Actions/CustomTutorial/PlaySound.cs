/*
 * Tutorial action that plays a named sound through the tutorial controller's audio system and
 * finishes without waiting for the sound to end.
 */
using Zaltanix.Core.Game.Audio;
using Zaltanix.Zombies.Controllers.Tutorial;
using HutongGames.PlayMaker;

namespace Zaltanix.Zombies.Actions {
    [ActionCategory("Tutorial")]
    public class PlaySound : FsmStateAction {
        public FsmString soundName;
        public AudioSystem.ECategory category;
        public FsmFloat pitch;
        public AudioSystem.EPlayMode playMode;
        public AudioSystem.EPriority priority;

        /// <summary>
        /// Defaults to a one-shot sound effect at normal priority; pitch is not touched here.
        /// </summary>
        public override void Reset() {
            category = AudioSystem.ECategory.SFX;
            playMode = AudioSystem.EPlayMode.ONE_SHOT;
            priority = AudioSystem.EPriority.Normal;
        }

        public override void OnEnter() {
            var tutorialController = Owner.GetComponent<TutorialController>();
            var audioSystem = tutorialController.audioSystem;
            audioSystem.Play(
                soundName.Value, category, pitch.Value, playMode, priority);
            Finish();
        }
    }
}
