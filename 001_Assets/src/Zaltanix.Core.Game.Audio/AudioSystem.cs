using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zaltanix.Core.Game.Audio
{
    public class AudioSystem : MonoBehaviour
    {
        public enum ECategory
        {
            Music,
            MUSIC = Music,
            BGM = Music,
            BGM_EVENTS,
            Official,
            INGAME_RADIO,
            Effects,
            EFFECTS = Effects,
            SFX = Effects,
            Sfx = Effects,
            EFFECTS_EVENTS,
            UI,
            Interface,
            Object,
            VFX,
            CUE,
            SfxGrabW
        }

        public enum EPlayMode
        {
            Normal,
            Once,
            ONCE = Once,
            ONE_SHOT,
            Single,
            Loop,
            First,
            Random,
            Sequence,
            Spatial,
            UI
        }

        public enum EPriority
        {
            Low,
            Normal,
            NORMAL = Normal,
            ForceNormal,
            MIDDLE,
            High,
            UX,
            Highest,
            BACKGROUND_MUSIC,
            ALWAYS_PLAY
        }

        private class Channel
        {
            public float Volume = 1f;
            public float TargetVolume = 1f;
            public float FadeSpeed;
        }

        private class Voice
        {
            public string Name;
            public ECategory Category;
            public EPlayMode Mode;
            public EPriority Priority;
            public float VolumeScale = 1f;
            public float Fade = 1f;
            public float FadeSpeed;
            public AudioSource Source;
        }

        private class Request
        {
            public string Name;
            public ECategory Category;
            public float Volume;
            public float FadeTime;
            public EPlayMode Mode;
            public EPriority Priority;
        }

        private static readonly Dictionary<ECategory, ECategory> _parents = new Dictionary<ECategory, ECategory>
        {
            { ECategory.Official, ECategory.Music },
            { ECategory.INGAME_RADIO, ECategory.Music },
            { ECategory.UI, ECategory.Effects },
            { ECategory.Interface, ECategory.Effects },
            { ECategory.Object, ECategory.Effects },
            { ECategory.VFX, ECategory.Effects },
            { ECategory.CUE, ECategory.Effects },
            { ECategory.SfxGrabW, ECategory.Effects }
        };

        #region Inspector

        [SerializeField] private string _soundsPath = "Sounds/";
        [SerializeField] private int _voicesPerCategory = 8;

        #endregion

        private readonly Dictionary<ECategory, Channel> _channels = new Dictionary<ECategory, Channel>();
        private readonly List<Voice> _voices = new List<Voice>();
        private readonly List<AudioSource> _freeSources = new List<AudioSource>();
        private readonly List<Request> _requests = new List<Request>();
        private readonly Dictionary<string, int> _sequences = new Dictionary<string, int>();
        private AudioSource _oneShotSource;

        private void Update()
        {
            foreach (Channel channel in _channels.Values)
            {
                channel.Volume = Mathf.MoveTowards(channel.Volume, channel.TargetVolume, channel.FadeSpeed * Time.deltaTime);
            }
            foreach (Voice voice in _voices)
            {
                voice.Fade = Mathf.MoveTowards(voice.Fade, 1f, voice.FadeSpeed * Time.deltaTime);
            }
            ReleaseFinishedVoices();
            ApplyVolumes();
            foreach (Request request in _requests.ToList())
            {
                if (CanPlayNow(request.Category, request.Priority))
                {
                    _requests.Remove(request);
                    Play(request);
                }
            }
        }

        public void Play(string name, ECategory category = ECategory.Effects, float pitch = 1f, EPlayMode mode = EPlayMode.Normal, EPriority priority = EPriority.Normal)
        {
            Play(name, category, pitch, 1f, mode, priority);
        }

        public void Play(string name, EPlayMode mode)
        {
            Play(name, ECategory.Effects, 1f, mode);
        }

        public void Play(string name, float pitch)
        {
            Play(name, ECategory.Effects, pitch);
        }

        public void PlayWhenPossible(string name, ECategory category, float volume, float fadeTime, EPlayMode mode, EPriority priority)
        {
            if (IsPlaying(name, category) || _requests.Any(r => r.Name == name && r.Category == category))
            {
                return;
            }
            Request request = new Request { Name = name, Category = category, Volume = volume, FadeTime = fadeTime, Mode = mode, Priority = priority };
            if (CanPlayNow(category, priority))
            {
                Play(request);
            }
            else
            {
                _requests.Add(request);
            }
        }

        public void Stop(ECategory category)
        {
            _requests.RemoveAll(r => r.Category == category);
            foreach (Voice voice in _voices.Where(v => v.Category == category).ToList())
            {
                Release(voice);
            }
        }

        public void Stop(string name)
        {
            _requests.RemoveAll(r => r.Name == name);
            foreach (Voice voice in _voices.Where(v => v.Name == name).ToList())
            {
                Release(voice);
            }
        }

        public IEnumerable<string> GetSoundsPlaying(ECategory category)
        {
            ReleaseFinishedVoices();
            return _voices.Where(v => v.Category == category).Select(v => v.Name).ToList();
        }

        public IEnumerable<EPlayMode> GetModeSoundsPlaying(ECategory category)
        {
            ReleaseFinishedVoices();
            return _voices.Where(v => v.Category == category).Select(v => v.Mode).ToList();
        }

        public float GetVolume(ECategory category)
        {
            return GetChannel(category).TargetVolume;
        }

        public void SetVolume(ECategory category, float volume, float fadeTime)
        {
            Channel channel = GetChannel(category);
            channel.TargetVolume = Mathf.Clamp01(volume);
            if (fadeTime <= 0f)
            {
                channel.Volume = channel.TargetVolume;
                channel.FadeSpeed = 0f;
            }
            else
            {
                channel.FadeSpeed = Mathf.Abs(channel.TargetVolume - channel.Volume) / fadeTime;
            }
            ApplyVolumes();
        }

        public void SetAllVolumes(float volume, float fadeTime)
        {
            foreach (ECategory category in System.Enum.GetValues(typeof(ECategory)).Cast<ECategory>().Distinct())
            {
                SetVolume(category, volume, fadeTime);
            }
        }

        private void Play(Request request)
        {
            Voice voice = Play(request.Name, request.Category, 1f, request.Volume, request.Mode, request.Priority);
            if (voice != null && request.FadeTime > 0f)
            {
                voice.Fade = 0f;
                voice.FadeSpeed = 1f / request.FadeTime;
                ApplyVolume(voice);
            }
        }

        private Voice Play(string name, ECategory category, float pitch, float volume, EPlayMode mode, EPriority priority)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            AudioClip clip = SelectClip(name, mode);
            if (clip == null)
            {
                return null;
            }
            if (mode == EPlayMode.ONE_SHOT)
            {
                if (_oneShotSource == null)
                {
                    _oneShotSource = gameObject.AddComponent<AudioSource>();
                    _oneShotSource.playOnAwake = false;
                }
                _oneShotSource.pitch = pitch;
                _oneShotSource.PlayOneShot(clip, volume * GetEffectiveVolume(category));
                return null;
            }
            ReleaseFinishedVoices();
            if (mode == EPlayMode.Single && IsPlaying(name, category))
            {
                return null;
            }
            List<Voice> playing = _voices.Where(v => v.Category == category).ToList();
            if (playing.Count >= _voicesPerCategory)
            {
                Voice weakest = playing.OrderBy(v => v.Priority).First();
                if (weakest.Priority > priority)
                {
                    return null;
                }
                Release(weakest);
            }

            Voice voice = new Voice { Name = name, Category = category, Mode = mode, Priority = priority, VolumeScale = volume, Source = TakeSource() };
            voice.Source.clip = clip;
            voice.Source.pitch = pitch;
            voice.Source.loop = mode == EPlayMode.Loop || mode == EPlayMode.Single;
            voice.Source.spatialBlend = mode == EPlayMode.Spatial ? 1f : 0f;
            _voices.Add(voice);
            ApplyVolume(voice);
            voice.Source.Play();
            return voice;
        }

        private AudioClip SelectClip(string name, EPlayMode mode)
        {
            AudioClip[] variants = Resources.LoadAll<AudioClip>(_soundsPath + name);
            if (variants.Length == 0)
            {
                return Resources.Load<AudioClip>(_soundsPath + name);
            }
            if (mode == EPlayMode.Random)
            {
                return variants[Random.Range(0, variants.Length)];
            }
            if (mode == EPlayMode.Sequence)
            {
                int index;
                _sequences.TryGetValue(name, out index);
                _sequences[name] = index + 1;
                return variants[index % variants.Length];
            }
            return variants[0];
        }

        private bool IsPlaying(string name, ECategory category)
        {
            ReleaseFinishedVoices();
            return _voices.Any(v => v.Name == name && v.Category == category);
        }

        private bool CanPlayNow(ECategory category, EPriority priority)
        {
            ReleaseFinishedVoices();
            return !_voices.Any(v => v.Category == category && v.Priority > priority);
        }

        private AudioSource TakeSource()
        {
            if (_freeSources.Count > 0)
            {
                AudioSource free = _freeSources[_freeSources.Count - 1];
                _freeSources.RemoveAt(_freeSources.Count - 1);
                return free;
            }
            GameObject voiceObject = new GameObject("Voice");
            voiceObject.transform.SetParent(transform, false);
            AudioSource source = voiceObject.AddComponent<AudioSource>();
            source.playOnAwake = false;
            return source;
        }

        private void Release(Voice voice)
        {
            voice.Source.Stop();
            voice.Source.clip = null;
            _voices.Remove(voice);
            _freeSources.Add(voice.Source);
        }

        private void ReleaseFinishedVoices()
        {
            foreach (Voice voice in _voices.Where(v => v.Source == null || !v.Source.isPlaying).ToList())
            {
                _voices.Remove(voice);
                if (voice.Source != null)
                {
                    voice.Source.clip = null;
                    _freeSources.Add(voice.Source);
                }
            }
        }

        private Channel GetChannel(ECategory category)
        {
            Channel channel;
            if (!_channels.TryGetValue(category, out channel))
            {
                channel = new Channel();
                _channels[category] = channel;
            }
            return channel;
        }

        private float GetEffectiveVolume(ECategory category)
        {
            ECategory parent;
            float volume = GetChannel(category).Volume;
            return _parents.TryGetValue(category, out parent) ? volume * GetChannel(parent).Volume : volume;
        }

        private void ApplyVolumes()
        {
            foreach (Voice voice in _voices)
            {
                ApplyVolume(voice);
            }
        }

        private void ApplyVolume(Voice voice)
        {
            float volume = GetEffectiveVolume(voice.Category);
            voice.Source.volume = volume * voice.VolumeScale * voice.Fade;
            voice.Source.mute = volume <= 0f;
        }
    }
}
