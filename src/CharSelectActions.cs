/*
 * Drives a horizontally scrolling carousel of monster slots. InitializeList builds monsterSlots +
 * 1 items: owned monsters first, then empty slots, then a buy item at the end. Three items are
 * shown at a time. Arrow taps and swipe drags set an integer target, the left-most visible index,
 * through a clamping property, while _currentInterpolatedPosition holds the fractional position
 * actually drawn. UpdateListItemPositions starts a coroutine that eases the drawn position toward
 * the target, and CalculateInterpolatedPositions places, fades and toggles items from the two
 * values. A drag hands its move and release events to a temporary catcher object that lives until
 * the drag ends.
 */
using UnityEngine;
using System.Collections;
using ixreLia.UI;
using AssemblyCSharp;
using PersistentDataStructures;

public class CharSelectActions : MonoBehaviour {
	////////////////////////////////////////////////////////////////////////////////

	public GameObject arrowToLeft;
	public GameObject arrowToRight;
	/// <summary>
	/// Slot anchors indexed by visible offset plus one: entry 0 is one step left of the view,
	/// entries 1 to 3 are the three resting places, and entry 4 is one step right.
	/// CalculateInterpolatedPositions reads indices 0 to 4, so at least five are needed.
	/// </summary>
	public GameObject[] spotPositions;
	public GameObject listItemsHolder;
	public GameObject prefab_CharSelect_buy;
	public GameObject prefab_CharSelect_empty;
	public GameObject prefab_CharSelect_monster;
	public GameObject slotSwipeCatcher;

	/// <summary>
	/// Built by InitializeList with monsterSlots + 1 entries; each index matches the item's
	/// idInList and, for monster items, its index in userOwnedMonsters_list.
	/// </summary>
	private GameObject[] allListItems = null;
	/// <summary>
	/// Fractional left-most index currently drawn; it moves toward the target during animation and
	/// follows the finger during a drag.
	/// </summary>
	private float _currentInterpolatedPosition = -1f;
	/// <summary>
	/// Target left-most index; write it only through the property so the clamp and the arrow
	/// visibility stay in step.
	/// </summary>
	private int _leftMostItemNumberInOwnedMonstersList = -1;
	private float _differenceBetweenNeededAndCurrentPositions;
	/// <summary>
	/// -1, 0 or +1, the sign of target minus drawn position. The running coroutine re-reads it
	/// every frame, so changing it redirects an animation already in progress.
	/// </summary>
	private float _slotAnimationDirection;
	private bool _isSlotAnimationRunning = false;

	/// <summary>
	/// Finger x at drag start in pixels. The drawn position is scrolledSlotsPosStartValue minus the
	/// finger's travel times 7 / Screen.width, so a full screen-width swipe scrolls seven slots.
	/// </summary>
	private float dragStartPosX;
	private float scrollbarStartValue;
	private float scrolledSlotsPosStartValue;
	/// <summary>
	/// Last sampled finger x and time, used at release to compute fling speed in pixels per second.
	/// </summary>
	private float dragPrevPosX;
	private float dragPrevDeltaTime;
	private float dragEndedSpeed;
	private float dragPrevTime;
	private float dragStartTime;

	private TouchableGameObject _listScrollCatcherInstance;

	//////////////////////////////////////////////////////////////////////////////
	//                              PROPERTIES                                 ///
	//////////////////////////////////////////////////////////////////////////////
	private int leftMostItemNumberInOwnedMonstersList {
		get {
			return _leftMostItemNumberInOwnedMonstersList;
		}
		set {
			// Clamps to 0..monsterSlots - 2, since three of the monsterSlots + 1 items are
			// visible; with 5 slots (6 items) the range is 0..3. Each arrow is shown only while
			// its direction can still scroll.
			int tempValue = Mathf.Max(0, Mathf.Min(value, AllPersistentInfo.instance.userInfo.monsterSlots - 2));
			_leftMostItemNumberInOwnedMonstersList = tempValue;
			arrowToRight.GetComponent<Renderer>().enabled
				= tempValue < AllPersistentInfo.instance.userInfo.monsterSlots - 2;
			arrowToLeft.GetComponent<Renderer>().enabled
				= tempValue > 0;
		}
	}

