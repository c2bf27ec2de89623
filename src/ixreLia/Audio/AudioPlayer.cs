/*
 * Keeps a list of named AudioEffect entries, each backed by its own AudioSource on a child
 * "AudioSources" object, and plays, stops and adjusts them by name. Awake builds the sources,
 * registers with AudioManager.instance and subscribes to its global music volume, sound volume and
 * music mute events; OnDestroy unregisters and unsubscribes in the same way. A source's volume is
 * computed as a global music or sound volume times the effect's own volume, and is recomputed on
 * play and when the global values change. Name lookups use List.Find, so with duplicate names the
 * first entry wins, and most methods ignore names not in the list.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace ixreLia.Audio
{
    public class AudioPlayer : MonoBehaviour
    {
        [SerializeField]
        private bool _persistGameObject;
        /// <summary>
        /// Set when persistence is switched off; instead of destroying at once, the object is
        /// destroyed at the next level load.
        /// </summary>
        bool _needsDestroy;

        [SerializeField]
        private List<AudioEffect> _audioEffects;

        /// <summary>
        /// Child object that holds one AudioSource component per effect.
        /// </summary>
        GameObject _audioSources;

        public bool persistGameObject
        {
            get { return _persistGameObject; }
            set
            {
                if (_persistGameObject != value)
                {
                    // Turning persistence on applies DontDestroyOnLoad immediately; the serialized
                    // flag alone takes effect only in Awake.
                    if (value)
                    {
                        DontDestroyOnLoad(gameObject);
                    }
                    else
                    {
                        _needsDestroy = true;
                    }
                    _persistGameObject = value;
                }
            }
        }

        void Awake()
        {
            // The serialized list can be null, for example when the component is added from code,
            // and later methods iterate it without checks.
            if (_audioEffects == null)
            {
                _audioEffects = new List<AudioEffect>();
            }
            // Must exist before CreateAudioSource runs, since each source is added as a component
            // on this child.
            _audioSources = new GameObject("AudioSources");
            _audioSources.transform.parent = this.transform;
            // This sets the child's world position, not its local one, to the origin.
            _audioSources.transform.position = Vector3.zero;

            for (int i = 0; i < _audioEffects.Count; ++i)
            {
                _audioEffects[i].source = CreateAudioSource(_audioEffects[i]);
            }

            // AudioManager.instance must be available here, as registration and event subscription
            // happen unconditionally.
            AudioManager.instance.AddAudioPlayer(this);

            AudioManager.instance.OnGlobalMusicVolumeChange += GlobalMusicVolumeChanged;
            AudioManager.instance.OnGlobalSoundVolumeChange += GlobalSoundVolumeChanged;
            AudioManager.instance.OnGlobalMusicMuteChange += GlobalMusicMuteChanged;

            if (_persistGameObject)
            {
                DontDestroyOnLoad(gameObject);
            }
        }

        /// <summary>
        /// Unity calls this after a level loads; it completes the deferred destroy requested
        /// through persistGameObject.
        /// </summary>
        void OnLevelWasLoaded(int level)
        {
            if (_needsDestroy)
            {
                Destroy(this.gameObject);
            }
        }

        void OnDestroy()
        {
            AudioManager.instance.RemoveAudioPlayer(this);
            AudioManager.instance.OnGlobalMusicVolumeChange -= GlobalMusicVolumeChanged;
            AudioManager.instance.OnGlobalSoundVolumeChange -= GlobalSoundVolumeChanged;
            AudioManager.instance.OnGlobalMusicMuteChange -= GlobalMusicMuteChanged;
        }

        public void AddSound(string soundName)
        {
            AddSound(soundName, false, 1.0f);
        }

        /// <summary>
        /// Effects added here load their clip by name through AudioLoader, so the clip starts null
        /// and CreateAudioSource fetches it.
        /// </summary>
        public void AddSound(string soundName, bool loop, float volume)
        {
            AudioEffect audio = new AudioEffect();
            audio.loadFromResources = true;

            audio.name = soundName;
            audio.volume = volume;
            audio.loop = loop;
            audio.clip = null;

            audio.source = CreateAudioSource(audio);

            // The new effect is appended after its source is built, so duplicate names resolve to
            // the earlier entry in later lookups.
            _audioEffects.Add(audio);
        }

        AudioSource CreateAudioSource(AudioEffect audioEffect)
        {

            // An effect with no name takes its assigned clip's name, so inspector-assigned clips
            // can still be found by name later.
            if(audioEffect.name == null || audioEffect.name.Length == 0){
                if(audioEffect.clip != null){
                    audioEffect.name = audioEffect.clip.name;
                }
            }
            AudioClip clip;

            // Both the resources and streaming-assets flags fetch the clip from
            // AudioLoader.instance by name; otherwise the directly assigned clip is used.
            if (audioEffect.loadFromResources)
            {
                clip = AudioLoader.instance.GetSound(audioEffect.name);
            }
            else if (audioEffect.loadFromStreamingAssets)
            {
                clip = AudioLoader.instance.GetSound(audioEffect.name);
            }
            else
            {
                clip = audioEffect.clip;
            }

            AudioSource audioSource = _audioSources.AddComponent<AudioSource>();

            audioSource.clip = clip;
            audioSource.loop = audioEffect.loop;
            // Example: musicVolume 0.5 and effect volume 0.8 give a source volume of 0.4; the
            // music mute state is applied only to music entries.
            if (audioEffect.playAsMusic)
            {
                audioSource.volume = AudioManager.instance.musicVolume * audioEffect.volume;
                audioSource.mute = AudioManager.instance.muteMusic;
            }
            else
            {
                audioSource.volume = AudioManager.instance.soundVolume * audioEffect.volume;
            }
            // Stopping and clearing playOnAwake keeps the source silent until PlaySound is called.
            audioSource.Stop();
            audioSource.playOnAwake = false;

            return audioSource;
        }

        /// <summary>
        /// Returns false both for an unknown name and for an entry whose source is missing.
        /// </summary>
        public bool IsPlaying(string soundName)
        {
            AudioEffect audio = _audioEffects.Find(s => s.name.Equals(soundName));
            if (audio == null)
            {
                return false;
            }
            if (audio.source == null)
            {
                return false;
            }
            return audio.source.isPlaying;
        }

        public bool CanPlaySound(string soundName)
        {
            AudioEffect audio = _audioEffects.Find(s => s.name.Equals(soundName));
            return audio != null;
        }

        public void PlaySound(string soundName)
        {
            PlaySound(soundName, 0);
        }

        /// <summary>
        /// Returns the clip length in seconds from the entry's source, or 0 when the name is
        /// unknown.
        /// </summary>
        public float GetAudioClipLength(string soundName)
        {
            AudioEffect audio = _audioEffects.Find(s => s.name.Equals(soundName));
            if (audio == null)
            {
                return 0;
            }
            else
                return audio.source.clip.length;
        }

        public void PlaySound(string soundName, float delay)
        {
            AudioEffect audio = _audioEffects.Find(s => s.name.Equals(soundName));

            if (audio == null)
            {
                return;
            }

            AudioSource source = audio.source;

            // Loop and volume are reset from the effect's stored values, so a change made to the
            // source by SetLoop or StopSound with finishLoop lasts only until the next PlaySound.
            source.loop = audio.loop;
            if (audio.playAsMusic)
            {
                source.volume = AudioManager.instance.musicVolume * audio.volume;
            }
            else
            {
                source.volume = AudioManager.instance.soundVolume * audio.volume;
            }

            // A delay of zero or less plays immediately; a positive delay is in seconds.
            if (delay > 0)
            {
                source.PlayDelayed(delay);
            }
            else
            {
                source.Play();
            }
        }

        public void StopSound(string soundName)
        {
            StopSound(soundName, false);
        }

        public void StopSound(string soundName, bool finishLoop, bool showErrors = true)
        {
            AudioEffect audio = _audioEffects.Find(s => s.name.Equals(soundName));

            if (audio == null)
            {
                return;
            }

            // With finishLoop the source is not stopped; clearing loop lets the current pass end
            // on its own.
            if (!finishLoop)
            {
                audio.source.Stop();
            }
            else
            {
                audio.source.loop = false;
            }
        }

        public void StopAllSounds()
        {
            for (int i = 0; i < _audioEffects.Count; ++i)
            {
                _audioEffects[i].source.Stop();
            }
        }

        public void StopMusic(string musicName)
        {
            AudioEffect audio = _audioEffects.Find(s => s.name.Equals(musicName));
            if (audio == null)
            {
                return;
            }
            audio.source.Stop();
        }

        /// <summary>
        /// Touches only entries flagged as music; reached through the global music mute event.
        /// </summary>
        void MuteMusic(bool mute)
        {
            for (int i = 0; i < _audioEffects.Count; ++i)
            {
                if (_audioEffects[i].playAsMusic)
                {
                    _audioEffects[i].source.mute = mute;
                }
            }
        }

        public void SetVolume(string soundName, float volume)
        {
            AudioEffect audio = _audioEffects.Find(s => s.name.Equals(soundName));

            if (audio == null)
            {
                return;
            }

            audio.volume = volume;
            // The new volume is stored on the effect so global volume changes recompute the source
            // from it.
            audio.source.volume = AudioManager.instance.soundVolume * volume;
        }

        public void SetPitch(string soundName, float pitch)
        {
            AudioEffect audio = _audioEffects.Find(s => s.name.Equals(soundName));

            if (audio == null)
            {
                return;
            }

            audio.source.pitch = pitch;
        }

        /// <summary>
        /// Applies to every non-music entry and stores the value per effect, so later global sound
        /// changes keep it.
        /// </summary>
        public void SetVolume(float volume)
        {
            for (int i = 0; i < _audioEffects.Count; ++i)
            {
                if (!_audioEffects[i].playAsMusic)
                {
                    _audioEffects[i].volume = volume;
                    _audioEffects[i].source.volume = AudioManager.instance.soundVolume * volume;
                }
            }
        }

        public void SetMusicVolume(string musicName, float volume)
        {
            AudioEffect audio = _audioEffects.Find(s => s.name.Equals(musicName));
            if (audio == null)
            {
                return;
            }
            audio.volume = volume;
            audio.source.volume = AudioManager.instance.musicVolume * volume;
        }

        /// <summary>
        /// Applies to every music entry, storing the value per effect for later global music volume
        /// changes.
        /// </summary>
        public void SetMusicVolume(float volume)
        {
            for (int i = 0; i < _audioEffects.Count; ++i)
            {
                if (_audioEffects[i].playAsMusic)
                {
                    _audioEffects[i].volume = volume;
                    _audioEffects[i].source.volume = AudioManager.instance.musicVolume * volume;
                }
            }
        }

        public void SetLoop(string soundName, bool loop)
        {
            AudioEffect audio = _audioEffects.Find(s => s.name.Equals(soundName));

            if (audio == null)
            {
                return;
            }

            audio.source.loop = loop;
        }

        /// <summary>
        /// Recomputes each non-music source from the current global sound volume and that effect's
        /// stored volume.
        /// </summary>
        void GlobalSoundVolumeChanged(System.Object sender, EventArgs empty)
        {
            for (int i = 0; i < _audioEffects.Count; ++i)
            {
                if (!_audioEffects[i].playAsMusic)
                {
                    _audioEffects[i].source.volume = AudioManager.instance.soundVolume * _audioEffects[i].volume;
                }
            }
        }

        /// <summary>
        /// Same recomputation for music entries, using the global music volume.
        /// </summary>
        void GlobalMusicVolumeChanged(System.Object sender, EventArgs empty)
        {
            for (int i = 0; i < _audioEffects.Count; ++i)
            {
                if (_audioEffects[i].playAsMusic)
                {
                    _audioEffects[i].source.volume = AudioManager.instance.musicVolume * _audioEffects[i].volume;
                }
            }
        }

        void GlobalMusicMuteChanged(bool mute)
        {
            MuteMusic(mute);
        }
    }
}
