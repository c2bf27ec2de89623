/*
 * Declares an empty MonoBehaviour class with no fields or behaviour.
 */
using UnityEngine;

namespace LLAPINetwork {
	public class LLAPIBase : MonoBehaviour {}
}
