/*
 * Turns ids, names and enum values into Resources paths and loads the matching sprites, colors and
 * instantiated prefabs for the game's visuals. Most loaders only format a folder path and return
 * whatever Resources.Load finds, which is null when nothing matches. A few add fallbacks. The 3D
 * loaders instantiate a prefab, build their own AnimatorOverrideController from the clips in the
 * entity's folder, and attach it to the first Animator in the hierarchy. LoadARGyroObjectHolder
 * builds on them by placing that visual inside a holder prefab. Fight number effects share a
 * static pool that CacheFightElements fills, ClearFightElementCache drops and LoadNumberEffect
 * draws from.
 */
using UnityEngine;
using System.Collections.Generic;
using ixreLia.UI;
using PersistentDataStructures;

public static class VisualItemsLoader {

	#region Cache

	/// <summary>
	/// When this is null, pooling is off and LoadNumberEffect instantiates a fresh object each time
	/// without tracking it.
	/// </summary>
	private static List<GameObject> numberEffectPool = null;

	#endregion


	#region Big icons

	public static Sprite LoadChallengeIcon(string iconName) {
		Sprite icon = Resources.Load<Sprite> (string.Format ("Challenges/{0}", iconName));
		// A missing challenge icon falls back to the "default" sprite, and the result is null only
		// if that sprite is missing too.
		if (icon == null) {
			icon = Resources.Load<Sprite> (string.Format ("Challenges/{0}", "default"));
		}
		return icon;
	}

	public static Sprite LoadAbilityIcon(string iconName) {
		Sprite icon = Resources.Load<Sprite> (string.Format ("Abilities/{0}", iconName));

		// Check for old ability version
		if (icon == null) {
			// Keeps everything up to and including the first underscore and appends "0", so
			// "abc_3" becomes "abc_0". With no underscore, IndexOf returns -1, the prefix is empty
			// and the name becomes "0".
			string newIconName = iconName.Substring(0, iconName.IndexOf ('_') + 1) + "0";
			icon = Resources.Load<Sprite> (string.Format ("Abilities/{0}", newIconName));

			// Default to none
			if (icon == null) {
				// The last resort is the fixed "fo_0" sprite.
				icon = Resources.Load<Sprite> (string.Format ("Abilities/{0}", "fo_0"));
			}
		}

		return icon;
	}

	public static Sprite LoadStoreIcon(string iconName) {
		// Has no fallback, so a missing name returns null.
		return Resources.Load<Sprite> (string.Format ("Store/{0}", iconName));
	}

	// ITEM ICONS

	public static Sprite LoadItemIcon(string iconName, PersistentDataStructures.ItemType iconType) {
		return Resources.Load<Sprite> (GetItemIconResourcePath (iconName, iconType));
	}

	public static Sprite LoadItemIcon(PersistentDataStructures.Item item) {
		// Reads the icon name and type from the item, so the item must not be null.
		return LoadItemIcon (item.icon, item.itemType);
	}

	/// <summary>
	/// Maps each of the three item types to its own subfolder. Any other type returns the literal
	/// path "invalid" instead of throwing.
	/// </summary>
	public static string GetItemIconResourcePath(string iconName, PersistentDataStructures.ItemType iconType) {
		if (iconType == PersistentDataStructures.ItemType.Ingredient) {
			return string.Format ("Items/Ingredients/{0}", iconName);
		} else if (iconType == PersistentDataStructures.ItemType.Cookie) {
			return string.Format ("Items/Cookies/{0}", iconName);
		} else if (iconType == PersistentDataStructures.ItemType.Drink) {
			return string.Format ("Items/Drinks/{0}", iconName);
		}

		return "invalid";
	}

