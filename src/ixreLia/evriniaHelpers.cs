/*
 * Static wrapper that returns the result of a GameObject's GetPath extension.
 */
using UnityEngine;

namespace ixreLia
{
    public static class evriniaHelpers
    {
        public static string GetPath(GameObject go)
        {
            return go.GetPath();
        }
    }
}
