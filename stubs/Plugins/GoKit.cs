// Stand-in for GoKit (prime31 tween library): tweens, chains and property tweens ticked by the engine's player loop.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Holds only part of GoKit's ease list; the library also offers further curves, such as the
/// elastic and bounce families, which are not defined here.
/// </summary>
public enum GoEaseType {
    Linear,
    SineOut,
    SineInOut,
    QuadIn,
    QuadOut,
    QuadInOut,
    CubicIn,
    CircOut,
    CircInOut,
    BackIn,
    BackOut
}

public enum GoLoopType {
    RestartFromBeginning,
    PingPong
}

/// <summary>
/// GoKit also has LateUpdate and FixedUpdate; here a tween either advances by Time.deltaTime once a
/// frame, or, with TimeScaleIndependentUpdate, by Time.unscaledDeltaTime.
/// </summary>
public enum GoUpdateType {
    Update,
    TimeScaleIndependentUpdate
}

public enum GoTweenState {
    Running,
    Paused,
    Complete,
    Destroyed
}

/// <summary>
/// Keeps the live tweens and advances them once a frame from PlayerLoop.onFrame.
/// </summary>
public class Go : MonoBehaviour {
    static readonly List<AbstractGoTween> _tweens = new List<AbstractGoTween>();

    public static GoTween to(object target, float duration, GoTweenConfig config) {
        var tween = new GoTween(target, duration, config);
        addTween(tween);
        return tween;
    }

    public static void addTween(AbstractGoTween tween) {
        if (tween == null || !tween.isValid() || _tweens.Contains(tween)) {
            return;
        }
        _tweens.Add(tween);
        // Re-subscribing keeps exactly one hook, also after PlayerLoop.Reset cleared the event.
        PlayerLoop.onFrame -= update;
        PlayerLoop.onFrame += update;
    }

    public static bool removeTween(AbstractGoTween tween) {
        return _tweens.Remove(tween);
    }

    static void update() {
        foreach (var tween in _tweens.ToArray()) {
            if (!_tweens.Contains(tween)) {
                continue;
            }
            if (!tween.isValid()) {
                _tweens.Remove(tween);
                continue;
            }
            float deltaTime = tween.updateType == GoUpdateType.TimeScaleIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime;
            if (tween.update(deltaTime) && tween.autoRemoveOnComplete) {
                _tweens.Remove(tween);
            }
        }
    }
}

/// <summary>
/// Only a completion handler and play, complete and destroy exist; GoKit's tweens also offer pause,
/// rewind, restart and reverse and further event hooks, which are absent here.
/// </summary>
public abstract class AbstractGoTween {
    public GoTweenState state { get; protected set; }
    public bool autoRemoveOnComplete { get; set; }
    public float timeScale { get; set; } = 1f;
    public GoUpdateType updateType { get; protected set; }
    /// <summary>Delay plus all iterations; infinite for endless loops.</summary>
    public float totalDuration { get; protected set; }
    public float totalElapsedTime { get; protected set; }

    Action<AbstractGoTween> _onComplete;

    public void setOnCompleteHandler(Action<AbstractGoTween> onComplete) {
        _onComplete = onComplete;
    }

    public virtual bool isValid() {
        return state != GoTweenState.Destroyed;
    }

    public virtual void play() {
        if (state != GoTweenState.Destroyed && state != GoTweenState.Complete) {
            state = GoTweenState.Running;
        }
    }

    /// <summary>Jumps to the end state; the next frame finishes the tween and calls its handler.</summary>
    public virtual void complete() {
        if (float.IsInfinity(totalDuration) || state == GoTweenState.Destroyed) {
            return;
        }
        goTo(totalDuration);
    }

    public virtual void destroy() {
        state = GoTweenState.Destroyed;
        Go.removeTween(this);
    }

    /// <summary>Advances by deltaTime scaled by timeScale; true once complete.</summary>
    internal bool update(float deltaTime) {
        if (state == GoTweenState.Running) {
            advanceTo(totalElapsedTime + deltaTime * timeScale);
        }
        return state == GoTweenState.Complete;
    }

    internal void advanceTo(float time) {
        if (state == GoTweenState.Destroyed || state == GoTweenState.Complete) {
            return;
        }
        goTo(Math.Min(time, totalDuration));
        if (totalElapsedTime >= totalDuration) {
            state = GoTweenState.Complete;
            _onComplete?.Invoke(this);
        }
    }

