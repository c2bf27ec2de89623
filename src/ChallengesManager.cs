using System;
using System.Collections.Generic;
using System.Linq;
using GameAnalyticsSDK;
using ixreLia.UI;
using PersistentDataStructures;
using UnityEngine;

/// <summary>
/// Holds the challenge catalogue (allChallenges, each with how often it was completed) and the
/// player's active challenges (copies carrying their own progress). It starts challenges at random,
/// on getting a monster or on entering an area, feeds them game events and syncs them to the server.
/// Active challenges of a released monster are marked dismissed and kept, hidden, at the end of
/// activeChallenges until the monster comes back.
/// </summary>
public class ChallengesManager {

	private const int VISIBLE_CHALLENGES_TARGET = 5;

	static ChallengesManager _instance = null;
	public static ChallengesManager instance {
		get {
			if (_instance == null) {
				_instance = new ChallengesManager();
			}
			return _instance;
		}
	}

	public List<ChallengeBase> allChallenges = new List<ChallengeBase>();
	public List<ChallengeBase> activeChallenges = new List<ChallengeBase>();

	private ChallengeBase _lastCompletedChallenge;
	private long _justCancelledId = -1;

	#region reconstruction

	/// <summary>
	/// Rebuilds the catalogue from its type-tagged JSON and applies the saved completion counts by id.
	/// </summary>
	public void ReconstructAll(string allChallengesJSON, string allChallengesIdJSON, string allChallengesProgressJSON) {
		try {
			ChallengeBase.DeserializeList(OrEmptyArray(allChallengesJSON), ref allChallenges);
			ChallengeBase.DeserializeProgressListById(OrEmptyArray(allChallengesIdJSON), OrEmptyArray(allChallengesProgressJSON), ref allChallenges);
		}
		catch (Exception ex) {
			Debug.LogError("ChallengesManager.ReconstructAll: bad challenges data. " + ex.Message);
			allChallenges.Clear();
		}
	}

	/// <summary>
	/// Rebuilds the active list as fresh copies of catalogue entries with their saved progress.
	/// Call after ReconstructAll; ids missing from the catalogue are dropped.
	/// </summary>
	public void ReconstructActive(string activeChallengesIdJSON, string activeChallengesProgressJSON) {
		try {
			ChallengeBase.ReconstructFromIdAndProgress(OrEmptyArray(activeChallengesIdJSON), OrEmptyArray(activeChallengesProgressJSON), FindChallengeById, ref activeChallenges);
		}
		catch (Exception ex) {
			Debug.LogError("ChallengesManager.ReconstructActive: bad challenges data. " + ex.Message);
			activeChallenges.Clear();
		}
		Arrange();
	}

	#endregion

	#region queries

	public bool HasCompletedChallenges() {
		return activeChallenges.Any(challenge => !challenge.dismissed && challenge.IsCompleted());
	}

	public bool HasNewChallenges() {
		return activeChallenges.Any(challenge => !challenge.dismissed && challenge.newlyAdded);
	}

	/// <summary>
	/// Places the scanner shows for the not yet completed steps of active challenges.
	/// </summary>
	public List<POIPlace> GetActiveChallengePOIs() {
		List<POIPlace> places = new List<POIPlace>();
		foreach (ChallengeBase challenge in activeChallenges) {
			ChallengeBase step = challenge.dismissed ? null : CurrentStep(challenge);
			IChallengeInfoAddSpecificPOIPlace placeProvider = step as IChallengeInfoAddSpecificPOIPlace;
			if (placeProvider != null && !step.IsCompleted()) {
				POIPlace place = placeProvider.AddSpecificPOIPlace();
				if (place != null) {
					places.Add(place);
				}
			}
		}
		return places;
	}

	#endregion

	#region activation

