using System;
using System.Collections;
using System.Collections.Generic;
using ixreLia.UI;
using UnityEngine;

/// <summary>
/// Runs the scripted tutorials. Whole tutorials done are flags in userInfo.tutorialProgress; the
/// steps of the running one are flags in tutorialStep. Each tutorial and step comes after all
/// lower flags of its enum are done. The hint stays until one of its targets is pressed; then the
/// caller's onClick runs with the pressed object, then the target's own handler. A hint goes away
/// unanswered when its screen is left, when none of its targets can be pressed any more, and, while
/// it still waits to appear, when the player touches the screen first.
/// </summary>
public class TutorialManager : MonoBehaviour
{
	[Flags]
	public enum TutorialStates : long
	{
		Fight1 = 1,
		Fight2 = 2,
		Crafting = 4,
		BuySlot = 8,
		HealthRestore = 16,
		ManageMonster = 32
	}

	[Flags]
	public enum TutorialStates_Fight1 : long
	{
		LuckRoll = 1,
		Ability = 2,
		PowerBar = 4,
		AllAbilities1 = 8,
		AllAbilities2 = 16
	}

	[Flags]
	public enum TutorialStates_Fight2 : long
	{
		OpenCookieBox = 1,
		UseCookie = 2,
		Coins = 4,
		OvertimeEffects = 8
	}

	[Flags]
	public enum TutorialStates_Crafting : long
	{
		Crafting = 1,
		CookiesTab = 2,
		CraftCookie = 4
	}

	[Flags]
	public enum TutorialStates_HealthRestore : long
	{
		ClickOnHPBar = 1,
		SelectDrink = 2
	}

	[Flags]
	public enum TutorialStates_ManageMonster : long
	{
		ClickOnAbility = 1,
		ExplainLists = 2,
		UnlocksFromLvl = 4
	}

	[Flags]
	public enum TutorialStates_BuySlot : long
	{
		ClickOnAddSlot = 1
	}

	/// <summary>
	/// Steps of the running tutorial; reset to 0 when a tutorial is finished.
	/// </summary>
	public long tutorialStep;

	class Target
	{
		public TouchableGameObject button;
		public bool onTouchDown;
		public Action<ITouchable, TouchAndMouse> original;
		public Action<ITouchable, TouchAndMouse> wrapper;
	}

	TutorialPopup _popup;
	Camera _camera;
	readonly List<Target> _targets = new List<Target>();
	Rect _area;
	bool _areaMode;
	bool _shown;
	Coroutine _pending;
	List<TouchableGameObject> _pendingButtons;
	int _requestFrame;
	object _requestState;
	Action<GameObject> _onClick;
	Type _stepsType;
	// The fight tutorial (Fight1 or Fight2) that runs in the current fight; it is done when the fight is left.
	TutorialStates _fightTutorial;

	static TutorialManager _instance = null;
	public static TutorialManager instance {
		get {
			if (object.ReferenceEquals(null, _instance)) {
				var root = GameObject.Find("/TutorialManager");
				if (root == null) {
					root = new GameObject("TutorialManager");
				}
				_instance = root.GetComponent<TutorialManager>();
				if (_instance == null) {
					_instance = root.AddComponent<TutorialManager>();
				}
				DontDestroyOnLoad(root);
			}
			return _instance;
		}
	}

	/// <summary>
	/// True while a hint is shown or waiting to be shown.
	/// </summary>
	public bool active {
		get { return _shown || _pending != null; }
	}

	/// <summary>
	/// True when state is not done yet and every lower flag of its enum is.
	/// </summary>
	public bool NextState<T>(ref long progress, T state) where T : struct, Enum
	{
		long flag = Convert.ToInt64(state);
		if (typeof(T) != typeof(TutorialStates) && _stepsType != typeof(T)) {
			// tutorialStep holds the steps of one tutorial; those of one left unfinished are dropped.
			progress = 0;
			_stepsType = typeof(T);
		}
		if ((progress & flag) != 0) {
			return false;
		}
		foreach (T value in Enum.GetValues(typeof(T))) {
			long valueFlag = Convert.ToInt64(value);
			if (valueFlag < flag && (progress & valueFlag) == 0) {
				return false;
			}
		}
		if (typeof(T) == typeof(TutorialStates)) {
			if (flag == (long)TutorialStates.Fight1 || flag == (long)TutorialStates.Fight2) {
				_fightTutorial = (TutorialStates)flag;
			}
		}
		return true;
	}

	public void ShowTutorialForButtons(List<TouchableGameObject> buttons, Vector3 highlightScale, TutorialPopup.PointerAxis pointerAxis, float pointerOffset, string text, float textWidth, bool textBelow, Action<GameObject> onClick, bool blockOtherInput = true, float delay = 0)
	{
		Request(buttons);
		_pending = StartCoroutine(ShowAfterDelay(delay, () => {
			Rect bounds = MinMax(float.MaxValue, float.MaxValue, float.MinValue, float.MinValue);
			foreach (var button in buttons) {
				if (button != null) {
					bounds = Union(bounds, WorldRect(button.transform, highlightScale));
				}
			}
			ShowHint(bounds, pointerAxis, pointerOffset, text, textWidth, textBelow, onClick, blockOtherInput, buttons, false);
		}));
	}

