using System.Collections;
using UnityEngine;

/// <summary>
/// The 3D model of the monster shown in the menus, with its companion beside it. The idle loop
/// resumes where it was when the screen is shown again.
/// </summary>
public class Monster3DScreenActions : MonoBehaviour
{
	public Transform monsterSpot;
	public Transform companionSpot;

	private GameObject _monsterVisual;
	private Animator _monsterAnimator;
	private int _monsterId = -1;
	private GameObject _companionVisual;
	private int _companionId = -1;
	private float _savedAnimationTime;
	private Coroutine _selfAnimationCoroutine;

	/// <summary>
	/// Loads the models only when they change; companionId 0 or less shows none.
	/// </summary>
	public void ShowMonster(int monsterId, int companionId)
	{
		if (_monsterVisual == null || _monsterId != monsterId) {
			if (_monsterVisual != null) {
				Destroy(_monsterVisual);
			}
			_monsterVisual = VisualItemsLoader.LoadMonster3DVisual(monsterId, out _monsterAnimator);
			PlaceAt(_monsterVisual, monsterSpot);
			_monsterId = monsterId;
			StopSelfAnimation();
			// A random start keeps monsters shown one after another from moving in step.
			_monsterAnimator.Play("idle", -1, Random.Range(0f, 1f));
		}

		if (_companionVisual == null || _companionId != companionId) {
			if (_companionVisual != null) {
				Destroy(_companionVisual);
				_companionVisual = null;
			}
			_companionId = companionId;
			if (companionId > 0) {
				_companionVisual = VisualItemsLoader.LoadCompanion3DVisual(companionId);
				PlaceAt(_companionVisual, companionSpot);
			}
		}
	}

	static void PlaceAt(GameObject visual, Transform spot)
	{
		visual.transform.parent = spot;
		visual.transform.localPosition = Vector3.zero;
		visual.transform.localRotation = Quaternion.identity;
		visual.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Keeps the idle loop's position, since the animator starts over when the screen is hidden.
	/// </summary>
	public void SaveAnimationTime()
	{
		if (_monsterAnimator != null) {
			_savedAnimationTime = Mathf.Repeat(_monsterAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime, 1f);
		}
	}

	/// <summary>
	/// The monster shows off once ("self"), then goes back to idle.
	/// </summary>
	public void PlaySelfAnimation()
	{
		if (_monsterAnimator == null || !gameObject.activeInHierarchy) {
			return;
		}
		StopSelfAnimation();
		_monsterAnimator.Play("self", -1, 0f);
		_selfAnimationCoroutine = StartCoroutine(BackToIdle(_monsterAnimator));
	}

	IEnumerator BackToIdle(Animator animator)
	{
		yield return null;
		yield return new WaitForSeconds(animator.GetCurrentAnimatorStateInfo(0).length);
		_selfAnimationCoroutine = null;
		if (animator == _monsterAnimator && animator.GetCurrentAnimatorStateInfo(0).IsName("self")) {
			animator.Play("idle", -1, 0f);
		}
	}

	void StopSelfAnimation()
	{
		if (_selfAnimationCoroutine != null) {
			StopCoroutine(_selfAnimationCoroutine);
			_selfAnimationCoroutine = null;
		}
	}

	void OnEnable()
	{
		if (_monsterAnimator != null) {
			_monsterAnimator.Play("idle", -1, _savedAnimationTime);
		}
	}

	void OnDisable()
	{
		_selfAnimationCoroutine = null;
	}
}
