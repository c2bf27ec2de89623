/*
 * Runs a dropdown for choosing the active monster. The swap button toggles a list of the user's
 * other monsters, and picking one stores it as AllPersistentInfo's currentUserMonster and
 * refreshes the header row. While the list is shown, it listens to every touch start and every
 * camera reposition, and HideList removes both handlers. List indices skip the current monster, in
 * the same way as UserMonsterListItem.
 */
using UnityEngine;
using PersistentDataStructures;
using ixreLia.UI;
public class UserMonsterSelectorActions : MonoBehaviour {
	public ListController userMonstersList;
	public UserMonsterListItem currentUserMonster;
	public GameObject topPartBox;
	public GameObject listBackground;
	public Scrollbar2D scrollbar;

	public ixreLia.UI.GUIButton2D swapButton;

	private bool _isVisible;
	public bool isVisible {
		get { return _isVisible;}
	}

	/// <summary>
	/// Toggles according to the button's selected state before this click.
	/// </summary>
	public void SwapClick(ITouchable sender,TouchAndMouse touch){
		if (!swapButton.selected) {
			ShowList ();
		} else {
			HideList();
		}
	}
	public void ShowList() {
		// The visibility flag keeps the touch and reposition handlers from being added twice.
		if (!_isVisible) {
			topPartBox.SetActive(true);
			// The background is placed at -listHeight but no lower than -12.55. For example, 3
			// other monsters with an item height of 2 give -6.
			float listHeight = (UserMonsterListItem.GetOtherUserMonstersCount()*currentUserMonster.ItemHeight());
			listBackground.SetActive(true);
			listBackground.transform.localPosition = new Vector3(listBackground.transform.localPosition.x, Mathf.Max(-12.550f,-listHeight) ,listBackground.transform.localPosition.z );
			InputManager.instance.onTouchBegan += TouchAnywhere;

			swapButton.selected = true;
			userMonstersList.InitializeList(UserMonsterListItem.GetOtherUserMonstersCount,OtherMonsterClick,0);
			scrollbar.gameObject.SetActive(true);
			Camera2DPositioner.onReposition += OnReposition;
			scrollbar.currentValue = 0;
			this._isVisible = true;
		}
	}
	
	public void HideList() {
		if (this._isVisible) {
			topPartBox.SetActive(false);
			userMonstersList.DestroyList();
			scrollbar.gameObject.SetActive(false);
			listBackground.SetActive(false);
			Camera2DPositioner.onReposition -= OnReposition;

			InputManager.instance.onTouchBegan -= TouchAnywhere;
			swapButton.selected = false;
			this._isVisible = false;
		}
	}
	
	public void OtherMonsterClick(ITouchable sender,TouchAndMouse touch) {
		// The sender must carry a UserMonsterListItem. Its index is mapped past the current
		// monster, and the list is hidden before the header row is updated.
		int monsterInUser = ((MonoBehaviour)sender).GetComponent<UserMonsterListItem>().idInList;
		if(monsterInUser>=AllPersistentInfo.instance.currentUserMonster){
			monsterInUser++;
		}
		AllPersistentInfo.instance.currentUserMonster = monsterInUser;
		HideList();
		currentUserMonster.monster = AllPersistentInfo.instance.userOwnedMonsters_list [AllPersistentInfo.instance.currentUserMonster];
	}
	
	public void TouchAnywhere(ITouchable sender,TouchAndMouse touch) {
		// A touch on nothing closes the list. Items tagged NotDisappear and the swap button itself
		// are excluded, because SwapClick handles the button's own toggle.
		if (sender == null) { 
			HideList();
			swapButton.selected = false;
		} else if (sender is MonoBehaviour && ((MonoBehaviour)sender).tag != "NotDisappear" && isVisible
		           && sender!=swapButton){
			HideList();
			swapButton.selected = false;
		}
	}
	
	void OnEnable(){
		_isVisible = false;
		// Swapping only makes sense with at least two owned monsters.
		if(AllPersistentInfo.instance.userOwnedMonsters_list.Count > 1) {
			swapButton.gameObject.SetActive(true);
		} else {
			swapButton.gameObject.SetActive(false);
		}
		currentUserMonster.monster = AllPersistentInfo.instance.userOwnedMonsters_list[AllPersistentInfo.instance.currentUserMonster];
	}
	
	private void OnReposition() {
		// The scrollbar is hidden when there is effectively no scroll range.
		if(scrollbar.maxValue < 0.001f) {
			scrollbar.gameObject.SetActive(false);
		}else {
			scrollbar.gameObject.SetActive(true);
		}
	}
}
