/*
 * Declares a static Assign method taking a scene GUID, a GUID, a target component and a source
 * GameObject.
 */
using System;
using ixreLia.Internal;
using Object = UnityEngine.Object;
using ixreLia;
using UnityEngine;

namespace ixreLia.Internal
{
    public static class DelegateAssigner
    {
        public static void Assign(string sceneGUID, string GUID, MonoBehaviour assignToComponent, GameObject assignWhatGO)
        {
        }
    }
}