    /// <summary>Sets the elapsed time (delay included) and applies the matching state.</summary>
    protected abstract void goTo(float time);
}

public class GoTween : AbstractGoTween {
    public object target { get; private set; }
    public float duration { get; private set; }
    public float delay { get; private set; }
    public int iterations { get; private set; }
    public GoLoopType loopType { get; private set; }
    public GoEaseType easeType { get; private set; }

    readonly List<AbstractTweenProperty> _properties = new List<AbstractTweenProperty>();
    bool _didInit;

    public GoTween(object target, float duration, GoTweenConfig config, Action<AbstractGoTween> onComplete = null) {
        this.target = target;
        this.duration = duration;
        delay = config.delay;
        iterations = config.iterations;
        loopType = config.loopType;
        easeType = config.easeType;
        timeScale = config.timeScale;
        updateType = config.updateType;
        autoRemoveOnComplete = true;
        state = GoTweenState.Running;
        foreach (var property in config.tweenProperties) {
            // Each tween gets its own copy, so one config can drive several tweens at once.
            _properties.Add(property.copy());
        }
        totalDuration = iterations < 0 ? float.PositiveInfinity : delay + iterations * duration;
        if (onComplete != null) {
            setOnCompleteHandler(onComplete);
        }
    }

    public override bool isValid() {
        var unityObject = target as UnityEngine.Object;
        return base.isValid() && target != null && (!(target is UnityEngine.Object) || unityObject != null);
    }

    protected override void goTo(float time) {
        totalElapsedTime = time;
        if (time < delay || !isValid()) {
            return;
        }
        if (!_didInit) {
            _didInit = true;
            _properties.RemoveAll(property => !property.prepare(target));
        }
        float runTime = time - delay;
        int iteration;
        float iterationTime;
        if (time >= totalDuration || (iterations >= 0 && runTime >= iterations * duration)) {
            iteration = Math.Max(iterations - 1, 0);
            iterationTime = duration;
        } else if (duration <= 0f) {
            iteration = 0;
            iterationTime = duration;
        } else {
            iteration = (int)(runTime / duration);
            iterationTime = runTime - iteration * duration;
        }
        bool reversed = loopType == GoLoopType.PingPong && iteration % 2 == 1;
        float linear = duration <= 0f ? 1f : Mathf.Clamp01(iterationTime / duration);
        // A ping-pong iteration going back plays the forward curve mirrored in time.
        float factor = GoEase.apply(easeType, reversed ? 1f - linear : linear);
        foreach (var property in _properties) {
            property.tweenUpdated(target, factor);
        }
    }
}

/// <summary>
/// Takes no configuration here, so a collection runs its items once; GoKit's collections take a
/// GoTweenCollectionConfig that sets iterations and loop type.
/// </summary>
public abstract class AbstractGoTweenCollection : AbstractGoTween {
    protected class Item {
        public float start;
        public float duration;
        public AbstractGoTween tween;
    }

    protected readonly List<Item> _items = new List<Item>();

    protected AbstractGoTweenCollection() {
        state = GoTweenState.Paused;
        Go.addTween(this);
    }

    public override bool isValid() {
        return base.isValid() && _items.TrueForAll(item => item.tween == null || item.tween.isValid());
    }

    protected override void goTo(float time) {
        totalElapsedTime = time;
        foreach (var item in _items) {
            if (item.tween != null && time >= item.start) {
                // Compared on the item's end so float error never leaves a finished item short of its end.
                item.tween.advanceTo(time >= item.start + item.duration ? item.duration : time - item.start);
            }
        }
    }
}

/// <summary>
/// Runs the appended tweens and delays one after the other; it joins Go paused and starts on play().
/// </summary>
public class GoTweenChain : AbstractGoTweenCollection {
    public GoTweenChain append(AbstractGoTween tween) {
        Go.removeTween(tween);
        tween.play();
        add(tween, tween.totalDuration);
        return this;
    }

    public GoTweenChain appendDelay(float delay) {
        add(null, delay);
        return this;
    }

    void add(AbstractGoTween tween, float duration) {
        _items.Add(new Item { start = totalDuration, duration = duration, tween = tween });
        totalDuration += duration;
    }
}