	// MONSTER TYPE ICONS
	public static Sprite LoadMonsterTypeIcon(PersistentDataStructures.TMonsterType monsterType) {
		// Types other than the three listed return null.
		Sprite iconSprite = null;
		if (monsterType == PersistentDataStructures.TMonsterType.Toxic) {
			iconSprite = Resources.Load<Sprite> ("Icons/monsterGangSlimes");
		} else if (monsterType == PersistentDataStructures.TMonsterType.Fear) {
			iconSprite = Resources.Load<Sprite> ("Icons/monsterGangSpooks");
		} else if (monsterType == PersistentDataStructures.TMonsterType.Electric) {
			iconSprite = Resources.Load<Sprite> ("Icons/monsterGangFunkies");
		}

		return iconSprite;
	}

	public static Color LoadMonsterTypeColor(PersistentDataStructures.TMonsterType monsterType) {
		// Unmatched types get fully transparent black. The three listed colors are opaque, because
		// the three-argument Color constructor sets alpha to 1.
		Color monsterTypeColor = new Color(0, 0, 0, 0);
		if (monsterType == PersistentDataStructures.TMonsterType.Toxic) {
			monsterTypeColor = new Color (87f/255f, 199f/255f, 52f/255f);
		} else if (monsterType == PersistentDataStructures.TMonsterType.Fear) {
			monsterTypeColor = new Color (131f/255f, 61f/255f, 185f/255f);
		} else if (monsterType == PersistentDataStructures.TMonsterType.Electric) {
			monsterTypeColor = new Color (43f/255f, 146f/255f, 230f/255f);
		}
		
		return monsterTypeColor;
	}

	public static string GetItemIconResourcePath(PersistentDataStructures.Item item) {
		return GetItemIconResourcePath (item.icon, item.itemType);
	}

	#endregion

	#region Small icons

	public static Sprite LoadMonsterIcon(int monsterId, bool isDiscovered) {
		if (isDiscovered) {
			// Ids are zero-padded to three digits, so 7 gives "Monsters/007/icon". Undiscovered
			// monsters load icon_hid from the same folder.
			return Resources.Load<Sprite> (string.Format ("Monsters/{0}/icon", monsterId.ToString ("D3")));
		} else {
			return Resources.Load<Sprite> (string.Format ("Monsters/{0}/icon_hid", monsterId.ToString ("D3")));
		}
	}
	
	public static Sprite LoadCompanionIcon(int companionId, bool isDiscovered) {
		if (isDiscovered) {
			// Uses the same three-digit folder scheme as monsters, under Companions.
			return Resources.Load<Sprite> (string.Format ("Companions/{0}/icon", companionId.ToString ("D3")));
		} else {
			return Resources.Load<Sprite> (string.Format ("Companions/{0}/icon_hid", companionId.ToString ("D3")));
		}
	}

	#endregion


	#region Notification icons

	public static Sprite LoadMonsterIconForNotification(string monsterIdOrString) {
		int monsterId;
		// Numeric input is padded to three digits, so "7" and "007" both load
		// NotificationIcons/Monsters/007. Any other string is used as the file name unchanged.
		if (int.TryParse(monsterIdOrString, out monsterId)) {
			return Resources.Load<Sprite> (string.Format ("NotificationIcons/Monsters/{0}", monsterId.ToString ("D3")));
		} else {
			return Resources.Load<Sprite> (string.Format ("NotificationIcons/Monsters/{0}", monsterIdOrString));
		}
	}

	public static Sprite LoadTresureChestIconForNotification(int treasureChestId) {
		// Pads to five digits here, so 12 becomes "00012". LoadTreasureChestIcon pads to two
		// digits instead.
		return Resources.Load<Sprite> (string.Format ("NotificationIcons/TreasureChests/{0}", treasureChestId.ToString ("D5")));
	}

	#endregion


	#region Normal icons

	public static Sprite LoadIcon(string name) {
		return Resources.Load<Sprite> (string.Format ("Icons/{0}", name));
	}

	#endregion


	public static Sprite LoadTreasureChestIcon(int treasureChestId) {
		return Resources.Load<Sprite> (string.Format ("VariousObjects/TreasureChest{0}/icon", treasureChestId.ToString ("D2")));
	}