	public void ShowTutorialForArea(Vector3 center, Vector3 size, TutorialPopup.PointerAxis pointerAxis, float pointerOffset, string text, float textWidth, bool textBelow, Action<GameObject> onClick, bool blockOtherInput = true, float delay = 0)
	{
		Request(null);
		_pending = StartCoroutine(ShowAfterDelay(delay, () => {
			var area = new Rect(center.x - size.x * 0.5f, center.y - size.y * 0.5f, size.x, size.y);
			ShowHint(area, pointerAxis, pointerOffset, text, textWidth, textBelow, onClick, blockOtherInput, null, false);
		}));
	}

	/// <summary>
	/// Waits until the moving pointer reaches the perfect value, stops it there and asks for the
	/// tap on secondClickCatcher that chooses the strength.
	/// </summary>
	public void ShowTutorialForPowerBar(PowerBarController powerBar, TouchableGameObject secondClickCatcher, string text, Action<GameObject> onClick)
	{
		Request(new List<TouchableGameObject> { secondClickCatcher });
		_pending = StartCoroutine(ShowForPowerBarWhenPerfect(powerBar, secondClickCatcher, text, onClick));
	}

	/// <summary>
	/// Replaces the hint shown or waiting with a new one; it belongs to the current screen.
	/// </summary>
	void Request(List<TouchableGameObject> buttons)
	{
		HideTutorial();
		_pendingButtons = buttons;
		_requestFrame = Time.frameCount;
		_requestState = CurrentState();
	}

	static object CurrentState()
	{
		var stateMachine = GlobalGameStateManager.instance.stateMachine;
		return stateMachine != null ? stateMachine.State : null;
	}

	IEnumerator ShowForPowerBarWhenPerfect(PowerBarController powerBar, TouchableGameObject secondClickCatcher, string text, Action<GameObject> onClick)
	{
		yield return null;
		bool perfect = false;
		yield return powerBar.WaitForPerfectValue(success => perfect = success);
		_pending = null;
		// The bar was closed before reaching the perfect value; the step stays to do.
		if (perfect && AnyPressable(new List<TouchableGameObject> { secondClickCatcher })) {
			Rect area = WorldRect(powerBar.powerBar.transform, Vector3.one);
			ShowHint(area, TutorialPopup.PointerAxis.Up, 0.3f, text, 4.0f, false, onClick, false, new List<TouchableGameObject> { secondClickCatcher }, true);
		}
	}

	IEnumerator ShowAfterDelay(float delay, Action show)
	{
		float showAt = Time.unscaledTime + delay;
		do {
			yield return null;
		} while (Time.unscaledTime < showAt);
		_pending = null;
		if (_pendingButtons == null || AnyPressable(_pendingButtons)) {
			show();
		}
	}

	void ShowHint(Rect area, TutorialPopup.PointerAxis pointerAxis, float pointerOffset, string text, float textWidth, bool textBelow, Action<GameObject> onClick, bool blockOtherInput, List<TouchableGameObject> buttons, bool onTouchDown)
	{
		if (_popup == null) {
			_popup = ((GameObject)Instantiate(Resources.Load<GameObject>("TutorialPopup"))).GetComponent<TutorialPopup>();
			_popup.transform.parent = transform;
			_popup.blocker.onClick = BlockerClick;
		}
		_camera = DialogsManager.FindUICamera();
		DialogsManager.PlaceInFrontOfCamera(_popup.transform, _camera, 1.5f);

		_onClick = onClick;
		_area = area;
		_areaMode = buttons == null;
		if (buttons != null) {
			foreach (var button in buttons) {
				if (button != null) {
					WrapButton(button, onTouchDown);
				}
			}
		}
		_popup.Show(_camera, new Vector3(area.center.x, area.center.y, 0), new Vector3(area.width, area.height, 1), pointerAxis, pointerOffset, text, textWidth, textBelow, blockOtherInput);
		_shown = true;
	}

	void WrapButton(TouchableGameObject button, bool onTouchDown)
	{
		var target = new Target { button = button, onTouchDown = onTouchDown };
		target.original = onTouchDown ? button.onTouchDown : button.onClick;
		target.wrapper = (sender, touch) => TargetPressed(target, sender, touch);
		if (onTouchDown) {
			button.onTouchDown = target.wrapper;
		} else {
			button.onClick = target.wrapper;
		}
		_targets.Add(target);
	}

	/// <summary>
	/// The hint goes first, then the callback marks the step, then the button's own handler runs
	/// (it may open what the next step points at, e.g. the power bar or the cookie box).
	/// </summary>
	void TargetPressed(Target target, ITouchable sender, TouchAndMouse touch)
	{
		var current = target.onTouchDown ? target.button.onTouchDown : target.button.onClick;
		var handler = current == target.wrapper ? target.original : current;
		var onClick = _onClick;
		HideTutorial();
		if (onClick != null) {
			onClick(target.button.gameObject);
		}
		if (handler != null) {
			handler(sender, touch);
		}
	}

