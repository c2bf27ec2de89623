/*
 * Gives UI code one shape for real touches and for input it builds itself. Each TouchAndMouse
 * either wraps a Unity Touch or carries its own values, and the static touches array and
 * touchCount are state shared between that code's users.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace ixreLia.UI
{
    public struct TouchAndMouse
    {
        public bool touchWasReal;
        public bool touchDownWasInThisElement;
        /// <summary>
        /// With _isReal set, these properties read from the wrapped Touch and ignore the underscore
        /// fields; otherwise they return the underscore fields. fingerId, timeDelta and the two
        /// flags have no such switch.
        /// </summary>
        public Vector2 position { get { if (_isReal) return _touch.position; else return _position; } }
        public Vector2 deltaPosition { get { if (_isReal) return _touch.deltaPosition; else return _deltaPosition; } }
        public float deltaTime { get { if (_isReal) return _touch.deltaTime; else return _deltaTime; } }
        public int tapCount { get { if (_isReal) return _touch.tapCount; else return _tapCount; } }
        public TouchPhase phase { get { if (_isReal) return _touch.phase; else return _phase; } }


        //vars
        public bool _isReal;
        public Touch _touch;
        public int fingerId;
        public Vector2 _position;
        public Vector2 _deltaPosition;
        public float _deltaTime;
        public float timeDelta;
        public int _tapCount;
        public TouchPhase _phase;
    }

    public class FakedInput
    {
        public static TouchAndMouse[] touches;
        public static int touchCount;
        public static bool multiTouchEnabled = false;

        public static TouchAndMouse GetTouch(int index)
        {
            return touches[0];
        }
    }

}