	public static Sprite LoadFlag(string flagCode) {
		return Resources.Load<Sprite> (string.Format ("Flags/{0}", flagCode));
	}

	#region 3D visuals

	public static Sprite LoadMapObjectIcon(int placeObjectId) {
		Sprite mapObjectIcon = null;
		// Splits the global place object id into its type and the id within that type's range. It
		// then uses the monster icon, always shown as discovered, or the chest icon. Other types
		// return null.
		PlaceObjectType placeObjectType = PersistentDataStructures.Place.GetPlaceObjectTypeForId(placeObjectId);
		int placeObjectEntityId = Place.GetPlaceObjectIdWithinTypeRangeForId (placeObjectId);

		if (placeObjectType == PlaceObjectType.Monster) {
			mapObjectIcon = VisualItemsLoader.LoadMonsterIcon(placeObjectEntityId, true);
		} else if (placeObjectType == PlaceObjectType.TreasureChest) {
			mapObjectIcon = VisualItemsLoader.LoadTreasureChestIcon(placeObjectEntityId);
		}

		return mapObjectIcon;
	}

	public static GameObject LoadMonster3DVisual(int monsterId, out Animator monsterAnimator) {
		GameObject monsterObj = (GameObject)GameObject.Instantiate (Resources.Load<GameObject> (string.Format ("Monsters/{0}/Monster", monsterId.ToString ("D3"))));

		AnimationClip[] monsterClips = Resources.LoadAll<AnimationClip> (string.Format ("Monsters/{0}/", monsterId.ToString ("D3")));
		// Instantiating the controller gives each monster its own copy, so the clip assignments
		// below leave the shared asset unchanged.
		AnimatorOverrideController animatorOC = (AnimatorOverrideController)GameObject.Instantiate (Resources.Load<AnimatorOverrideController> ("Monsters/MonsterOverrideAnimatorController"));
		bool floatAnimFound = false;
		bool selfAnimFound = false;
		foreach (AnimationClip animCLip in monsterClips) {
			// Each clip replaces the base controller clip of the same name, so a clip counts only
			// if its file name matches a clip in that controller.
			animatorOC[animCLip.name] = animCLip;

			if (animCLip.name == "float") {
				floatAnimFound = true;
			} else if (animCLip.name == "self") {
				selfAnimFound = true;
			}
		}
		// Runs after the loop, so a missing float reuses the idle clip and a missing self reuses
		// the attack_range clip, including any monster-specific replacements made above.
		if (!floatAnimFound) {
			animatorOC["float"] = animatorOC["idle"];
		}
		if (!selfAnimFound) {
			animatorOC["self"] = animatorOC["attack_range"];
		}

		// Takes the first Animator, including inactive children. A prefab with no Animator throws
		// IndexOutOfRangeException here.
		monsterAnimator = monsterObj.transform.GetComponentsInChildren<Animator>(true)[0];
		monsterAnimator.runtimeAnimatorController = animatorOC;

		return monsterObj;
	}

