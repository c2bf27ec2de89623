// Stand-in for Master Audio (Dark Tonic): only imported by src; a played sound is written to the log.
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class MasterAudio : MonoBehaviour
    {
        public static void PlaySoundAndForget(string soundGroupName)
        {
            Debug.Log("MasterAudio: " + soundGroupName);
        }
    }
}
