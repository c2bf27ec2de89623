/*
 * Loads audio clips by name from Resources on first request and caches them in a dictionary. The
 * single instance lives on a top-level AudioLoader object that is found or created on first access
 * and kept across scene loads.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ixreLia.Audio
{
    /// <summary>
    /// Loads sound clips by name from Resources/Sounds and keeps them for later requests.
    /// </summary>
    public class AudioLoader : MonoBehaviour
    {
        const string SoundsFolder = "Sounds/";

        static AudioLoader _instance;
        public static AudioLoader instance
        {
            get
            {
                // An existing top-level object named AudioLoader and its component are reused
                // before either is created.
                if (_instance == null)
                {
                    var root = GameObject.Find("/AudioLoader");
                    if (root == null)
                    {
                        root = new GameObject("AudioLoader");
                    }
                    _instance = root.GetComponent<AudioLoader>();
                    if (_instance == null)
                    {
                        _instance = root.AddComponent<AudioLoader>();
                    }
                    DontDestroyOnLoad(root);
                }
                return _instance;
            }
        }

        readonly Dictionary<string, AudioClip> _clips = new Dictionary<string, AudioClip>();

        /// <summary>
        /// Null when no clip of that name exists.
        /// </summary>
        public AudioClip GetSound(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            AudioClip clip;
            // A cached null, from a name that was missing earlier, is loaded again, so each later
            // request for it retries Resources and logs the warning again.
            if (!_clips.TryGetValue(name, out clip) || clip == null)
            {
                clip = Resources.Load<AudioClip>(SoundsFolder + name);
                if (clip == null)
                {
                    Debug.LogWarning("AudioLoader: no sound named " + name);
                }
                _clips[name] = clip;
            }
            return clip;
        }
    }
}