	public static GameObject LoadCompanion3DVisual(int companionId, out Animator companionAnimator) {
		GameObject companionObj = (GameObject)GameObject.Instantiate (Resources.Load<GameObject> (string.Format ("Companions/{0}/Companion", companionId.ToString ("D3"))));

		Dictionary<string, AnimationClip> companionsClips = new Dictionary<string, AnimationClip>();
		// The path has no placeholder, so every companion loads the same shared clips. They get a
		// _general suffix so they can't collide with the companion's own clip names, because a
		// duplicate key would make Dictionary.Add throw.
		AnimationClip[] companionClips = Resources.LoadAll<AnimationClip> (string.Format ("Companions/General Animations/", companionId.ToString ("D3")));
		foreach (AnimationClip aClip in companionClips) {
			companionsClips.Add(aClip.name + "_general", aClip);
		}
		companionClips = Resources.LoadAll<AnimationClip> (string.Format ("Companions/{0}/", companionId.ToString ("D3")));
		foreach (AnimationClip aClip in companionClips) {
			companionsClips.Add(aClip.name, aClip);
		}

		AnimatorOverrideController animatorOC = (AnimatorOverrideController)GameObject.Instantiate (Resources.Load<AnimatorOverrideController> ("Companions/CompanionOverrideAnimatorController"));
		// Companions with an idle_stand clip use it, and the rest must have idle_float. The
		// matching _general clip must also exist, or the lookup throws KeyNotFoundException.
		if (companionsClips.ContainsKey("idle_stand")) {
			animatorOC["idle"] = companionsClips["idle_stand"];
			animatorOC["idle_general"] = companionsClips["idle_stand_general"];
		} else {
			animatorOC["idle"] = companionsClips["idle_float"];
			animatorOC["idle_general"] = companionsClips["idle_float_general"];
		}

		companionAnimator = companionObj.transform.GetComponentsInChildren<Animator>(true)[0];
		companionAnimator.runtimeAnimatorController = animatorOC;

		return companionObj;
	}

	public static GameObject LoadCompanion3DVisual(int companionId) {
		Animator monsterAnimator;
		GameObject companionObj = LoadCompanion3DVisual (companionId, out monsterAnimator);
		// Starts idle at a random normalized time between 0 and 1, so companions spawned together
		// begin at different points of the loop.
		monsterAnimator.Play ("idle", -1, Random.Range (0.0f, 1.0f));
		return companionObj;
	}

	public static GameObject LoadTreasureChest3DVisual(int treasureChestId, out Animator treasureChestAnimator) {
		GameObject treasureChestObj = (GameObject)GameObject.Instantiate (Resources.Load<GameObject> (string.Format ("VariousObjects/TreasureChest{0}/TreasureChest", treasureChestId.ToString ("D2"))));
		treasureChestAnimator = treasureChestObj.transform.GetComponentsInChildren<Animator>(true)[0];

		return treasureChestObj;
	}

	public static GameObject LoadARGyroObjectHolder(int placeObjectId, out ARGyroObjectHolderController objectHolderController) {
		// Wraps a monster or chest visual in the matching AR holder prefab and plays its float
		// state.
		GameObject objHolder = null;
		GameObject placedObjectVisual = null;
		PlaceObjectType placeObjectType = PersistentDataStructures.Place.GetPlaceObjectTypeForId (placeObjectId);
		int internalId = Place.GetPlaceObjectIdWithinTypeRangeForId (placeObjectId);

		if (placeObjectType == PlaceObjectType.Monster) {
			objHolder = (GameObject)GameObject.Instantiate(Resources.Load<GameObject>("ARGyroObjectHolders/ARGyroMonsterHolder"));

			Animator monsterAnimator = null;
			placedObjectVisual = VisualItemsLoader.LoadMonster3DVisual(internalId, out monsterAnimator);
			monsterAnimator.Play("float");
		} else if (placeObjectType == PlaceObjectType.TreasureChest) {
			objHolder = (GameObject)GameObject.Instantiate(Resources.Load<GameObject>("ARGyroObjectHolders/ARGyroTreasureChestHolder"));

			Animator treasureChestAnimator = null;
			placedObjectVisual = VisualItemsLoader.LoadTreasureChest3DVisual(internalId, out treasureChestAnimator);
			treasureChestAnimator.Play("float");
		}


		// Only monster and chest ids create a holder. For any other type objHolder is still null
		// here, and GetComponent throws NullReferenceException.
		objectHolderController = objHolder.GetComponent<ARGyroObjectHolderController>();

		// Reparents the visual under the holder's objectVisualHolder and resets it to local
		// origin, identity rotation and unit scale, so the holder alone sets its placement.
		placedObjectVisual.transform.parent = objectHolderController.objectVisualHolder;
		placedObjectVisual.transform.localPosition = Vector3.zero;
		placedObjectVisual.transform.localRotation = Quaternion.identity;
		placedObjectVisual.transform.localScale = Vector3.one;

		return objHolder;
	}