	//////////////////////////////////////////////////////////////////////////////
	//                              PUBLIC METHODS                             ///
	//////////////////////////////////////////////////////////////////////////////
	public void ArrowIsBeingTouched(ITouchable sender, TouchAndMouse touch) {
		if (touch.touchDownWasInThisElement) {
			GameObject tempObjectClicked = (sender as MonoBehaviour).gameObject;
			if (tempObjectClicked == arrowToLeft) {
				// Tapping left while animating right reverses to the slot just left of the drawn
				// position; the truncation floors because the position is not negative. Tapping
				// left while already moving left is ignored, so taps don't stack.
				if (_isSlotAnimationRunning && _slotAnimationDirection > 0f) {
					leftMostItemNumberInOwnedMonstersList = (int)_currentInterpolatedPosition;
				} else if (!(_isSlotAnimationRunning && _slotAnimationDirection < 0f)) {
					leftMostItemNumberInOwnedMonstersList -= 1;
				}
			} else {
				// Mirror of the left case: reverses to the slot just right of the drawn position,
				// e.g. drawn 2.3 gives target 3.
				if (_isSlotAnimationRunning && _slotAnimationDirection < 0f) {
					leftMostItemNumberInOwnedMonstersList = (int)_currentInterpolatedPosition + 1;
				} else if (!(_isSlotAnimationRunning && _slotAnimationDirection > 0f)) {
					leftMostItemNumberInOwnedMonstersList += 1;
				}
			}
			UpdateListItemPositions();
		}
	}

	public void SlotDragStart(ITouchable sender, TouchAndMouse touch) {
		if (_listScrollCatcherInstance == null) {
			// The catcher receives this gesture's later move and release events. It is created
			// only when none exists, so a repeated start while it lives just resets the fling
			// speed.
			_listScrollCatcherInstance = (TouchableGameObject)GameObject.Instantiate(slotSwipeCatcher).GetComponent<TouchableGameObject>();
			_listScrollCatcherInstance.onTouchDown = this.ListScrollCatcher_DragStart;
			_listScrollCatcherInstance.onTouchMove = this.ListScrollCatcher_DragMove;
			_listScrollCatcherInstance.onTouchUp = this.ListScrollCatcher_DragEnd;

			// Stops the easing coroutine so it doesn't fight the finger, and clears the running
			// flag that StopAllCoroutines alone would leave set.
			StopAllCoroutinesProperly();

			// Subtracting deltaPosition puts the start where the finger was before this first
			// movement, so that movement is applied right away below.
			dragStartPosX = touch.position.x - touch.deltaPosition.x;
			scrolledSlotsPosStartValue = _currentInterpolatedPosition;
			dragEndedSpeed = 0f;
			dragStartTime = Time.unscaledTime;
			_currentInterpolatedPosition = scrolledSlotsPosStartValue -
				(touch.position.x - dragStartPosX) * 7f / Screen.width;
			_currentInterpolatedPosition = Mathf.Clamp(_currentInterpolatedPosition,
				0,
				AllPersistentInfo.instance.userInfo.monsterSlots - 2);
			CalculateInterpolatedPositions();
			dragPrevPosX = touch.position.x - touch.deltaPosition.x;
			// Seeds the speed sample in case the release comes without any move event.
			dragPrevTime = Time.unscaledTime - touch.deltaTime;
		}
		dragEndedSpeed = 0f;
	}
	
	public void SlotDragMove(ITouchable sender, TouchAndMouse touch) {
	}
	
	public void SlotDragEnd(ITouchable sender, TouchAndMouse touch) {
		// Forwards the release to the catcher handler when the drag began in this same frame or
		// the touch reports touchWasReal; otherwise the release is left to the catcher's own
		// onTouchUp.
		if (dragStartTime == Time.unscaledTime || touch.touchWasReal) {
			ListScrollCatcher_DragEnd(_listScrollCatcherInstance, touch);
		}
	}
	