	/// <summary>
	/// Starts the story chains of owned monsters and then random challenges until five are visible.
	/// updateBackend: send the challenges to the server when any was started.
	/// </summary>
	public void FillToFiveChallenges(bool updateBackend) {
		int maxMonsterLevel = AllPersistentInfo.instance.userInfo.maxMonsterLevel;
		bool changed = false;
		foreach (OwnedMonster monster in AllPersistentInfo.instance.userOwnedMonsters_list) {
			changed |= ActivateForMonster(monster, maxMonsterLevel);
		}
		while (VisibleCount() < VISIBLE_CHALLENGES_TARGET) {
			ChallengeBase picked = PickRandomChallenge(maxMonsterLevel);
			if (picked == null) {
				break;
			}
			Activate(picked);
			changed = true;
		}
		if (changed && updateBackend) {
			SyncWithBackend();
		}
	}

	/// <summary>
	/// Brings back the dismissed challenges of this monster and starts the chains tied to getting it.
	/// </summary>
	public void MonsterAcquired(OwnedMonster monster, int maxMonsterLevel) {
		if (ActivateForMonster(monster, maxMonsterLevel)) {
			SyncWithBackend();
		}
	}

	/// <summary>
	/// Hides the unfinished challenges tied to a released monster and fills up the visible ones.
	/// </summary>
	public void MonsterDismissed(int monsterId) {
		bool changed = false;
		foreach (ChallengeBase challenge in activeChallenges) {
			IMonsterChallenge monsterChallenge = challenge as IMonsterChallenge;
			if (!challenge.dismissed && monsterChallenge != null && monsterChallenge.userMonsterId == monsterId && !challenge.IsCompleted()) {
				challenge.dismissed = true;
				changed = true;
			}
		}
		if (changed) {
			Arrange();
			FillToFiveChallenges(false);
			SyncWithBackend();
		}
	}

	/// <summary>
	/// Starts the area chains whose area the player has just entered.
	/// </summary>
	public void PositionChanged(double lon, double lat, int maxUserOwnedMonsterLevel) {
		bool changed = false;
		foreach (ChallengeBase challenge in allChallenges) {
			ChallengeChainEnterArea area = challenge as ChallengeChainEnterArea;
			if (area == null || area.generateAtPlace == null) {
				continue;
			}
			// Called for every area so each one keeps track of whether the player is inside.
			bool entered = area.PositionChanged(lon, lat);
			if (entered && challenge is IActivateChallengeOnGPSCoordinates && CanActivate(challenge, maxUserOwnedMonsterLevel)) {
				Activate(challenge);
				changed = true;
			}
		}
		if (changed) {
			SyncWithBackend();
		}
	}

	private bool ActivateForMonster(OwnedMonster monster, int maxMonsterLevel) {
		bool changed = false;
		foreach (ChallengeBase challenge in activeChallenges) {
			IMonsterChallenge monsterChallenge = challenge as IMonsterChallenge;
			if (challenge.dismissed && monsterChallenge != null && monsterChallenge.userMonsterId == monster.monsterId) {
				challenge.dismissed = false;
				changed = true;
			}
		}
		foreach (ChallengeBase challenge in allChallenges) {
			ChallengeChainHireMonster hireChain = challenge as ChallengeChainHireMonster;
			if (challenge is IActivateChallengeOnAcquireMonster && (hireChain == null || hireChain.UserGetNewMonster(monster)) && CanActivate(challenge, maxMonsterLevel)) {
				Activate(challenge);
				changed = true;
			}
		}
		if (changed) {
			Arrange();
		}
		return changed;
	}