	public static GameObject LoadFightBackground() {
		int fightBackgroundToLoad = -1;
		// The integer Random.Range excludes its maximum, so adding 1 picks a folder from 1 to
		// fightBackgroundsCount. A count of 4 gives 001 to 004.
		fightBackgroundToLoad = Random.Range (0, AllPersistentInfo.instance.fightBackgroundsCount) + 1;
		string file = string.Format ("Backgrounds/{0}/FightBackground", fightBackgroundToLoad.ToString ("D3"));

		GameObject fightBackgroundPrefab = (GameObject)GameObject.Instantiate(Resources.Load<GameObject>(file));

		return fightBackgroundPrefab;
	}

	public static void CacheFightElements() {
		if (numberEffectPool == null) {
			numberEffectPool = new List<GameObject>();
		}

		GameObject numberEffectObject = null;
		// Each call adds two more prepared, inactive effects, so calling twice without clearing
		// leaves four in the pool.
		for (int i = 0; i < 2; i++) {
			numberEffectObject = (GameObject)GameObject.Instantiate(Resources.Load<GameObject>("Fight/NumberEffect/NumberEffect"));
			numberEffectObject.GetComponent<NumberEffect>().PreSetNumbers();
			numberEffectObject.SetActive(false);
			numberEffectPool.Add(numberEffectObject);
		}
	}

	public static void ClearFightElementCache() {
		if (numberEffectPool != null) {
			// Drops only the references and turns pooling off. The GameObjects themselves are not
			// destroyed here.
			numberEffectPool.Clear();
			numberEffectPool = null;
		}
	}

	/// <summary>
	/// The defaults are the origin and new Quaternion(), which is all zeros and not
	/// Quaternion.identity.
	/// </summary>
	public static GameObject LoadNumberEffect(Vector3 position = new Vector3(), Quaternion rotation = new Quaternion()) {
		GameObject numberEffectObject = null;
		if (numberEffectPool == null) {
			numberEffectObject = (GameObject)GameObject.Instantiate(Resources.Load<GameObject>("Fight/NumberEffect/NumberEffect"), position, rotation);
			return numberEffectObject;
		}

		// Reuses the first inactive pooled object, so an effect becomes available again once it is
		// deactivated.
		for (int i = 0; i < numberEffectPool.Count; i++) {
			if (!numberEffectPool[i].activeSelf) {
				numberEffectPool[i].SetActive(true);
				numberEffectPool[i].transform.position = position;
				numberEffectPool[i].transform.rotation = rotation;
				return numberEffectPool[i];
			}
		}
		
		// When every pooled object is active, the pool grows by one. This object skips the
		// PreSetNumbers step that CacheFightElements applies.
		numberEffectObject = (GameObject)GameObject.Instantiate(Resources.Load<GameObject>("Fight/NumberEffect/NumberEffect"), position, rotation);
		numberEffectPool.Add(numberEffectObject);

		return numberEffectObject;
	}

	public static GameObject LoadCountdown() {
		GameObject countdownObject = (GameObject)GameObject.Instantiate(Resources.Load<GameObject>("Fight/Countdown/Countdown"));
		return countdownObject;
	}

	public static GameObject LoadParticleEffect(string effectCategory, string effectName, Vector3 position = new Vector3(), Quaternion rotation = new Quaternion()) {
		// Builds Fight/ParticleEffects/category/name/ParticleEffect, so ("Hit", "Spark") gives
		// Fight/ParticleEffects/Hit/Spark/ParticleEffect.
		GameObject effectObject = (GameObject)GameObject.Instantiate(Resources.Load<GameObject>(string.Format("Fight/ParticleEffects/{0}/{1}/ParticleEffect", effectCategory, effectName)), position, rotation);
		return effectObject;
	}

	#endregion


}