	public void ListScrollCatcher_DragStart(ITouchable sender, TouchAndMouse touch) {
		dragEndedSpeed = 0f;
	}
	
	public void ListScrollCatcher_DragMove(ITouchable sender, TouchAndMouse touch) {
		// The position is recomputed from the drag start on each move, not from the previous move.
		_currentInterpolatedPosition = scrolledSlotsPosStartValue -
			(touch.position.x - dragStartPosX) * 7f / Screen.width;
		_currentInterpolatedPosition = Mathf.Clamp(_currentInterpolatedPosition,
			0,
			AllPersistentInfo.instance.userInfo.monsterSlots - 2);
		CalculateInterpolatedPositions();
		dragPrevPosX = touch.position.x;
		dragPrevTime = Time.unscaledTime;
	}
	
	public void ListScrollCatcher_DragEnd(ITouchable sender, TouchAndMouse touch) {
		// Speed in pixels per second since the last move sample; the zero-interval guard avoids
		// dividing by zero when the release lands in the same frame.
		if (Time.unscaledTime - dragPrevTime > 0f) {
			dragEndedSpeed = (touch.position.x - dragPrevPosX) / (Time.unscaledTime - dragPrevTime);
		} else {
			dragEndedSpeed = 0f;
		}
		// Speeds up to 400 px/s count as no fling; faster ones are capped at 4000 px/s.
		if (Mathf.Abs(dragEndedSpeed) <= 400f) {
			dragEndedSpeed = 0f;
		}
		if (Mathf.Abs(dragEndedSpeed) >= 4000f) {
			dragEndedSpeed = 4000f * Mathf.Sign(dragEndedSpeed);
		}
		_currentInterpolatedPosition = scrolledSlotsPosStartValue
			- (touch.position.x - dragStartPosX) * 7f / Screen.width;
		_currentInterpolatedPosition = Mathf.Clamp(_currentInterpolatedPosition,
			0,
			AllPersistentInfo.instance.userInfo.monsterSlots - 2);
		
		if (dragEndedSpeed == 0f) {
			// No fling: snap to the nearest slot, e.g. drawn 2.6 gives target 3.
			leftMostItemNumberInOwnedMonstersList = Mathf.RoundToInt(_currentInterpolatedPosition);
		} else {
			// Fling: skip extra slots against the swipe direction, speed / Screen.width plus one,
			// truncated. With width 1000, speed +1500 gives (int)2.5 = 2, so drawn 2.6 targets 3 -
			// 2 = 1. Speed -500 gives (int)-1.5 = -1, targeting 4 before the setter clamps.
			leftMostItemNumberInOwnedMonstersList = Mathf.RoundToInt(_currentInterpolatedPosition)
				- (int)(dragEndedSpeed / Screen.width + Mathf.Sign(dragEndedSpeed));
		}
		UpdateListItemPositions();

		// The null check lets a second call skip destroying the catcher.
		if (_listScrollCatcherInstance != null) {
			GameObject.Destroy(_listScrollCatcherInstance.gameObject);
			_listScrollCatcherInstance = null;
		}
	}



	public void AddMonsterClick(ITouchable sender, TouchAndMouse touch) {
		GlobalGameStateManager.instance.stateMessage = TStateMessage.ShowMonstropediaScreen;
	}

	public void AddSlotClick(ITouchable sender, TouchAndMouse touch) {
		DialogsManager.instance.ShowDialogStore(StoreOffersListType.MonsterSlots);
	}

