/*
 * Each frame, Update clears the cached cameras, ReadTouches builds the frame's TouchAndMouse list
 * and stamps how long each finger has been down, the list is copied into FakedInput, and Dispatch
 * routes each entry. Ownership and start times are kept per fingerId across frames and removed
 * when a touch ends or is cancelled; the mouse uses fingerId -1. Touchables join a static list
 * through Register and are pruned once destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ixreLia.UI;

/// <summary>
/// Scene component that turns the frame's touches (or the mouse, when nothing touches) into
/// TouchAndMouse and routes them to touchables. A touch begins on the visible touchable under it
/// with the smallest depth; its moves and end go to that touchable (touchDownWasInThisElement
/// set) and also to another touchable it passes over (flag not set). onTouchBegan is raised for
/// every new touch, with a null sender when it began on nothing.
/// </summary>
public class InputManager : MonoBehaviour
{
    /// <summary>Camera of the 2D interface; also used for touchables whose layer no camera draws.</summary>
    public Camera cameraForInputDepth;

    /// <summary>
    /// Receives the touch as read, not the copy flagged for the owner.
    /// </summary>
    public event Action<ITouchable, TouchAndMouse> onTouchBegan;

    private static InputManager _instance;
    /// <summary>
    /// Falls back to a scene search when Awake has not run or the instance was destroyed; the
    /// result may still be null.
    /// </summary>
    public static InputManager instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType<InputManager>();
            return _instance;
        }
    }

    private static readonly List<ITouchable> _touchables = new List<ITouchable>();
    /// <summary>Cameras of the scene, gathered again each frame.</summary>
    private static Camera[] _cameras;

    /// <summary>
    /// A null value records a touch that began on nothing, so its later phases reach only
    /// touchables it passes over.
    /// </summary>
    private readonly Dictionary<int, ITouchable> _touchOwners = new Dictionary<int, ITouchable>();
    private readonly Dictionary<int, float> _touchStartTimes = new Dictionary<int, float>();
    private Vector2 _lastMousePosition;
    private float _lastMouseTime;

    public static void Register(ITouchable touchable)
    {
        if (!_touchables.Contains(touchable))
            _touchables.Add(touchable);
    }

    /// <summary>
    /// The camera that draws go: the enabled camera with the highest depth whose culling mask holds
    /// its layer, else cameraForInputDepth, else Camera.main.
    /// </summary>
    public static Camera CameraFor(GameObject go)
    {
        // Refilled lazily after Update clears it, so cameras are gathered at most once per frame.
        if (_cameras == null)
            _cameras = Camera.allCameras;
        Camera best = null;
        foreach (Camera cam in _cameras)
        {
            // Example: with layer 5 in the masks of cameras at depth 0 and 2, the depth-2 camera
            // wins; disabled cameras are skipped.
            if (cam != null && cam.enabled && (cam.cullingMask & (1 << go.layer)) != 0 && (best == null || cam.depth > best.depth))
                best = cam;
        }
        if (best != null)
            return best;
        if (instance != null && instance.cameraForInputDepth != null)
            return instance.cameraForInputDepth;
        return Camera.main;
    }

    void Awake()
    {
        _instance = this;
        _cameras = null;
        if (cameraForInputDepth == null)
            cameraForInputDepth = Camera.main;
    }

    void OnDestroy()
    {
        if (_instance == this)
            _instance = null;
    }

    void Update()
    {
        _cameras = null;
        List<TouchAndMouse> touches = ReadTouches();
        // Mirrors this frame's touches, the mouse included, for code that reads FakedInput.
        FakedInput.touches = touches.ToArray();
        FakedInput.touchCount = touches.Count;
        foreach (TouchAndMouse touch in touches)
            Dispatch(touch);
    }

    private List<TouchAndMouse> ReadTouches()
    {
        List<TouchAndMouse> touches = new List<TouchAndMouse>();
        // The mouse is read only when no finger touches, so the two never mix in one frame.
        if (Input.touchCount > 0)
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch t = Input.GetTouch(i);
                TouchAndMouse touch = new TouchAndMouse();
                touch._isReal = true;
                touch._touch = t;
                touch.fingerId = t.fingerId;
                touches.Add(touch);
            }
        }
        else
        {
            Vector2 position = Input.mousePosition;
            TouchPhase phase;
            // A mouse entry exists only in frames where the left button goes down, is held or goes
            // up; otherwise the list stays empty.
            if (Input.GetMouseButtonDown(0))
                phase = TouchPhase.Began;
            else if (Input.GetMouseButtonUp(0))
                phase = TouchPhase.Ended;
            else if (Input.GetMouseButton(0))
                phase = position != _lastMousePosition ? TouchPhase.Moved : TouchPhase.Stationary;
            else
                return touches;
            TouchAndMouse touch = new TouchAndMouse();
            touch.fingerId = -1;
            touch._position = position;
            touch._phase = phase;
            touch._tapCount = 1;
            // On Began the deltas are zero, so a jump from the last release point is not reported
            // as movement.
            touch._deltaPosition = phase == TouchPhase.Began ? Vector2.zero : position - _lastMousePosition;
            touch._deltaTime = phase == TouchPhase.Began ? 0 : Time.unscaledTime - _lastMouseTime;
            _lastMousePosition = position;
            _lastMouseTime = Time.unscaledTime;
            touches.Add(touch);
        }
        // A Began phase, or a finger seen for the first time, starts its clock; timeDelta is the
        // time since then, e.g. started at 3.0 s and read at 3.4 s gives 0.4.
        for (int i = 0; i < touches.Count; i++)
        {
            TouchAndMouse touch = touches[i];
            touch.touchWasReal = true;
            float startTime;
            if (touch.phase == TouchPhase.Began || !_touchStartTimes.TryGetValue(touch.fingerId, out startTime))
                _touchStartTimes[touch.fingerId] = startTime = Time.unscaledTime;
            touch.timeDelta = Time.unscaledTime - startTime;
            // Written back because the loop changed a copy of the struct.
            touches[i] = touch;
        }
        return touches;
    }

    private void Dispatch(TouchAndMouse touch)
    {
        ITouchable hit = FindTouchable(touch.position);
        ITouchable owner;
        _touchOwners.TryGetValue(touch.fingerId, out owner);
        // An owner destroyed mid-touch is treated as none, so no callback reaches it.
        if (IsDestroyed(owner))
            owner = null;

        TouchAndMouse own = touch;
        own.touchDownWasInThisElement = true;
        TouchAndMouse passing = touch;
        passing.touchDownWasInThisElement = false;
        // The touchable under the finger gets a second call only if it differs from the owner, so
        // the owner never receives both copies.
        bool toPassing = hit != null && hit != owner;

        switch (touch.phase)
        {
            case TouchPhase.Began:
                // Stored even when hit is null, replacing any stale owner of a reused fingerId.
                _touchOwners[touch.fingerId] = hit;
                if (hit != null)
                    hit.TouchBegan(own);
                if (onTouchBegan != null)
                    onTouchBegan(hit, touch);
                break;
            case TouchPhase.Moved:
                if (owner != null)
                    owner.TouchMoved(own);
                if (toPassing)
                    hit.TouchMoved(passing);
                break;
            case TouchPhase.Stationary:
                if (owner != null)
                    owner.TouchStationary(own);
                if (toPassing)
                    hit.TouchStationary(passing);
                break;
            // Ended and Canceled both land here and end the finger's ownership and timing.
            default:
                _touchOwners.Remove(touch.fingerId);
                _touchStartTimes.Remove(touch.fingerId);
                if (owner != null)
                    owner.TouchEnded(own);
                if (toPassing)
                    hit.TouchEnded(passing);
                break;
        }
    }

    /// <summary>The visible touchable on an active object under the point with the smallest depth; deeper in the hierarchy wins a tie.</summary>
    private ITouchable FindTouchable(Vector2 point)
    {
        _touchables.RemoveAll(IsDestroyed);
        ITouchable best = null;
        float bestDepth = float.MaxValue;
        int bestLevel = -1;
        foreach (ITouchable t in _touchables)
        {
            Behaviour behaviour = t as Behaviour;
            // Touchables that are not Behaviours skip this check and count as hierarchy level 0.
            if (behaviour != null && !(behaviour.enabled && behaviour.gameObject.activeInHierarchy))
                continue;
            if (!t.visible || !t.hitTest(point))
                continue;
            float depth = t.depth;
            int level = behaviour != null ? HierarchyLevel(behaviour.transform) : 0;
            // Depths within 0.0001 count as equal: depths 1.0 and 1.00005 tie, and the one more
            // levels below its root wins; with equal levels too, the earlier registered stays.
            if (best == null || depth < bestDepth - 0.0001f || (depth <= bestDepth + 0.0001f && level > bestLevel))
            {
                best = t;
                bestDepth = depth;
                bestLevel = level;
            }
        }
        return best;
    }

    private static bool IsDestroyed(ITouchable t)
    {
        UnityEngine.Object o = t as UnityEngine.Object;
        // Tells a destroyed Unity object, which compares equal to null, from a reference that is
        // really null or not a Unity object.
        return !object.ReferenceEquals(o, null) && o == null;
    }

    /// <summary>
    /// A root object is level 0.
    /// </summary>
    private static int HierarchyLevel(Transform t)
    {
        int level = 0;
        for (; t.parent != null; t = t.parent)
            level++;
        return level;
    }
}
