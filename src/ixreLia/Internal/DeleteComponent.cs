using UnityEngine;

namespace ixreLia.Internal
{
    /// <summary>
    /// Does nothing.
    /// </summary>
    [AddComponentMenu("ixreLia/Internal/Delete Component")]
    [ExecuteInEditMode]
    public class DeleteComponent : MonoBehaviour
    {
    }
}