	public void SelectMonsterClick(ITouchable sender, TouchAndMouse touch) {
		// Clicks come from a child button, so the item component is read from its parent. idInList
		// indexes userOwnedMonsters_list, which lines up for monster items because InitializeList
		// creates them in list order.
		CharSelectItemActions loadedItem = (CharSelectItemActions)
			(sender as MonoBehaviour).transform.parent.GetComponent<CharSelectItemActions>();
		// Re-selecting the current monster does nothing.
		if (loadedItem != null && AllPersistentInfo.instance.currentUserMonster != loadedItem.idInList) {
			AllPersistentInfo.instance.currentUserMonster = loadedItem.idInList;
			MenuScreenToGameObjectLinker.instance.screenMonsterNameAndHP.GetComponent<MonsterNameAndHPActions>().SetInfoOfMonster(
				AllPersistentInfo.instance.userOwnedMonsters_list[AllPersistentInfo.instance.currentUserMonster].monsterId,
				true);
			MenuScreenToGameObjectLinker.instance.screenMonster3D.GetComponent<Monster3DScreenActions>().ShowMonster(
				AllPersistentInfo.instance.userOwnedMonsters_list[AllPersistentInfo.instance.currentUserMonster].monsterId,
				AllPersistentInfo.instance.userOwnedMonsters_list[AllPersistentInfo.instance.currentUserMonster].companionId);
		}
	}


	public void InitializeList(int currentLeftItem = -1) {
		// Every previous item is destroyed first, so repeated calls do not leave duplicates.
		if (allListItems != null) {
			for (int i = 0; i < allListItems.Length; i ++) {
				GameObject.DestroyObject(allListItems[i]);
			}
			allListItems = null;
		}
		allListItems = new GameObject[AllPersistentInfo.instance.userInfo.monsterSlots + 1];

		for (int i = 0; i < allListItems.Length; i ++) {
			if (i < AllPersistentInfo.instance.userOwnedMonsters_list.Count) {
				allListItems[i] = (GameObject)GameObject.Instantiate(prefab_CharSelect_monster,
					listItemsHolder.transform.position, listItemsHolder.transform.rotation);
				allListItems[i].transform.parent = listItemsHolder.transform;
				// The loaded icon doubles as the button's up and down sprite, so pressing shows no
				// separate image.
				allListItems[i].GetComponent<CharSelectItemActions>().icon.sprite =
					VisualItemsLoader.LoadMonsterIcon(AllPersistentInfo.instance.userOwnedMonsters_list[i].monsterId, true);
				allListItems[i].GetComponent<CharSelectItemActions>().button.upSprite =
					allListItems[i].GetComponent<CharSelectItemActions>().icon.sprite;
				allListItems[i].GetComponent<CharSelectItemActions>().button.downSprite = 
					allListItems[i].GetComponent<CharSelectItemActions>().icon.sprite;
				allListItems[i].GetComponent<CharSelectItemActions>().button.onClick = this.SelectMonsterClick;
			} else if (i == allListItems.Length - 1) {
				allListItems[i] = (GameObject)GameObject.Instantiate(prefab_CharSelect_buy,
					listItemsHolder.transform.position, listItemsHolder.transform.rotation);
				allListItems[i].transform.parent = listItemsHolder.transform;
				allListItems[i].GetComponent<CharSelectItemActions>().button.onClick = this.AddSlotClick;
			} else {
				allListItems[i] = (GameObject)GameObject.Instantiate(prefab_CharSelect_empty,
					listItemsHolder.transform.position, listItemsHolder.transform.rotation);
				allListItems[i].transform.parent = listItemsHolder.transform;
				allListItems[i].GetComponent<CharSelectItemActions>().button.onClick = this.AddMonsterClick;
			}
			// Every item, whatever its kind, routes drags into the shared carousel scroll.
			allListItems[i].GetComponent<CharSelectItemActions>().button.onDragStart = this.SlotDragStart;
			allListItems[i].GetComponent<CharSelectItemActions>().button.onDragMove = this.SlotDragMove;
			allListItems[i].GetComponent<CharSelectItemActions>().button.onDragEnd = this.SlotDragEnd;

			allListItems[i].GetComponent<CharSelectItemActions>().idInList = i;
		}

		if (currentLeftItem > -1) {
			leftMostItemNumberInOwnedMonstersList = currentLeftItem;
		} else {
			// Without an explicit start, the selected monster is placed in the middle of the three
			// visible items; the setter clamps, so monster 0 gives 0, not -1.
			leftMostItemNumberInOwnedMonstersList = AllPersistentInfo.instance.currentUserMonster - 1;
		}

		// The drawn position snaps to the target, so the list opens without animating.
		_currentInterpolatedPosition = _leftMostItemNumberInOwnedMonstersList;

		CalculateInterpolatedPositions();
		UpdateListItemPositions();

		// The tutorial hint on the buy item appears only when data is up to date, fewer than two
		// slots are owned and both NextState calls return true. Clicking it sets the
		// ClickOnAddSlot flag in tutorialStep.
		if (AllPersistentInfo.userDataStatus == AllPersistentInfo.UserDataStatus.UpToDate
			&& AllPersistentInfo.instance.userInfo.monsterSlots < 2
			&& TutorialManager.instance.NextState(ref AllPersistentInfo.instance.userInfo.tutorialProgress, TutorialManager.TutorialStates.BuySlot)
			&& TutorialManager.instance.NextState(ref TutorialManager.instance.tutorialStep, TutorialManager.TutorialStates_BuySlot.ClickOnAddSlot)) {
				TutorialManager.instance.ShowTutorialForButtons(
					new System.Collections.Generic.List<TouchableGameObject>() { allListItems[allListItems.Length - 1].GetComponentInChildren<TouchableGameObject>() },
					new Vector3(1.2f, 1.2f, 1.2f),
					TutorialPopup.PointerAxis.Up,
					0.3f,
					TranslationManager.instance.GetTranslationString("TUTORIAL_BUYSLOT_CLICKONADDSLOT"),
					3.15f,
					false,
					(clickedObject) => {
						FlagsHelper.Set(ref TutorialManager.instance.tutorialStep, TutorialManager.TutorialStates_BuySlot.ClickOnAddSlot);
					},
					true,
					GetComponent<UIAppearTweener>().duration + 1f);
		}
	}

