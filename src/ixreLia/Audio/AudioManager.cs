/*
 * Holds the global sound volume, music volume and music mute as properties whose setters raise an
 * event only when the stored value changes, so subscribers react once per real change.
 * AudioPlayers are registered in a list that PlaySound walks to find one able to play a named
 * sound. If none can, a single AudioSource added to this object plays the clip from AudioLoader.
 * The instance is found or created on a persistent top-level AudioManager object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace ixreLia.Audio
{
    /// <summary>
    /// Global audio settings: sound and music volume (0..1) and music mute, announced to every
    /// AudioPlayer through the change events. One-shot UI sounds are played by name.
    /// </summary>
    public class AudioManager : MonoBehaviour
    {
        static AudioManager _instance;
        public static AudioManager instance
        {
            get
            {
                if (_instance == null)
                {
                    var root = GameObject.Find("/AudioManager");
                    if (root == null)
                    {
                        root = new GameObject("AudioManager");
                    }
                    _instance = root.GetComponent<AudioManager>();
                    if (_instance == null)
                    {
                        _instance = root.AddComponent<AudioManager>();
                    }
                    DontDestroyOnLoad(root);
                }
                return _instance;
            }
        }

        public event EventHandler OnGlobalSoundVolumeChange;
        public event EventHandler OnGlobalMusicVolumeChange;
        public event Action<bool> OnGlobalMusicMuteChange;

        /// <summary>
        /// Players are kept in order of registration, and PlaySound uses the first active one that
        /// can play the sound. AddAudioPlayer rejects duplicates.
        /// </summary>
        readonly List<AudioPlayer> _audioPlayers = new List<AudioPlayer>();
        /// <summary>
        /// Created on the first sound that no player can play, and reused for every later one.
        /// </summary>
        AudioSource _oneShotSource;

        float _soundVolume = 1f;
        public float soundVolume
        {
            get { return _soundVolume; }
            set
            {
                // Clamping comes before the comparison: with the volume at 1, setting 1.5 clamps
                // to 1, matches, and raises no event.
                value = Mathf.Clamp01(value);
                if (_soundVolume == value) { return; }
                _soundVolume = value;
                if (OnGlobalSoundVolumeChange != null) { OnGlobalSoundVolumeChange(this, EventArgs.Empty); }
            }
        }

        float _musicVolume = 1f;
        public float musicVolume
        {
            get { return _musicVolume; }
            set
            {
                value = Mathf.Clamp01(value);
                if (_musicVolume == value) { return; }
                _musicVolume = value;
                if (OnGlobalMusicVolumeChange != null) { OnGlobalMusicVolumeChange(this, EventArgs.Empty); }
            }
        }

        bool _muteMusic;
        public bool muteMusic
        {
            get { return _muteMusic; }
            set
            {
                // The mute event passes the new value, while the volume events carry empty
                // arguments.
                if (_muteMusic == value) { return; }
                _muteMusic = value;
                if (OnGlobalMusicMuteChange != null) { OnGlobalMusicMuteChange(value); }
            }
        }

        public void AddAudioPlayer(AudioPlayer player)
        {
            if (!_audioPlayers.Contains(player))
            {
                _audioPlayers.Add(player);
            }
        }

        public void RemoveAudioPlayer(AudioPlayer player)
        {
            _audioPlayers.Remove(player);
        }

        /// <summary>
        /// A live AudioPlayer that knows the sound plays it with its own settings; otherwise the clip
        /// is loaded by name and played once at the sound volume.
        /// </summary>
        public void PlaySound(string soundName)
        {
            foreach (var player in _audioPlayers)
            {
                // Players that are destroyed or inactive in the hierarchy are skipped but stay in
                // the list.
                if (player != null && player.gameObject.activeInHierarchy && player.CanPlaySound(soundName))
                {
                    player.PlaySound(soundName);
                    return;
                }
            }

            if (_oneShotSource == null)
            {
                _oneShotSource = gameObject.AddComponent<AudioSource>();
                _oneShotSource.playOnAwake = false;
            }
            // Stopping first means a new one-shot cuts off any earlier one still playing on this
            // source.
            _oneShotSource.Stop();
            _oneShotSource.clip = AudioLoader.instance.GetSound(soundName);
            _oneShotSource.loop = false;
            // The volume is taken when the sound starts, so a later soundVolume change does not
            // reach a one-shot already playing.
            _oneShotSource.volume = _soundVolume;
            _oneShotSource.Play();
        }
    }
}