/// <summary>
/// Covers only part of GoKit's configuration: an int property tween and the config's own event
/// handlers, such as onComplete, are absent; the handler can only be set on the tween itself.
/// </summary>
public class GoTweenConfig {
    public List<AbstractTweenProperty> tweenProperties { get; } = new List<AbstractTweenProperty>();
    public float delay;
    public int iterations = 1;
    public GoLoopType loopType;
    public GoEaseType easeType;
    public float timeScale = 1f;
    public GoUpdateType updateType;

    public GoTweenConfig addTweenProperty(AbstractTweenProperty tweenProp) {
        tweenProperties.Add(tweenProp);
        return this;
    }

    public GoTweenConfig clearProperties() {
        tweenProperties.Clear();
        return this;
    }

    public GoTweenConfig position(Vector3 endValue, bool isRelative = false) {
        return addTweenProperty(new PositionTweenProperty(endValue, isRelative, false));
    }

    public GoTweenConfig localPosition(Vector3 endValue, bool isRelative = false) {
        return addTweenProperty(new PositionTweenProperty(endValue, isRelative, true));
    }

    public GoTweenConfig localRotation(Vector3 endValue, bool isRelative = false) {
        return addTweenProperty(new RotationTweenProperty(endValue, isRelative));
    }

    public GoTweenConfig scale(Vector3 endValue, bool isRelative = false) {
        return addTweenProperty(new ScaleTweenProperty(endValue, isRelative));
    }

    public GoTweenConfig scale(float endValue, bool isRelative = false) {
        return scale(new Vector3(endValue, endValue, endValue), isRelative);
    }

    public GoTweenConfig floatProp(string propertyName, float endValue, bool isRelative = false) {
        return addTweenProperty(new FloatTweenProperty(propertyName, endValue, isRelative));
    }

    public GoTweenConfig colorProp(string propertyName, Color endValue, bool isRelative = false) {
        return addTweenProperty(new ColorTweenProperty(propertyName, endValue, isRelative));
    }

    public GoTweenConfig setDelay(float seconds) {
        delay = seconds;
        return this;
    }

    public GoTweenConfig setEaseType(GoEaseType easeType) {
        this.easeType = easeType;
        return this;
    }

    /// <summary>-1 loops for ever.</summary>
    public GoTweenConfig setIterations(int iterations) {
        this.iterations = iterations;
        return this;
    }

    public GoTweenConfig setIterations(int iterations, GoLoopType loopType) {
        this.iterations = iterations;
        this.loopType = loopType;
        return this;
    }

    public GoTweenConfig setTimeScale(float timeScale) {
        this.timeScale = timeScale;
        return this;
    }

    public GoTweenConfig setUpdateType(GoUpdateType updateType) {
        this.updateType = updateType;
        return this;
    }
}

static class GoEase {
    const float Back = 1.70158f;

    /// <summary>Eases t in 0..1; the ends are exact so a finished tween lands on its end value.</summary>
    public static float apply(GoEaseType type, float t) {
        if (t <= 0f || t >= 1f) {
            return t <= 0f ? 0f : 1f;
        }
        switch (type) {
            case GoEaseType.SineOut: return Mathf.Sin(t * Mathf.PI * 0.5f);
            case GoEaseType.SineInOut: return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
            case GoEaseType.QuadIn: return t * t;
            case GoEaseType.QuadOut: return -t * (t - 2f);
            case GoEaseType.QuadInOut: return t < 0.5f ? 2f * t * t : -2f * t * t + 4f * t - 1f;
            case GoEaseType.CubicIn: return t * t * t;
            case GoEaseType.CircOut: return Mathf.Sqrt(1f - (t - 1f) * (t - 1f));
            case GoEaseType.CircInOut:
                return t < 0.5f ? 0.5f * (1f - Mathf.Sqrt(1f - 4f * t * t)) : 0.5f * (Mathf.Sqrt(1f - (2f * t - 2f) * (2f * t - 2f)) + 1f);
            case GoEaseType.BackIn: return t * t * ((Back + 1f) * t - Back);
            case GoEaseType.BackOut: {
                float u = t - 1f;
                return u * u * ((Back + 1f) * u + Back) + 1f;
            }
            default: return t;
        }
    }
}

/// <summary>
/// One tweened value. prepare reads the start value when the tween begins; tweenUpdated writes
/// start + (end - start) * factor.
/// </summary>
public abstract class AbstractTweenProperty {
    protected readonly bool isRelative;

