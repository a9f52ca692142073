/*
 * Stops every audio category listed in the serialized array through AudioSystem, then completes,
 * and an empty array just completes.
 */
using Zaltanix.Core.Game.Audio;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Tasks
{
    public class TaskStopAudio : zaltanix.taskmanager.Task
    {
        [SerializeField]
        private AudioSystem.ECategory[] _categories;

        [Inject]
        private AudioSystem _audioSystem;

        protected override void DoStart()
        {
            foreach (AudioSystem.ECategory category in _categories)
            {
                _audioSystem.Stop(category);
            }

            Complete();
        }
    }
}