	/// <summary>
	/// While other input is blocked, a tap on a target still presses it; for an area any tap
	/// ends the hint, reporting the highlight when inside the area and the blocker otherwise.
	/// </summary>
	void BlockerClick(ITouchable sender, TouchAndMouse touch)
	{
		Vector2 point = _camera != null ? (Vector2)_camera.ScreenToWorldPoint(new Vector3(touch.position.x, touch.position.y, 0)) : touch.position;
		if (_areaMode) {
			var onClick = _onClick;
			GameObject clicked = _area.Contains(point) ? _popup.highlight.gameObject : _popup.blocker.gameObject;
			HideTutorial();
			if (onClick != null) {
				onClick(clicked);
			}
			return;
		}
		// Each target is hit-tested through the camera that draws it.
		foreach (var target in _targets) {
			if (target.button != null && target.button.visible && target.button.hitTest(touch.position)) {
				TargetPressed(target, target.button, touch);
				return;
			}
		}
	}

	/// <summary>
	/// A fight tutorial is done when its fight is left, so the next one starts in the next fight
	/// and a step whose moment did not come in the fight (e.g. no over-time effect) does not hold it.
	/// </summary>
	void FinishFightTutorial()
	{
		TutorialStates tutorial = _fightTutorial;
		_fightTutorial = 0;
		if (tutorial == 0 || FlagsHelper.IsSet(ref AllPersistentInfo.instance.userInfo.tutorialProgress, tutorial)) {
			return;
		}
		tutorialStep = 0;
		GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Tutorial:" + tutorial + ":_Done");
		FlagsHelper.Set(ref AllPersistentInfo.instance.userInfo.tutorialProgress, tutorial);
		BackendCalls.instance.UpdateUserData(tutorialProgress: AllPersistentInfo.instance.userInfo.tutorialProgress);
	}

	/// <summary>
	/// Removes the hint without running its callback and gives the targets their handlers back.
	/// </summary>
	void HideTutorial()
	{
		if (_pending != null) {
			StopCoroutine(_pending);
			_pending = null;
		}
		foreach (var target in _targets) {
			if (target.button == null) {
				continue;
			}
			if (target.onTouchDown && target.button.onTouchDown == target.wrapper) {
				target.button.onTouchDown = target.original;
			} else if (!target.onTouchDown && target.button.onClick == target.wrapper) {
				target.button.onClick = target.original;
			}
		}
		_targets.Clear();
		_pendingButtons = null;
		_onClick = null;
		if (_popup != null) {
			_popup.Hide();
		}
		_shown = false;
	}

	void Update()
	{
		if (!active) {
			return;
		}
		if (CurrentState() != _requestState) {
			HideTutorial();
		} else if (_shown && !_areaMode && !_targets.Exists(t => t.button != null && t.button.visible)) {
			// e.g. the player's choice ended and the ability buttons were disabled
			HideTutorial();
		} else if (_pending != null && (Time.frameCount > _requestFrame && TouchBegan() || _pendingButtons != null && !_pendingButtons.Exists(b => b != null && b.gameObject.activeInHierarchy))) {
			HideTutorial();
		}
	}

	static bool AnyPressable(List<TouchableGameObject> buttons)
	{
		return buttons.Exists(b => b != null && b.visible);
	}

	static bool TouchBegan()
	{
		for (int i = 0; i < Input.touchCount; i++) {
			if (Input.GetTouch(i).phase == TouchPhase.Began) {
				return true;
			}
		}
		return Input.GetMouseButtonDown(0);
	}

	void OnLevelWasLoaded(int level)
	{
		HideTutorial();
		FinishFightTutorial();
	}

	/// <summary>
	/// World rectangle of an object: its box collider when it has one, else a unit square.
	/// </summary>
	static Rect WorldRect(Transform target, Vector3 scale)
	{
		Vector3 min = target.position - new Vector3(0.5f, 0.5f, 0);
		Vector3 max = target.position + new Vector3(0.5f, 0.5f, 0);
		var box = target.GetComponent<BoxCollider>();
		if (box != null) {
			min = target.TransformPoint(box.center - box.size * 0.5f);
			max = target.TransformPoint(box.center + box.size * 0.5f);
		}
		Vector2 center = (min + max) * 0.5f;
		Vector2 size = new Vector2(Mathf.Abs(max.x - min.x) * scale.x, Mathf.Abs(max.y - min.y) * scale.y);
		return new Rect(center - size * 0.5f, size);
	}

	static Rect Union(Rect a, Rect b)
	{
		return MinMax(Mathf.Min(a.xMin, b.xMin), Mathf.Min(a.yMin, b.yMin), Mathf.Max(a.xMax, b.xMax), Mathf.Max(a.yMax, b.yMax));
	}

	static Rect MinMax(float xMin, float yMin, float xMax, float yMax)
	{
		return new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
	}
}