    protected AbstractTweenProperty(bool isRelative) {
        this.isRelative = isRelative;
    }

    internal AbstractTweenProperty copy() {
        return (AbstractTweenProperty)MemberwiseClone();
    }

    /// <summary>False when the target has nothing to tween; the property is then dropped.</summary>
    internal abstract bool prepare(object target);

    internal abstract void tweenUpdated(object target, float factor);

    internal static Vector3 lerp(Vector3 from, Vector3 to, float factor) {
        return from + (to - from) * factor;
    }
}

/// <summary>Reads and writes a named public property or field by reflection.</summary>
public abstract class ReflectedTweenProperty<T> : AbstractTweenProperty {
    protected readonly string propertyName;
    PropertyInfo _property;
    FieldInfo _field;

    protected ReflectedTweenProperty(string propertyName, bool isRelative) : base(isRelative) {
        this.propertyName = propertyName;
    }

    protected bool bind(object target) {
        var type = target.GetType();
        const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance;
        _property = type.GetProperty(propertyName, flags);
        _field = _property == null ? type.GetField(propertyName, flags) : null;
        bool found = (_property != null && _property.PropertyType == typeof(T) && _property.CanRead && _property.CanWrite)
            || (_field != null && _field.FieldType == typeof(T));
        if (!found) {
            Debug.LogWarning("GoKit: " + type.Name + " has no " + typeof(T).Name + " property named " + propertyName);
        }
        return found;
    }

    protected T get(object target) {
        return (T)(_property != null ? _property.GetValue(target) : _field.GetValue(target));
    }

    protected void set(object target, T value) {
        if (_property != null) {
            _property.SetValue(target, value);
        } else {
            _field.SetValue(target, value);
        }
    }
}

public class FloatTweenProperty : ReflectedTweenProperty<float> {
    readonly float _endValue;
    float _from;
    float _to;

    public FloatTweenProperty(string propertyName, float endValue, bool isRelative = false) : base(propertyName, isRelative) {
        _endValue = endValue;
    }

    internal override bool prepare(object target) {
        if (!bind(target)) {
            return false;
        }
        _from = get(target);
        _to = isRelative ? _from + _endValue : _endValue;
        return true;
    }

    internal override void tweenUpdated(object target, float factor) {
        set(target, _from + (_to - _from) * factor);
    }
}

public class ColorTweenProperty : ReflectedTweenProperty<Color> {
    readonly Color _endValue;
    Color _from;
    Color _to;

    public ColorTweenProperty(string propertyName, Color endValue, bool isRelative = false) : base(propertyName, isRelative) {
        _endValue = endValue;
    }

    internal override bool prepare(object target) {
        if (!bind(target)) {
            return false;
        }
        _from = get(target);
        _to = isRelative ? new Color(_from.r + _endValue.r, _from.g + _endValue.g, _from.b + _endValue.b, _from.a + _endValue.a) : _endValue;
        return true;
    }

    internal override void tweenUpdated(object target, float factor) {
        set(target, new Color(_from.r + (_to.r - _from.r) * factor, _from.g + (_to.g - _from.g) * factor,
            _from.b + (_to.b - _from.b) * factor, _from.a + (_to.a - _from.a) * factor));
    }
}

public class Vector3TweenProperty : ReflectedTweenProperty<Vector3> {
    readonly Vector3 _endValue;
    Vector3 _from;
    Vector3 _to;

    public Vector3TweenProperty(string propertyName, Vector3 endValue, bool isRelative = false) : base(propertyName, isRelative) {
        _endValue = endValue;
    }

    internal override bool prepare(object target) {
        if (!bind(target)) {
            return false;
        }
        _from = get(target);
        _to = isRelative ? _from + _endValue : _endValue;
        return true;
    }

    internal override void tweenUpdated(object target, float factor) {
        set(target, lerp(_from, _to, factor));
    }
}

/// <summary>Tweens one component of a Vector3 property and leaves the others as they are each frame.</summary>
public abstract class Vector3ComponentTweenProperty : ReflectedTweenProperty<Vector3> {
    readonly float _endValue;
    float _from;
    float _to;

    protected Vector3ComponentTweenProperty(string propertyName, float endValue, bool isRelative) : base(propertyName, isRelative) {
        _endValue = endValue;
    }

