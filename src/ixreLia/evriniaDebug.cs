using UnityEngine;

namespace ixreLia
{
    /// <summary>
    /// shortcut for Debug.Log with time printout added
    /// </summary>
    public static class evriniaDebug
    {
        public static void Log(string logStr, GameObject context = null)
        {
            // Time.time is seconds since play started, so entries read like "12.5: message".
            Debug.Log(Time.time + ": " + logStr, context);
        }
    }
}
