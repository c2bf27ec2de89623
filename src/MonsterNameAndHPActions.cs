using System;
using System.Collections.Generic;
using GameAnalyticsSDK;
using ixreLia.UI;
using PersistentDataStructures;
using UnityEngine;

/// <summary>
/// Menu header of the shown monster: name, type and health bar. For an owned monster the bar
/// follows its regeneration and a tap on it opens the healing drinks.
/// </summary>
public class MonsterNameAndHPActions : MonoBehaviour
{
	public static readonly float maxDisplayNameWidth = 4.04f;
	private static readonly float _timerDeltaUpdate = 2f;

	public TextMesh nameTextMesh;
	public Text2D hpText;
	public SpriteRenderer hpBarFill;
	public GameObject tiredMarker;
	public SpriteRenderer monsterTypeIcon;
	public SpriteRenderer monsterTypeIconBackground;
	public TouchableGameObject hpBarButton;

	public Transform inventoryPopupAnchor;
	public GameObject hpElements;
	public GameObject inventoryPopupArrow;

	Color hpBarRed = new Color(0.85546875f, 0.328125f, 0.2734375f);
	Color hpBarGrey = new Color(0.3515625f, 0.3515625f, 0.3515625f);

	private TextMeshWrapper _nameWrapper;
	private InventoryPopup _healingInventory;
	private OwnedMonster _ownedMonster;
	private float _timer;

	public void Awake()
	{
		if (hpBarButton != null && hpBarButton.onClick == null) {
			hpBarButton.onClick = HPBarClick;
		}
	}

	/// <summary>
	/// An owned monster shows its current health; any other shows its species at level 1, full.
	/// </summary>
	public void SetInfoOfMonster(int monsterId, bool isOwnedMonster)
	{
		Monster baseMonster = AllPersistentInfo.instance.allMonsters[monsterId];
		_ownedMonster = null;
		if (isOwnedMonster && AllPersistentInfo.instance.userOwnedMonsters.ContainsKey(monsterId)) {
			_ownedMonster = AllPersistentInfo.instance.userOwnedMonsters[monsterId];
		}

		if (_nameWrapper == null) {
			_nameWrapper = new TextMeshWrapper(nameTextMesh);
		}
		string displayName = _ownedMonster != null ? _ownedMonster.displayName : baseMonster.name;
		nameTextMesh.text = _nameWrapper.SubstringWithReplacedEnd(displayName, maxDisplayNameWidth, "...");

		monsterTypeIcon.sprite = VisualItemsLoader.LoadMonsterTypeIcon((TMonsterType)baseMonster.type);
		monsterTypeIconBackground.color = VisualItemsLoader.LoadMonsterTypeColor((TMonsterType)baseMonster.type);

		Collider hpBarCollider = hpBarButton.GetComponent<Collider>();
		if (hpBarCollider != null) {
			hpBarCollider.enabled = _ownedMonster != null;
		}
		if (_healingInventory != null && _healingInventory.isVisible) {
			_healingInventory.HideInventory();
		}

		if (_ownedMonster != null) {
			_ownedMonster.HealthRegen(false);
			ShowHealth(_ownedMonster.currentHealth, _ownedMonster.maxHealth, _ownedMonster.isTired);
		} else {
			ShowHealth(baseMonster.health, baseMonster.health, false);
		}
		_timer = Time.unscaledTime + _timerDeltaUpdate;
	}

	void ShowHealth(double current, int max, bool tired)
	{
		hpText.text = Mathf.FloorToInt((float)current).ToString() + "/" + max.ToString();
		hpBarFill.color = tired ? hpBarGrey : hpBarRed;
		hpBarFill.material.SetFloat("_FullnessHoriz", max > 0 ? (float)(current / max) : 0f);
		tiredMarker.SetActive(tired);
	}

	public void Update()
	{
		if (_ownedMonster != null && _timer < Time.unscaledTime) {
			_timer += _timerDeltaUpdate;
			if (_ownedMonster.HealthRegen(false)) {
				ShowHealth(_ownedMonster.currentHealth, _ownedMonster.maxHealth, _ownedMonster.isTired);
			}
		}
	}

	/// <summary>
	/// A second tap closes the open drinks; otherwise they open for an owned monster.
	/// </summary>
	public void HPBarClick(ITouchable sender, TouchAndMouse touch)
	{
		if (_healingInventory != null && _healingInventory.isVisible) {
			_healingInventory.HideInventory();
		} else if (_ownedMonster != null) {
			ShowHealingInventoryPopup();
		}
	}

	public void ShowHealingInventoryPopup()
	{
		if (_healingInventory == null) {
			_healingInventory = DialogsManager.instance.BuildInventoryPopup(inventoryPopupAnchor, InventoryPopup.HorizontalAnchorPoint.Left, InventoryPopup.VerticalAnchorPoint.Top, 4.8f, hpElements, inventoryPopupArrow);
		}
		OwnedMonster healedMonster = _ownedMonster;
		DialogsManager.instance.ShowDrinksInventoryPopup(_healingInventory, InventoryPopup.IsDrinkHealingFilter, delegate(int itemId, ItemType itemType) {
			if (healedMonster == null) {
				return;
			}
			SetInfoOfMonster(healedMonster.monsterId, true);
			if (ChallengesManager.instance.UserRestoredMonsterHealth(healedMonster)) {
				ChallengesManager.instance.ShowChallengeCompletedDialog();
			}
		}, new List<ItemDrink>());
	}

	/// <summary>
	/// Runs action when the current monster can fight. A tired one (a quarter of its health or
	/// less) is refused with a dialog that says when it is rested and, on this panel, offers drinks.
	/// </summary>
	public void CheckIfCanFightAndDoAction(Action action, FightType fightType)
	{
		OwnedMonster monster = AllPersistentInfo.instance.userOwnedMonsters_list[AllPersistentInfo.instance.currentUserMonster];
		monster.HealthRegen(false);
		if (!monster.isTired) {
			if (action != null) {
				action();
			}
			return;
		}

		GameAnalytics.NewDesignEvent("Fight:" + fightType + ":MonsterTired");
		// Seconds until health is back above a quarter at the base regeneration rate.
		double missing = monster.maxHealth * 0.25f - monster.currentHealth;
		int secondsToRest = Mathf.Max(1, Mathf.CeilToInt((float)(missing / AllPersistentInfo.instance.restoreHealthPerSecond)));
		string restIn = TimeSpan.FromSeconds(secondsToRest).ToString(secondsToRest >= 3600 ? @"h\:mm\:ss" : @"m\:ss");

		bool offerDrinks = gameObject.activeInHierarchy;
		DialogsManager.instance.ShowDialog(() => true,
			offerDrinks ? (Func<bool>)(() => { ShowHealingInventoryPopup(); return true; }) : null,
			VisualItemsLoader.LoadMonsterIcon(monster.monsterId, true),
			TranslationManager.instance.GetTranslationString("DIALOG_MONSTER_TIRED_TITLE"),
			monster.displayName,
			string.Empty,
			TranslationManager.instance.GetTranslationStringFormated("DIALOG_MONSTER_TIRED_TEXT", restIn),
			TranslationManager.instance.GetTranslationString("OK"),
			offerDrinks ? TranslationManager.instance.GetTranslationString("RESTORE_HEALTH") : string.Empty,
			7.15f, null, true);
	}
}
