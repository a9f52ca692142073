/*
 * Drives a radio weapon that, while on, plays a music track, an animation and particles, and runs
 * every boost and status area of effect on its object. It switches itself off once the music
 * duration has passed. Awake gathers the area components, TurnOn and TurnOff start and stop
 * everything, and Update counts play time. A static counter shared by all radios mutes the music
 * category while any radio plays, and restores the volume saved by the first radio when the last
 * one stops.
 */
using ZaltanixCore.Project.Zombies.Model.Characters;
using Zaltanix.Zombies.Gameplay.AreaOfEffect;
using Zaltanix.Zombies.Utils.Behaviours;
using UnityEngine;
using Zenject;
using IInitializable = Zaltanix.Zombies.Utils.Behaviours.IInitializable;

namespace Zaltanix.Zombies.Views.Weapons
{
    public class RadioView : WeaponView, IInitializable
    {
        [Header("Parameters")]
        [SerializeField]
        private string _musicName;
        [Header("References")]
        [SerializeField]
        private Animator _animator;
        [SerializeField]
        private ParticleSystem _particleSystem;
        [Inject]
        private Zaltanix.Core.Game.Audio.AudioSystem _audioSystem;

        /// <summary>
        /// These arrays are filled by Initialize, which runs from Awake, so they and the properties
        /// built on them are only usable after Awake.
        /// </summary>
        public BoostAreaOfEffect[] BoostAreasOfEffect { get; private set; }
        public StatusAreaOfEffect[] StatusAreasOfEffect { get; private set; }
        public bool IsOn { get; private set; }
        /// <summary>
        /// The getter takes its value from the first boost area, so at least one BoostAreaOfEffect
        /// must be on the object. The setter copies the value to every boost and status area so
        /// they stay in step.
        /// </summary>
        public float MusicDuration
        { 
            get { return this.BoostAreasOfEffect[0].Duration; }
            set 
            {
                foreach(var boostAreaOfEffect in this.BoostAreasOfEffect)
                {
                    boostAreaOfEffect.Duration = value;
                }
                
                foreach(var statusAreaOfEffect in this.StatusAreasOfEffect)
                {
                    statusAreaOfEffect.Duration = value;
                }
            }
        }
        /// <summary>
        /// Follows the same pattern as MusicDuration: it reads from the first boost area and writes
        /// to every area of both kinds.
        /// </summary>
        public float Range
        { 
            get { return this.BoostAreasOfEffect[0].Range; }
            set 
            {
                foreach(var boostAreaOfEffect in this.BoostAreasOfEffect)
                {
                    boostAreaOfEffect.Range = value;
                }
                
                foreach(var statusAreaOfEffect in this.StatusAreasOfEffect)
                {
                    statusAreaOfEffect.Range = value;
                }
            }
        }

        private float _timeElapsed;
        private float _generalMusicVolume;
        /// <summary>
        /// These are static, so all radios share them: the number of radios currently holding the
        /// music lowered, and the music volume saved when the first of them turned on.
        /// </summary>
        private static int _radiosPlaying;
        private static float _sharedGeneralMusicVolume;