    protected abstract float component(Vector3 value);

    protected abstract Vector3 withComponent(Vector3 value, float component);

    internal override bool prepare(object target) {
        if (!bind(target)) {
            return false;
        }
        _from = component(get(target));
        _to = isRelative ? _from + _endValue : _endValue;
        return true;
    }

    internal override void tweenUpdated(object target, float factor) {
        set(target, withComponent(get(target), _from + (_to - _from) * factor));
    }
}

public class Vector3XTweenProperty : Vector3ComponentTweenProperty {
    public Vector3XTweenProperty(string propertyName, float endValue, bool isRelative = false) : base(propertyName, endValue, isRelative) {
    }

    protected override float component(Vector3 value) {
        return value.x;
    }

    protected override Vector3 withComponent(Vector3 value, float component) {
        return new Vector3(component, value.y, value.z);
    }
}

public class Vector3YTweenProperty : Vector3ComponentTweenProperty {
    public Vector3YTweenProperty(string propertyName, float endValue, bool isRelative = false) : base(propertyName, endValue, isRelative) {
    }

    protected override float component(Vector3 value) {
        return value.y;
    }

    protected override Vector3 withComponent(Vector3 value, float component) {
        return new Vector3(value.x, component, value.z);
    }
}

/// <summary>Base of the Transform tweens: the target is a Transform, or a GameObject/Component whose transform is used.</summary>
public abstract class TransformTweenProperty : AbstractTweenProperty {
    readonly Vector3 _endValue;
    Vector3 _from;
    Vector3 _to;

    protected TransformTweenProperty(Vector3 endValue, bool isRelative) : base(isRelative) {
        _endValue = endValue;
    }

    protected abstract Vector3 get(Transform transform);

    protected abstract void set(Transform transform, Vector3 value);

    protected virtual Vector3 endFor(Vector3 from, Vector3 endValue) {
        return endValue;
    }

    static Transform transformOf(object target) {
        if (target is Transform transform) {
            return transform;
        }
        if (target is Component component) {
            return component.transform;
        }
        return (target as GameObject)?.transform;
    }

    internal override bool prepare(object target) {
        var transform = transformOf(target);
        if (transform == null) {
            Debug.LogWarning("GoKit: " + target.GetType().Name + " has no transform to tween");
            return false;
        }
        _from = get(transform);
        _to = isRelative ? _from + _endValue : endFor(_from, _endValue);
        return true;
    }

    internal override void tweenUpdated(object target, float factor) {
        set(transformOf(target), lerp(_from, _to, factor));
    }
}

public class PositionTweenProperty : TransformTweenProperty {
    readonly bool _useLocalPosition;

    public PositionTweenProperty(Vector3 endValue, bool isRelative = false, bool useLocalPosition = false) : base(endValue, isRelative) {
        _useLocalPosition = useLocalPosition;
    }

    protected override Vector3 get(Transform transform) {
        return _useLocalPosition ? transform.localPosition : transform.position;
    }

    protected override void set(Transform transform, Vector3 value) {
        if (_useLocalPosition) {
            transform.localPosition = value;
        } else {
            transform.position = value;
        }
    }
}

public class ScaleTweenProperty : TransformTweenProperty {
    public ScaleTweenProperty(Vector3 endValue, bool isRelative = false) : base(endValue, isRelative) {
    }

    protected override Vector3 get(Transform transform) {
        return transform.localScale;
    }

    protected override void set(Transform transform, Vector3 value) {
        transform.localScale = value;
    }
}

/// <summary>Tweens localEulerAngles; an absolute end angle is reached the short way round.</summary>
public class RotationTweenProperty : TransformTweenProperty {
    public RotationTweenProperty(Vector3 endValue, bool isRelative = false) : base(endValue, isRelative) {
    }

    protected override Vector3 get(Transform transform) {
        return transform.localEulerAngles;
    }

    protected override void set(Transform transform, Vector3 value) {
        transform.localEulerAngles = value;
    }

    protected override Vector3 endFor(Vector3 from, Vector3 endValue) {
        return new Vector3(from.x + Mathf.DeltaAngle(from.x, endValue.x), from.y + Mathf.DeltaAngle(from.y, endValue.y),
            from.z + Mathf.DeltaAngle(from.z, endValue.z));
    }
}