	public void UpdateList(int currentLeftItem = -1) {
		InitializeList(currentLeftItem);
	}

	public void UpdateListItemPositions() {
		// Starts easing when idle and off target; when idle and on target it just redraws. If an
		// animation is already running, it picks up the new direction next frame.
		_differenceBetweenNeededAndCurrentPositions = _leftMostItemNumberInOwnedMonstersList - _currentInterpolatedPosition;
		_slotAnimationDirection = Mathf.Sign(_differenceBetweenNeededAndCurrentPositions);
		if (_differenceBetweenNeededAndCurrentPositions == 0f) {
			_slotAnimationDirection = 0f;
		}
		if (!_isSlotAnimationRunning && _slotAnimationDirection != 0f) {
			StartCoroutine(AnimateToNeededPosition());
		} else if (!_isSlotAnimationRunning && _slotAnimationDirection == 0f) {
			CalculateInterpolatedPositions();
		}
	}

	//////////////////////////////////////////////////////////////////////////////
	//                              PRIVATE METHODS                            ///
	//////////////////////////////////////////////////////////////////////////////

	private IEnumerator AnimateToNeededPosition() {
		_isSlotAnimationRunning = true;
		if (_slotAnimationDirection != 0f) {
			bool shouldContinue = true;
			while (shouldContinue) {
				// Speed is 3 × (remaining distance + 1) slots per second, so motion eases out: 2
				// slots away moves at 9 slots/s, and 0.1 away at 3.3 slots/s.
				_currentInterpolatedPosition += Time.deltaTime * _slotAnimationDirection * 3f * (Mathf.Abs(_leftMostItemNumberInOwnedMonstersList - _currentInterpolatedPosition) + 1);
				// Multiplying both sides by the direction lets one test cover both ways. Reaching
				// or passing the target snaps exactly onto it, and the loop ends after a final
				// redraw.
				if (_currentInterpolatedPosition * _slotAnimationDirection >= _leftMostItemNumberInOwnedMonstersList * _slotAnimationDirection) {
					_currentInterpolatedPosition = _leftMostItemNumberInOwnedMonstersList;
					shouldContinue = false;
				}
				CalculateInterpolatedPositions();
				if (shouldContinue) {
					yield return null;
				}
			}
		}

		_isSlotAnimationRunning = false;
	}


