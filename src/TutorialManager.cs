using System;
using System.Collections;
using System.Collections.Generic;
using ixreLia.UI;
using UnityEngine;

/// <summary>
/// Runs the scripted tutorials. Whole tutorials done are flags in userInfo.tutorialProgress; the
/// steps of the running one are flags in tutorialStep. Each tutorial and step comes after all
/// lower flags of its enum are done. The hint stays until one of its targets is pressed; then the
/// caller's onClick runs with the pressed object.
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

	/// <summary>
	/// The fight tutorials have no screen of their own that could mark them done, so they end
	/// here once all their steps are done.
	/// </summary>
	static readonly Dictionary<Type, TutorialStates> _finishedByManager = new Dictionary<Type, TutorialStates> {
		{ typeof(TutorialStates_Fight1), TutorialStates.Fight1 },
		{ typeof(TutorialStates_Fight2), TutorialStates.Fight2 }
	};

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
	Action<GameObject> _onClick;
	Type _currentStepsType;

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
		if ((progress & flag) != 0) {
			return false;
		}
		foreach (T value in Enum.GetValues(typeof(T))) {
			long valueFlag = Convert.ToInt64(value);
			if (valueFlag < flag && (progress & valueFlag) == 0) {
				return false;
			}
		}
		if (typeof(T) != typeof(TutorialStates)) {
			_currentStepsType = typeof(T);
		}
		return true;
	}

	public void ShowTutorialForButtons(List<TouchableGameObject> buttons, Vector3 highlightScale, TutorialPopup.PointerAxis pointerAxis, float pointerOffset, string text, float textWidth, bool textBelow, Action<GameObject> onClick, bool blockOtherInput = true, float delay = 0)
	{
		HideTutorial();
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
		HideTutorial();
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
		HideTutorial();
		_pending = StartCoroutine(ShowForPowerBarWhenPerfect(powerBar, secondClickCatcher, text, onClick));
	}

	IEnumerator ShowForPowerBarWhenPerfect(PowerBarController powerBar, TouchableGameObject secondClickCatcher, string text, Action<GameObject> onClick)
	{
		yield return null;
		bool perfect = false;
		yield return powerBar.WaitForPerfectValue(success => perfect = success);
		_pending = null;
		// The bar was closed before reaching the perfect value; the step stays to do.
		if (perfect) {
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
		show();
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
	/// The hint goes first, so the button's own handler and the callback may show the next hint.
	/// </summary>
	void TargetPressed(Target target, ITouchable sender, TouchAndMouse touch)
	{
		var current = target.onTouchDown ? target.button.onTouchDown : target.button.onClick;
		var handler = current == target.wrapper ? target.original : current;
		var onClick = _onClick;
		HideTutorial();
		if (handler != null) {
			handler(sender, touch);
		}
		Clicked(onClick, target.button.gameObject);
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
			Clicked(onClick, clicked);
			return;
		}
		foreach (var target in _targets) {
			if (target.button != null && target.button.gameObject.activeInHierarchy && WorldRect(target.button.transform, Vector3.one).Contains(point)) {
				TargetPressed(target, target.button, touch);
				return;
			}
		}
	}

	void Clicked(Action<GameObject> onClick, GameObject clicked)
	{
		if (onClick != null) {
			onClick(clicked);
		}
		FinishFightTutorial();
	}

	void FinishFightTutorial()
	{
		TutorialStates tutorial;
		if (_currentStepsType == null || !_finishedByManager.TryGetValue(_currentStepsType, out tutorial)) {
			return;
		}
		foreach (var value in Enum.GetValues(_currentStepsType)) {
			if ((tutorialStep & Convert.ToInt64(value)) == 0) {
				return;
			}
		}
		_currentStepsType = null;
		tutorialStep = 0;
		if (!FlagsHelper.IsSet(ref AllPersistentInfo.instance.userInfo.tutorialProgress, tutorial)) {
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Tutorial:" + tutorial + ":_Done");
			FlagsHelper.Set(ref AllPersistentInfo.instance.userInfo.tutorialProgress, tutorial);
			BackendCalls.instance.UpdateUserData(tutorialProgress: AllPersistentInfo.instance.userInfo.tutorialProgress);
		}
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
		_onClick = null;
		if (_popup != null) {
			_popup.Hide();
		}
		_shown = false;
	}

	void Update()
	{
		// A hint whose buttons all went away with their screen is dropped.
		if (_shown && !_areaMode && !_targets.Exists(t => t.button != null && t.button.gameObject.activeInHierarchy)) {
			HideTutorial();
		}
	}

	void OnLevelWasLoaded(int level)
	{
		HideTutorial();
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
