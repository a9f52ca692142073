/*
 * Plays one sound through AudioSystem using inspector-set name, category, pitch, play mode and
 * priority. Pitch defaults to 1 and priority defaults to NORMAL.
 */
using zaltanix.taskmanager;
using Zaltanix.Core.Game.Audio;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Tasks {
    public class TaskPlaySound : Task {
        #region Fields

        [SerializeField]
        private string _soundName;
        
        [SerializeField]
        private AudioSystem.ECategory _category;
        
        [SerializeField]
        private float _pitch = 1f;
        
        [SerializeField]
        private AudioSystem.EPlayMode _playMode;
        
        [SerializeField]
        private AudioSystem.EPriority _priority = AudioSystem.EPriority.NORMAL;
        
        [Inject]
        private AudioSystem _audioSystem;

        #endregion

        #region Task

        protected override void DoStart() {
            // Complete is called right after Play, so the task does not wait for the sound to
            // finish.
            _audioSystem.Play(_soundName, _category, _pitch, _playMode, _priority);
            Complete();
        }

        #endregion
    }
}