	////////////////////////////////////////////////////////////////////////////////

	private void StopAllCoroutinesProperly() {
		this.StopAllCoroutines();
		_isSlotAnimationRunning = false;
	}

	private void CalculateInterpolatedPositions() {
		// Splits target minus drawn position into whole slots and a fraction. For target 3 and
		// drawn 1.6: diff 1.4, leftList 2, fraction 0.4. For target 1 and drawn 2.6: diff -1.6,
		// leftList 2, fraction -0.6.
		float diff = _leftMostItemNumberInOwnedMonstersList - _currentInterpolatedPosition;
		float signDiff = Mathf.Sign(diff);
		if (diff == 0f) {
			signDiff = 0f;
		}
		int leftList = _leftMostItemNumberInOwnedMonstersList - (int)diff;
		diff %= 1f;

		// At rest, items leftList..leftList+2 are shown. While moving, the range gains one extra
		// item on the side being scrolled into; for target 3 and drawn 1.6 the range is 1..4.
		int currentLeft = leftList - 1;
		int currentRight = leftList + 3;
		if (signDiff >= 0f) {
			currentRight -= 1;
		}
		if (signDiff <= 0f) {
			currentLeft += 1;
		}

		for (int i = 0; i < allListItems.Length; i ++) {
			if (i >= currentLeft && i <= currentRight) {
				// Edge items fade linearly with the fraction. In the 1.6 example the left item
				// gets alpha 0.4 × 1.6 - 0.6 = 0.04, and the right one gets (1 - 0.4) × 1.6 - 0.6
				// = 0.36.
				if (i == currentLeft && signDiff != 0f) {
					foreach (SpriteRenderer spriteRenderer
						in allListItems[i].GetComponent<CharSelectItemActions>().allSpriteRenderers) {
						Color oldColor = spriteRenderer.color;
						if (signDiff < 0f) {
							oldColor.a = (1f + diff)* 1.6f - 0.6f;
						} else {
							oldColor.a = diff * 1.6f - 0.6f;
						}
						spriteRenderer.color = oldColor;
					}
				} else if (i == currentRight && signDiff != 0f) {
					foreach (SpriteRenderer spriteRenderer
						in allListItems[i].GetComponent<CharSelectItemActions>().allSpriteRenderers) {
						Color oldColor = spriteRenderer.color;
						if (signDiff < 0f) {
							oldColor.a = -diff * 1.6f - 0.6f;
						} else {
							oldColor.a = (1f - diff) * 1.6f - 0.6f;
						}
						spriteRenderer.color = oldColor;
					}
				} else {
					foreach (SpriteRenderer spriteRenderer
						in allListItems[i].GetComponent<CharSelectItemActions>().allSpriteRenderers) {
						spriteRenderer.color = Color.white;
					}
				}

				// Each item sits between the anchor for its whole-slot offset and the next anchor
				// in the direction of travel. For drawn 1.6, item 2 lerps from spotPositions[1]
				// toward [2] by 0.4, which puts it 0.4 slot right of the left-most resting place.
				// At rest the factor is 0.
				allListItems[i].transform.localPosition =
					Vector3.Lerp(spotPositions[i - leftList + 1].transform.localPosition,
						spotPositions[i - leftList + (int)signDiff + 1].transform.localPosition,
						diff * signDiff);
				if (!allListItems[i].activeSelf) {
					allListItems[i].SetActive(true);
				}
			} else {
				// Items outside the window are deactivated; the activeSelf checks skip redundant
				// SetActive calls.
				if (allListItems[i].activeSelf) {
					allListItems[i].SetActive(false);
				}
			}
		}
	}

	//////////////////////////////////////////////////////////////////////////////


}
