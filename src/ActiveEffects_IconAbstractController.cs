/*
 * Animates an effect icon in and out and reports how much horizontal room it needs, so a layout
 * can make room for it smoothly. Init builds a state machine whose transitions follow the abstract
 * visible flag; entering the visible state plays a scale pop-in and entering the invisible one
 * plays a pop-out. Each pop also tweens widthModifier, whose setter fires onRealign, so listeners
 * re-read NeededWidth every frame of the animation. Init assigns stateMachine, which Update steps
 * each frame, so Init has to run before the first Update.
 */
using UnityEngine;

public abstract class ActiveEffects_IconAbstractController : MonoBehaviour
{
    protected static readonly float ICON_WIDTH = 0.54f;
    protected static readonly float SPACING_WIDTH = 0.25f;

    [SerializeField] protected GameObject tweener;

    [Action]
    public ActionAssigner onRealignAssigner;
    public System.Action onRealign;

    //Used on the first cycle it is no longer visible.
    protected float _previousRealNeededWidth;

    protected abstract float RealNeededWidth();

    /// <summary>
    /// Widths under 0.0001 count as zero, and the stored previous width is returned instead, so a
    /// vanishing icon still reports its last real size.
    /// </summary>
    public virtual float LastNonZeroWidth()
    {
        float currentRealNeededWidth = RealNeededWidth();

        if (currentRealNeededWidth < 0.0001f)
        {
            return _previousRealNeededWidth;
        }

        return currentRealNeededWidth;
    }

    private float _widthModifier = 0f;

    public float widthModifier
    {
        get
        {
            return _widthModifier;
        }
        set
        {
            _widthModifier = value;

            if (onRealign != null)
            {
                onRealign();
            }
        }
    }

    /// <summary>
    /// For example, with a real width of 0.54 at the start of a pop-in, the modifier is -0.54,
    /// giving 0, and it climbs back to 0.54 as the modifier tweens to 0.
    /// </summary>
    public float NeededWidth()
    {
        return RealNeededWidth() + _widthModifier;
    }

    private GoTweenConfig appearConfig = new GoTweenConfig()
        .setEaseType(GoEaseType.BackOut)
        .scale(new Vector3(1f, 1f, 1f));

    private GoTweenConfig disappearConfig = new GoTweenConfig()
        .setEaseType(GoEaseType.QuadIn)
        .scale(new Vector3(0f, 0f, 1f));
    private StateMachine.State<ActiveEffects_IconAbstractController> visibleState;
    private StateMachine.State<ActiveEffects_IconAbstractController> invisibleState;

    public StateMachine.StateMachine<ActiveEffects_IconAbstractController> stateMachine { get; protected set; }
    public abstract bool visible { get; }
    private GoTween _currentTween;

    public void Init()
    {
        stateMachine = new StateMachine.StateMachine<ActiveEffects_IconAbstractController>(this, invisibleState);

        visibleState = StateMachine.State<ActiveEffects_IconAbstractController>.Build((entity) => 
            {
                PlayPopIn();
                
            }, null, null, null, "visibleState");

        invisibleState = StateMachine.State<ActiveEffects_IconAbstractController>.Build((entity) =>
            {
                PlayPopOut();
                
            }, null, null, null, "invisibleState");

        // The two transitions mirror each other, so flipping visible moves the machine to the
        // opposite state and runs that state's pop.
        stateMachine.AddTransitions(
            StateMachine.Transition<ActiveEffects_IconAbstractController>.From(invisibleState, null).To(visibleState).When(() => { return visible; }),
            StateMachine.Transition<ActiveEffects_IconAbstractController>.From(visibleState, null).To(invisibleState).When(() => { return !visible; })
        );

        // Starting at zero scale matches the pop-out end scale, so the first pop-in grows from
        // nothing.
        if (tweener != null)
        {
            tweener.transform.localScale = new Vector3(0f, 0f, 1f);
        }
    }

    private void PlayPopIn()
    {
        // Destroying the running scale tween keeps a pop-in and a pop-out from driving the same
        // transform at once.
        if (_currentTween != null)
        {
            _currentTween.destroy();
        }

        if (tweener != null)
        {
            widthModifier = -RealNeededWidth();

            // GoKit finds the property by this string, so it must stay in step with the
            // widthModifier name.
            Go.addTween(new GoTween(this, 0.2f, new GoTweenConfig().floatProp("widthModifier", 0f)));

            _currentTween = new GoTween(tweener.transform, 0.2f, appearConfig);

            Go.addTween(_currentTween);
        }
    }

    private void PlayPopOut()
    {
        if (_currentTween != null)
        {
            _currentTween.destroy();
        }

        if (tweener != null)
        {
            // Once RealNeededWidth has dropped to zero, this keeps NeededWidth at the old width,
            // and the 0.1 second tween shrinks it to zero.
            widthModifier = _previousRealNeededWidth;

            Go.to(this, 0.1f, new GoTweenConfig().floatProp("widthModifier", 0f));

            _currentTween = new GoTween(tweener.transform, 0.1f, disappearConfig);

            _currentTween.setOnCompleteHandler((AbstractGoTween absractGoTween) =>
            {
                // Deactivating the object also stops Update, so the state machine stops stepping
                // until the object is re-enabled.
                gameObject.SetActive(false);
            });

            Go.addTween(_currentTween);
        }
    }

    private void Awake()
    {
        if (onRealignAssigner != null)
        {
            onRealignAssigner.MyAwake();
        }
    }

    private void Update()
    {
        stateMachine.Update();
    }
}