	/// <summary>
	/// A weighted pick by chanceToGenerate among the random challenges that may start now.
	/// </summary>
	private ChallengeBase PickRandomChallenge(int maxMonsterLevel) {
		List<ChallengeBase> candidates = new List<ChallengeBase>();
		int totalChance = 0;
		foreach (ChallengeBase challenge in allChallenges) {
			IActivateChallengeRandomly random = challenge as IActivateChallengeRandomly;
			if (random != null && random.chanceToGenerate > 0 && CanActivate(challenge, maxMonsterLevel)) {
				candidates.Add(challenge);
				totalChance += random.chanceToGenerate;
			}
		}
		if (candidates.Count == 0) {
			return null;
		}
		int roll = UnityEngine.Random.Range(1, totalChance + 1);
		int cumulativeChance = 0;
		foreach (ChallengeBase candidate in candidates) {
			cumulativeChance += ((IActivateChallengeRandomly)candidate).chanceToGenerate;
			if (roll <= cumulativeChance) {
				return candidate;
			}
		}
		return candidates[candidates.Count - 1];
	}

	/// <summary>
	/// Not active already nor just cancelled, level reached, completion limit not used up (0 means no limit), device
	/// features present and, for a monster's challenge, that monster owned.
	/// </summary>
	private bool CanActivate(ChallengeBase challenge, int maxMonsterLevel) {
		if (challenge.id == _justCancelledId || activeChallenges.Any(active => active.id == challenge.id)) {
			return false;
		}
		if (challenge.requiredLvl > maxMonsterLevel) {
			return false;
		}
		if (challenge.maxCompletionCount > 0 && challenge.currentCompletionCount >= challenge.maxCompletionCount) {
			return false;
		}
		DeviceFeatures deviceFeatures = GetDeviceFeatures();
		if (challenge.requiredFeatures != null && challenge.requiredFeatures.Any(feature => (deviceFeatures & feature) != feature)) {
			return false;
		}
		IMonsterChallenge monsterChallenge = challenge as IMonsterChallenge;
		return monsterChallenge == null || !monsterChallenge.userMonsterId.HasValue
			|| AllPersistentInfo.instance.userOwnedMonsters.ContainsKey(monsterChallenge.userMonsterId.Value);
	}

	private static DeviceFeatures GetDeviceFeatures() {
		DeviceFeatures features = AllPersistentInfo.supportsAR ? DeviceFeatures.AR : DeviceFeatures.NoAR;
		if (PedometerManager.instance.isSupported) {
			features |= DeviceFeatures.Pedometer;
		}
		return features;
	}

	private void Activate(ChallengeBase definition) {
		ChallengeBase challenge = ChallengeBase.Instantiate(definition);
		challenge.newlyAdded = true;
		challenge.dismissed = false;
		// Timestamps tell active challenges apart, so they are kept unique.
		long timestamp = DateTimeOffset.UtcNow.UtcTicks;
		while (activeChallenges.Any(active => active.timestamp == timestamp)) {
			timestamp++;
		}
		challenge.timestamp = timestamp;
		activeChallenges.Add(challenge);
		Arrange();
	}

	#endregion

	#region completing and cancelling

	/// <summary>
	/// Completes the finished active challenge at idInList (its reward is given by the caller). A
	/// chain moves on to its next step and stays (false); otherwise the challenge leaves the list,
	/// counts as completed once more and the list is filled up again (true).
	/// </summary>
	public bool CompleteActiveChallenge(int idInList) {
		if (idInList < 0 || idInList >= activeChallenges.Count) {
			return true;
		}
		ChallengeBase challenge = activeChallenges[idInList];
		if (!challenge.IsCompleted()) {
			return false;
		}
		ChallengeContinuous chain = challenge as ChallengeContinuous;
		GameAnalytics.NewDesignEvent("Challenges:Completed:" + (chain != null ? chain.analyticsNameWithSubchallenge : challenge.analyticsName));
		if (chain != null && !AdvanceChain(chain)) {
			SyncWithBackend();
			return false;
		}
		activeChallenges.RemoveAt(idInList);
		ChallengeBase definition = FindChallengeById(challenge.id);
		if (definition != null) {
			definition.Complete();
		}
		FillToFiveChallenges(false);
		SyncWithBackend();
		return true;
	}

