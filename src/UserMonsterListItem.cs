/*
 * Shows one owned monster as a list row: a shortened name, the level, an icon, a level background
 * coloured by monster type, and a health bar that turns grey and shows a marker when the monster
 * is tired. A row with idInList of 0 or more finds its monster in Start, skipping the current user
 * monster index. Otherwise the monster is assigned through the property. Every 2 unscaled seconds
 * the health is checked again, and the bar is redrawn only when HealthRegen reports a change.
 */
using UnityEngine;
using PersistentDataStructures;
using System;
using ixreLia.UI;

public class UserMonsterListItem : ListItemInfo {

	[SerializeField]
	protected TextMesh nameTextMesh;
	private TextMeshWrapper nameTextMesh_textWrapper;
	[NonSerialized]
	private string _monsterName = string.Empty;
	public string monsterName {
		get { return _monsterName; }
		set {
			if(_monsterName != value) {
				// The wrapper is created in the monster setter or in Start, so it must exist
				// before a new value arrives here.
				nameTextMesh.text = nameTextMesh_textWrapper.SubstringWithReplacedEnd(value,3.24f ,"...");
				_monsterName = value;
			}
		}
	}
	
	[SerializeField]
	protected SpriteRenderer monsterIconSpriteRenderer;
	
	[SerializeField]
	protected Text2D levelText;
	[NonSerialized]
	private int _level = -1;
	public int level {
		get { return _level; }
		set {
			// _level starts at -1, so the first real level always writes the text.
			if(_level != value){
				levelText.text = value.ToString ();
				_level = value;
			}
		}
	}
	
	public SpriteRenderer levelTextBackground;
	public SpriteRenderer iconRenderer;
	
	public GameObject tiredMarker;
	
	public SpriteRenderer progressBarSlimHP_fill_Renderer;
	Color hpBarRed = new Color(0.85546875f,0.328125f, 0.2734375f);
	Color hpBarGrey = new Color(0.3515625f,0.3515625f, 0.3515625f);
	
	[NonSerialized]
	private OwnedMonster _monster;
	public OwnedMonster monster {
		get { return _monster; }
		set {
			// A different monster reloads everything. The same monster only refreshes name and
			// level. _monster is dereferenced, so null cannot be assigned.
			if(_monster != value) {
				_monster = value;
				if(nameTextMesh_textWrapper == null) {
					nameTextMesh_textWrapper = new TextMeshWrapper (nameTextMesh);
				}
				monsterName = _monster.displayName;
				level = _monster.level;
				iconRenderer.sprite = VisualItemsLoader.LoadMonsterIcon(_monster.monsterId, true);
				levelTextBackground.color = VisualItemsLoader.LoadMonsterTypeColor((TMonsterType) AllPersistentInfo.instance.allMonsters[_monster.monsterId].type);
				UpdateHPBar(true);
			} else {
				monsterName = _monster.displayName;
				level = _monster.level;
			}
		}
	}
	private static readonly float _timerDeltaUpdate = 2f;
	private float _timer;
	
	public void Start () {
		if(nameTextMesh_textWrapper == null) {
			nameTextMesh_textWrapper = new TextMeshWrapper (nameTextMesh);
		}
		if(idInList > -1){
			// Rows list every owned monster except the current one. Example: with
			// currentUserMonster 2, idInList 0, 1 and 2 map to monsters 0, 1 and 3.
			int otherMonsterId = idInList;
			if(idInList >= AllPersistentInfo.instance.currentUserMonster){
				otherMonsterId++;
			}
			_monster = AllPersistentInfo.instance.userOwnedMonsters_list[otherMonsterId];
			monsterName = _monster.displayName;
			level = _monster.level;
			iconRenderer.sprite = VisualItemsLoader.LoadMonsterIcon ( _monster.monsterId, true);
			levelTextBackground.color = VisualItemsLoader.LoadMonsterTypeColor( (TMonsterType)AllPersistentInfo.instance.allMonsters[_monster.monsterId].type);
			UpdateHPBar(true);
		}
		// Schedules the first periodic health check 2 seconds from now.
		_timer = Time.unscaledTime + _timerDeltaUpdate;
	}
	
	public void OnEnable() {
		// Runs for rows that have a monster already. Indexed rows that have not started yet still
		// have a null _monster and are skipped.
		if(idInList < 0 || _monster!=null){
			UpdateHPBar(true);
			_timer = Time.unscaledTime + _timerDeltaUpdate;
		}
	}
	
	public static int GetOtherUserMonstersCount(){
		// Minus one for the current monster, so one owned monster gives 0 rows.
		return AllPersistentInfo.instance.userOwnedMonsters_list.Count -1;
	}
	
	public void UpdateHPBar(bool forceUpdate){
		if( _monster!=null){
			if(_monster.HealthRegen(false) || forceUpdate) {
				if (monster.isTired) {
					progressBarSlimHP_fill_Renderer.color =hpBarGrey;
					tiredMarker.SetActive (true);
				} else {
					progressBarSlimHP_fill_Renderer.color =hpBarRed;
					tiredMarker.SetActive (false);
				}
				// The fill is currentHealth divided by maxHealth, for example 30/120 giving 0.25.
				// The float cast keeps the division from truncating.
				progressBarSlimHP_fill_Renderer.material.SetFloat("_FullnessHoriz", (float)(_monster.currentHealth/((float)_monster.maxHealth)));
			}
		}
	}
	
	public void Update(){
		if(_timer<Time.unscaledTime){
			UpdateHPBar(false);
			// The deadline is advanced from the previous one, not from now. After many missed
			// steps, the following frames keep checking until it catches up.
			_timer+=_timerDeltaUpdate;
		}
	}
}