        #region Initialization
        /// <summary>
        /// Every area is set to one cycle before any TurnOn plays it.
        /// </summary>
        public void Initialize()
        {
            this.BoostAreasOfEffect = GetComponents<BoostAreaOfEffect>();

            for (int i = 0; i < this.BoostAreasOfEffect.Length; i++)
            {
                this.BoostAreasOfEffect[i].Cycles = 1;
            }

            this.StatusAreasOfEffect = GetComponents<StatusAreaOfEffect>();

            for (int i = 0; i < this.StatusAreasOfEffect.Length; i++)
            {
                this.StatusAreasOfEffect[i].Cycles = 1;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// The early return keeps the shared counter balanced, since a second TurnOn would
        /// otherwise count this radio twice. The play timer is reset at the end so Update measures
        /// from this start.
        /// </summary>
        public void TurnOn()
        {
            if (IsOn)
            {
                return;
            }

            IsOn = true;
            _animator.SetBool("IsPlaying", true);
            _particleSystem.Play();

            // The counter is only changed when an audio system was injected, both when turning on
            // and when turning off, so both paths stay matched.
            if(this._audioSystem != null)
            {
                this._audioSystem.Play(this._musicName, Zaltanix.Core.Game.Audio.AudioSystem.EPlayMode.UI);
                this.LowerGeneralMusicVolume();
            }

            for (int i = 0; i < this.BoostAreasOfEffect.Length; i++)
            {
                this.BoostAreasOfEffect[i].Play();
            }

            for (int i = 0; i < this.StatusAreasOfEffect.Length; i++)
            {
                this.StatusAreasOfEffect[i].Play();
            }

            this._timeElapsed = 0f;
        }
        /// <summary>
        /// Mirrors TurnOn. The IsOn guard matters here too because both Clean and Update can call
        /// this.
        /// </summary>
        public void TurnOff()
        {
            if (!IsOn)
            {
                return;
            }

            IsOn = false;
            this._animator.SetBool("IsPlaying", false);
            this._particleSystem.Stop();

            if(this._audioSystem != null)
            {
                this._audioSystem.Stop(this._musicName);
                this.ResetGeneralMusicVolume();
            }

            for (int i = 0; i < this.BoostAreasOfEffect.Length; i++)
            {
                this.BoostAreasOfEffect[i].Stop();
            }

            for (int i = 0; i < this.StatusAreasOfEffect.Length; i++)
            {
                this.StatusAreasOfEffect[i].Stop();
            }
        }
            
        /// <summary>
        /// Turns the radio off before the base cleanup so the music stops and this radio's share of
        /// the volume counter is released.
        /// </summary>
        public override void Clean()
        {
            this.TurnOff();
            base.Clean();
        }
        #endregion

        /// <summary>
        /// The first radio to start saves the music volume; later radios reuse that saved value,
        /// because reading the volume now would return the muted level. For example, with music at
        /// 0.8, radio A turning on moves the counter from 0 to 1, saves 0.8 and sets 0. Radio B
        /// then moves it to 2 and only sets 0. When B turns off the counter drops to 1 and nothing
        /// is restored. When A turns off it drops to 0 and 0.8 is restored.
        /// </summary>
        void LowerGeneralMusicVolume()
        {
            if (_radiosPlaying++ == 0)
            {
                _sharedGeneralMusicVolume = this._audioSystem.GetVolume(Zaltanix.Core.Game.Audio.AudioSystem.ECategory.MUSIC);
            }
            this._generalMusicVolume = _sharedGeneralMusicVolume;
            this._audioSystem.SetVolume(Zaltanix.Core.Game.Audio.AudioSystem.ECategory.MUSIC, 0, 1.0f);
        }

        /// <summary>
        /// Only the radio that brings the counter to zero restores the saved volume; the others
        /// leave the music muted for the radios still playing.
        /// </summary>
        void ResetGeneralMusicVolume()
        {
            if (--_radiosPlaying > 0)
            {
                return;
            }
            this._audioSystem.SetVolume(Zaltanix.Core.Game.Audio.AudioSystem.ECategory.MUSIC, _sharedGeneralMusicVolume, 1.0f);
        }

        #region MonoBehaviour
        private void Awake()
        {
            Initialize();
        }

        /// <summary>
        /// Play time only advances while it is below the limit, and the radio stops on the first
        /// frame where it reaches the music duration plus 0.1 seconds. With a 5 second duration,
        /// that is the first frame at or past 5.1 seconds.
        /// </summary>
        void Update()
        {
            if (IsOn)
            {
                if (this._timeElapsed >= this.MusicDuration + 0.1f)
                {
                    this.TurnOff();
                }
                else
                {
                    this._timeElapsed += Time.deltaTime;
                }
            }
            
        }
        #endregion
    }
}