	/// <summary>
	/// Moves the chain to its next step (through nested chains); true when the chain has no steps left.
	/// </summary>
	private static bool AdvanceChain(ChallengeContinuous chain) {
		if (chain.currentChallengeInList >= 0 && chain.currentChallengeInList < chain.allChallenges.Count) {
			ChallengeContinuous innerChain = chain.allChallenges[chain.currentChallengeInList] as ChallengeContinuous;
			if (innerChain != null && !AdvanceChain(innerChain)) {
				return false;
			}
		}
		chain.currentChallengeInList++;
		return chain.currentChallengeInList >= chain.allChallenges.Count;
	}

	public void ShowChallengeCancelDialog(int idInList) {
		if (idInList < 0 || idInList >= activeChallenges.Count || !activeChallenges[idInList].canCancel) {
			return;
		}
		ChallengeBase challenge = activeChallenges[idInList];
		DialogsManager.instance.ShowDialog(delegate() {
			return true;
		}, delegate() {
			CancelActiveChallenge(challenge);
			return true;
		}, VisualItemsLoader.LoadIcon("warning"), TranslationManager.instance.GetTranslationString("DIALOG_ARE_YOU_SURE"), TranslationManager.instance.GetTranslationStringFormated("DIALOG_CHALLENGE_CANCEL_TEXT", challenge.caption), string.Empty, string.Empty, TranslationManager.instance.GetTranslationString("NO"), TranslationManager.instance.GetTranslationString("YES"), 7.15f, null, false, 1f, DialogsManager.BackButtonAndBackgroundAction.onCancel);
	}

	private void CancelActiveChallenge(ChallengeBase challenge) {
		if (!activeChallenges.Remove(challenge)) {
			return;
		}
		GameAnalytics.NewDesignEvent("Challenges:Cancelled:" + challenge.analyticsName);
		_justCancelledId = challenge.id;
		FillToFiveChallenges(false);
		_justCancelledId = -1;
		SyncWithBackend();
		if (GlobalGameStateManager.instance.stateMachine.State == MenuStates.i.challenges) {
			ChallengesScreenActions screen = MenuScreenToGameObjectLinker.instance.screenChallenges.GetComponent<ChallengesScreenActions>();
			screen.infoBox.ShowGenericInfo();
			screen.challengesList.UpdateList(-1);
			MenuScreenToGameObjectLinker.instance.screenTopRow.GetComponent<TopRowActions>().challengesAttn.SetActive(HasCompletedChallenges() || HasNewChallenges());
		}
	}

	/// <summary>
	/// Tells the player that the challenge completed last by an event is ready to collect.
	/// </summary>
	public void ShowChallengeCompletedDialog() {
		string caption = string.Empty;
		string icon = "default";
		ChallengeSingle step = _lastCompletedChallenge == null ? null : _lastCompletedChallenge.GetChallengeSingle();
		if (step != null) {
			caption = string.IsNullOrEmpty(step.caption) ? _lastCompletedChallenge.caption : step.caption;
			icon = step.icon;
		}
		DialogsManager.instance.ShowDialog(delegate() {
			return true;
		}, null, VisualItemsLoader.LoadChallengeIcon(icon), TranslationManager.instance.GetTranslationString("DIALOG_CHALLENGE_COMPLETED_TITLE"), caption, string.Empty, TranslationManager.instance.GetTranslationString("DIALOG_CHALLENGE_COMPLETED_TEXT"), TranslationManager.instance.GetTranslationString("NICE"), string.Empty, 7.15f, null, false, 1f, DialogsManager.BackButtonAndBackgroundAction.onCancel, false);
	}

	#endregion

	#region events
	// Each returns true when an active challenge got completed by it (callers then may show
	// ShowChallengeCompletedDialog).

	public bool UserBoughtNewMonster(OwnedMonster monster) {
		return Dispatch<IChallengeEventUserBoughtNewMonster>(challenge => challenge.UserBoughtNewMonster(monster), true);
	}

