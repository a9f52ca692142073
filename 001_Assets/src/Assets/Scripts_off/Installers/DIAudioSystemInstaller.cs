/*
 * Binds the Inspector-assigned AudioSystem for injection. While installing, it then calls
 * SetVolume with the same zero arguments for the cue, sound effect, UI and music categories.
 */
using Zaltanix.Core.Game.Audio;
using Zenject;

namespace Zaltanix.Zombies.Installers
{
    public class DIAudioSystemInstaller : MonoInstaller
    {
#region  Inspector

        public AudioSystem audioSystem;

#endregion
        public override void InstallBindings()
        {
            Container.Bind<AudioSystem>().FromInstance(audioSystem);
            
            audioSystem.SetVolume(AudioSystem.ECategory.CUE, 0.0f, 0.0f);
            audioSystem.SetVolume(AudioSystem.ECategory.SFX, 0.0f, 0.0f);
            audioSystem.SetVolume(AudioSystem.ECategory.UI, 0.0f, 0.0f);
            audioSystem.SetVolume(AudioSystem.ECategory.MUSIC, 0.0f, 0.0f);
        }
    }
}