	public bool UserEndedFight(OwnedMonster playerMonster, OwnedMonster enemyMonster, bool playerWon, FightType fightType, Place place, ChallengeFightInfo challengeFightInfo) {
		return Dispatch<IChallengeEventUserEndedFight>(challenge => challenge.UserEndedFight(playerMonster, enemyMonster, playerWon, fightType, place, challengeFightInfo), true);
	}

	public bool UserMonsterLevelUp(OwnedMonster monster) {
		return Dispatch<IChallengeEventUserMonsterLevelUp>(challenge => challenge.UserMonsterLevelUp(monster), true);
	}

	public bool UserRestoredMonsterHealth(OwnedMonster monster) {
		return Dispatch<IChallengeEventUserRestoredMonsterHealth>(challenge => challenge.UserRestoredMonsterHealth(monster), true);
	}

	public bool UserEndedConversation(Place place) {
		return Dispatch<IChallengeEventUserEndedConversation>(challenge => challenge.UserEndedConversation(place), true);
	}

	/// <summary>
	/// Steps come often, so the server hears of them only when a challenge got completed.
	/// </summary>
	public void UserPedometerCheck(int stepDifference) {
		if (stepDifference > 0) {
			Dispatch<IChallengeEventPedometerCheck>(challenge => challenge.UserTookSomeSteps(stepDifference), false);
		}
	}

	/// <summary>
	/// Passes an event to the current step of every visible active challenge that handles it.
	/// </summary>
	private bool Dispatch<TEvent>(Func<TEvent, ChallengeEventResult> handle, bool syncOnUpdate) where TEvent : class {
		ChallengeEventResult total = new ChallengeEventResult(false, false);
		foreach (ChallengeBase challenge in activeChallenges.ToList()) {
			TEvent handler = challenge.dismissed ? null : CurrentStep(challenge) as TEvent;
			if (handler == null) {
				continue;
			}
			ChallengeEventResult result = handle(handler);
			if (result.wasCompleted) {
				_lastCompletedChallenge = challenge;
			}
			total.OrOperationOnBothFieldsWith(result);
		}
		if (total.wasCompleted || (syncOnUpdate && total.wasUpdated)) {
			SyncWithBackend();
		}
		return total.wasCompleted;
	}

	#endregion

	#region helpers

	private ChallengeBase FindChallengeById(long id) {
		return allChallenges.Find(challenge => challenge.id == id);
	}

	/// <summary>
	/// The step a challenge is on: the challenge itself, or the current step of a chain (nested
	/// chains followed); null when a chain has run past its end.
	/// </summary>
	private static ChallengeBase CurrentStep(ChallengeBase challenge) {
		ChallengeContinuous chain = challenge as ChallengeContinuous;
		while (chain != null) {
			if (chain.currentChallengeInList < 0 || chain.currentChallengeInList >= chain.allChallenges.Count) {
				return null;
			}
			challenge = chain.allChallenges[chain.currentChallengeInList];
			chain = challenge as ChallengeContinuous;
		}
		return challenge;
	}

	private int VisibleCount() {
		return activeChallenges.Count(challenge => !challenge.dismissed);
	}

	/// <summary>
	/// Visible challenges first (by sortingOrder, then age), dismissed ones at the end, as
	/// ChallengesListItemInfo counts only up to the first dismissed one.
	/// </summary>
	private void Arrange() {
		List<ChallengeBase> arranged = activeChallenges.OrderBy(challenge => challenge.dismissed).ThenBy(challenge => challenge.sortingOrder).ThenBy(challenge => challenge.timestamp).ToList();
		activeChallenges.Clear();
		activeChallenges.AddRange(arranged);
	}

	private static string OrEmptyArray(string json) {
		return string.IsNullOrEmpty(json) ? "[]" : json;
	}

	private void SyncWithBackend() {
		if (!string.IsNullOrEmpty(AllPersistentInfo.instance.userInfo.deviceId)) {
			BackendCalls.instance.UpdateChallenges(delegate() { });
		}
	}

	#endregion
}
