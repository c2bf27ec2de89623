/*
 * Builds a fixed catalogue of game challenges in code and returns it as one serialized string. The
 * single static method creates each challenge object, sets its fields and adds it either to a
 * local top-level list or to the allChallenges list of a chain object. It works in three groups:
 * standalone challenges, three story chains tied to one of the player's monsters, and four
 * location chains whose steps each sit at a point of interest. Nothing is read from outside and no
 * state is kept between calls. The list is turned into text by ChallengeBase.SerializeList once,
 * after the last chain is filled.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using GameLogic;


namespace PersistentDataStructures
{
	/// <summary>
	/// Static holder with no fields. Each call to its method builds every challenge object anew, so
	/// two calls never share instances and nothing needs resetting between them.
	/// </summary>
	public static class ChallengesProvider
	{
		/// <summary>
		/// Takes no input and reads only constants, so the returned string changes only when the
		/// values written here change. The order of the Add calls below is the order in which the
		/// top-level entries are passed to SerializeList.
		/// </summary>
		public static string AllChallengesIniterTEMP()
		{
			// Holds only top-level entries. Chain steps are added to their chain's own
			// allChallenges list, not here, so they reach the result only through their parent
			// chain.
			var allChallenges = new List<ChallengeBase>();


			// The first three entries (ids 1, 2 and 31) use maxCompletionCount 1, while the later
			// standalone entries use 0. Ids 1 and 2 never assign chanceToGenerate, so they keep
			// whatever value the class starts with.
			ChallengeLevelUp firstChallenge0 = new ChallengeLevelUp();
			firstChallenge0.id = 1;
			firstChallenge0.sortingOrder = 10;
			firstChallenge0.maxCompletionCount = 1;
			firstChallenge0.requiredLvl = 0;
			firstChallenge0.userMonsterId = null;
			// toWhatLevel is a separate field from targetCount. The description below reads
			// toWhatLevel, and with 5 it produces "Reach level 5 with any monster."
			firstChallenge0.toWhatLevel = 5;
			firstChallenge0.targetCount = 1;
			firstChallenge0.rewardCurrency1 = 250;
			firstChallenge0.icon = "levelUp";
			firstChallenge0.caption = "Level Up!";
			// string.Format reads toWhatLevel when this line runs, so the value must be assigned
			// above it. Changing the field after this line would leave the old number in the text.
			firstChallenge0.description = string.Format("Reach level {0} with any monster.", firstChallenge0.toWhatLevel);
			allChallenges.Add(firstChallenge0);

			// This description is a plain literal. "the second monster" is not built from
			// targetCount 1, so changing the count means editing the sentence by hand.
			ChallengeHireMonster firstChallenge2 = new ChallengeHireMonster();
			firstChallenge2.id = 2;
			firstChallenge2.sortingOrder = 10;
			firstChallenge2.maxCompletionCount = 1;
			firstChallenge2.requiredLvl = 0;
			firstChallenge2.userMonsterId = null;
			firstChallenge2.targetCount = 1;
			firstChallenge2.rewardCurrency1 = 250;
			firstChallenge2.icon = "hireMonster";
			firstChallenge2.caption = "Make a Team";
			firstChallenge2.description = "Hire the second monster for your team.";
			allChallenges.Add(firstChallenge2);

			// Its id is 31 although it is added third. Ids in the top-level list are not in
			// ascending order, and nothing here depends on that. Every top-level entry in this
			// method has a distinct id.
			ChallengeCoinsCollectedManyFights firstChallenge3 = new ChallengeCoinsCollectedManyFights();
			firstChallenge3.id = 31;
			firstChallenge3.sortingOrder = 10;
			firstChallenge3.maxCompletionCount = 1;
			firstChallenge3.requiredLvl = 0;
			firstChallenge3.chanceToGenerate = 20;
			firstChallenge3.userMonsterId = null;
			firstChallenge3.targetCount = 200;
			firstChallenge3.rewardCurrency1 = 75;
			firstChallenge3.icon = "coinCollector";
			firstChallenge3.caption = "Collector";
			// With targetCount 200 the text reads "Collect 200 coins and avoid bombs as they wipe
			// out coins from the screen."
			firstChallenge3.description = string.Format ("Collect {0} coins and avoid bombs as they wipe out coins from the screen.", firstChallenge3.targetCount);
			allChallenges.Add (firstChallenge3);


			// Defeat challenges come in AR and NoAR pairs: ids 3/8, 5/9, 6/10 and 7/11. The AR
			// side lists only the two GPS fight types and says "in the real world". The NoAR side
			// also allows RandomPlayer and drops that phrase. An edit to one side usually needs
			// the same edit on its partner.
			ChallengeDefeatMonster firstChallenge5 = new ChallengeDefeatMonster();
			firstChallenge5.id = 3;
			firstChallenge5.sortingOrder = 10;
			firstChallenge5.maxCompletionCount = 0;
			firstChallenge5.requiredLvl = 0;
			firstChallenge5.chanceToGenerate = 20;
			// requiredFeatures is only appended to and never assigned in this method, so the class
			// itself must create the list. The same holds for fightType below. If either list were
			// null, these Add calls would throw NullReferenceException.
			firstChallenge5.requiredFeatures.Add(DeviceFeatures.AR);
			firstChallenge5.userMonsterId = null;
			// Null here and in the other "any monster" entries. The named-monster entries below
			// put a number in this field instead.
			firstChallenge5.enemyMonsterId = null;
			firstChallenge5.fightType.Add(FightType.GPSPOISpot);
			firstChallenge5.fightType.Add(FightType.GPSRandomSpot);
			firstChallenge5.targetCount = 10;
			firstChallenge5.rewardCurrency1 = 250;
			firstChallenge5.icon = "worldDefender";
			firstChallenge5.caption = "World Defender";
			// With targetCount 10 the text becomes "Defeat any 10 monsters in the real world."
			firstChallenge5.description = string.Format("Defeat any {0} monsters in the real world.", firstChallenge5.targetCount);
			allChallenges.Add(firstChallenge5);


			// The NoAR partner of id 3 differs in more than the feature flag. Its reward is 180
			// instead of 250, its icon is "petDefeater", and it keeps the same caption "World
			// Defender".
			ChallengeDefeatMonster firstChallenge6 = new ChallengeDefeatMonster();
			firstChallenge6.id = 8;
			firstChallenge6.sortingOrder = 10;
			firstChallenge6.maxCompletionCount = 0;
			firstChallenge6.requiredLvl = 0;
			firstChallenge6.chanceToGenerate = 20;
			firstChallenge6.requiredFeatures.Add(DeviceFeatures.NoAR);
			firstChallenge6.userMonsterId = null;
			firstChallenge6.enemyMonsterId = null;
			firstChallenge6.fightType.Add(FightType.RandomPlayer);
			firstChallenge6.fightType.Add(FightType.GPSPOISpot);
			firstChallenge6.fightType.Add(FightType.GPSRandomSpot);
			firstChallenge6.targetCount = 10;
			firstChallenge6.rewardCurrency1 = 180;
			firstChallenge6.icon = "petDefeater";
			firstChallenge6.caption = "World Defender";
			firstChallenge6.description = string.Format("Defeat any {0} monsters.", firstChallenge6.targetCount);
			allChallenges.Add(firstChallenge6);


			// Id 4 sets no requiredFeatures and allows only RandomPlayer fights. "Quick Fight
			// mode" is literal text, and targetCount 15 gives "Win 15 fights in the Quick Fight
			// mode."
			ChallengeDefeatMonster firstChallenge7 = new ChallengeDefeatMonster();
			firstChallenge7.id = 4;
			firstChallenge7.sortingOrder = 10;
			firstChallenge7.maxCompletionCount = 0;
			firstChallenge7.requiredLvl = 0;
			firstChallenge7.chanceToGenerate = 20;
			firstChallenge7.userMonsterId = null;
			firstChallenge7.enemyMonsterId = null;
			firstChallenge7.fightType.Add(FightType.RandomPlayer);
			firstChallenge7.targetCount = 15;
			firstChallenge7.rewardCurrency1 = 250;
			firstChallenge7.icon = "petDefeater";
			firstChallenge7.caption = "Exterminator";
			firstChallenge7.description = string.Format ("Win {0} fights in the Quick Fight mode.", firstChallenge7.targetCount);
			allChallenges.Add (firstChallenge7);

			// enemyMonsterId 1 is paired with the literal name "Elefuntik" in the description. The
			// name is not looked up from the id, so the two must be changed together. The text
			// here reads "Defeat 3 Elefuntik monsters in the real world."
			ChallengeDefeatMonster firstChallenge8 = new ChallengeDefeatMonster();
			firstChallenge8.id = 5;
			firstChallenge8.sortingOrder = 10;
			firstChallenge8.maxCompletionCount = 0;
			firstChallenge8.requiredLvl = 0;
			firstChallenge8.chanceToGenerate = 10;
			firstChallenge8.requiredFeatures.Add(DeviceFeatures.AR);
			firstChallenge8.userMonsterId = null;
			firstChallenge8.enemyMonsterId = 1;
			firstChallenge8.fightType.Add(FightType.GPSPOISpot);
			firstChallenge8.fightType.Add(FightType.GPSRandomSpot);
			firstChallenge8.targetCount = 3;
			firstChallenge8.rewardCurrency1 = 250;
			firstChallenge8.icon = "elefuntik";
			firstChallenge8.caption = "Elefuntik Hater";
			firstChallenge8.description = string.Format ("Defeat {0} {1} monsters in the real world.", firstChallenge8.targetCount, "Elefuntik");
			allChallenges.Add(firstChallenge8);

			// NoAR partner of id 5. It has the same enemyMonsterId, count, reward and
			// chanceToGenerate, plus the RandomPlayer fight type.
			ChallengeDefeatMonster firstChallenge100 = new ChallengeDefeatMonster();
			firstChallenge100.id = 9;
			firstChallenge100.sortingOrder = 10;
			firstChallenge100.maxCompletionCount = 0;
			firstChallenge100.requiredLvl = 0;
			firstChallenge100.chanceToGenerate = 10;
			firstChallenge100.requiredFeatures.Add(DeviceFeatures.NoAR);
			firstChallenge100.userMonsterId = null;
			firstChallenge100.enemyMonsterId = 1;
			firstChallenge100.fightType.Add(FightType.GPSPOISpot);
			firstChallenge100.fightType.Add(FightType.GPSRandomSpot);
			firstChallenge100.fightType.Add(FightType.RandomPlayer);
			firstChallenge100.targetCount = 3;
			firstChallenge100.rewardCurrency1 = 250;
			firstChallenge100.icon = "elefuntik";
			firstChallenge100.caption = "Elefuntik Hater";
			firstChallenge100.description = string.Format ("Defeat {0} {1} monsters.", firstChallenge100.targetCount, "Elefuntik");
			allChallenges.Add(firstChallenge100);


			// The same pattern as ids 5 and 9, with enemyMonsterId 13 paired with the literal name
			// "Bo" in the text.
			ChallengeDefeatMonster firstChallenge9 = new ChallengeDefeatMonster();
			firstChallenge9.id = 6;
			firstChallenge9.sortingOrder = 10;
			firstChallenge9.maxCompletionCount = 0;
			firstChallenge9.requiredLvl = 0;
			firstChallenge9.chanceToGenerate = 10;
			firstChallenge9.requiredFeatures.Add(DeviceFeatures.AR);
			firstChallenge9.userMonsterId = null;
			firstChallenge9.enemyMonsterId = 13;
			firstChallenge9.fightType.Add(FightType.GPSPOISpot);
			firstChallenge9.fightType.Add(FightType.GPSRandomSpot);
			firstChallenge9.targetCount = 3;
			firstChallenge9.rewardCurrency1 = 250;
			firstChallenge9.icon = "bo";
			firstChallenge9.caption = "Bo Crusher";
			firstChallenge9.description = string.Format ("Defeat {0} {1} monsters in the real world.", firstChallenge9.targetCount, "Bo");
			allChallenges.Add(firstChallenge9);

			// NoAR partner of id 6. It keeps enemyMonsterId 13 and the literal "Bo" in step with
			// its AR side.
			ChallengeDefeatMonster firstChallenge900 = new ChallengeDefeatMonster();
			firstChallenge900.id = 10;
			firstChallenge900.sortingOrder = 10;
			firstChallenge900.maxCompletionCount = 0;
			firstChallenge900.requiredLvl = 0;
			firstChallenge900.chanceToGenerate = 10;
			firstChallenge900.requiredFeatures.Add(DeviceFeatures.NoAR);
			firstChallenge900.userMonsterId = null;
			firstChallenge900.enemyMonsterId = 13;
			firstChallenge900.fightType.Add(FightType.GPSPOISpot);
			firstChallenge900.fightType.Add(FightType.GPSRandomSpot);
			firstChallenge900.fightType.Add(FightType.RandomPlayer);
			firstChallenge900.targetCount = 3;
			firstChallenge900.rewardCurrency1 = 250;
			firstChallenge900.icon = "bo";
			firstChallenge900.caption = "Bo Crusher";
			firstChallenge900.description = string.Format ("Defeat {0} {1} monsters.", firstChallenge900.targetCount, "Bo");
			allChallenges.Add(firstChallenge900);


			// enemyMonsterId 14 is paired with the literal name "Slender". The AR side lists only
			// the GPS fight types.
			ChallengeDefeatMonster firstChallenge10 = new ChallengeDefeatMonster();
			firstChallenge10.id = 7;
			firstChallenge10.sortingOrder = 10;
			firstChallenge10.maxCompletionCount = 0;
			firstChallenge10.requiredLvl = 0;
			firstChallenge10.chanceToGenerate = 10;
			firstChallenge10.requiredFeatures.Add(DeviceFeatures.AR);
			firstChallenge10.userMonsterId = null;
			firstChallenge10.enemyMonsterId = 14;
			firstChallenge10.fightType.Add(FightType.GPSPOISpot);
			firstChallenge10.fightType.Add(FightType.GPSRandomSpot);
			firstChallenge10.targetCount = 3;
			firstChallenge10.rewardCurrency1 = 250;
			firstChallenge10.icon = "slender";
			firstChallenge10.caption = "Anti-Slender";
			firstChallenge10.description = string.Format ("Defeat {0} {1} monsters in the real world.", firstChallenge10.targetCount, "Slender");
			allChallenges.Add(firstChallenge10);

			// NoAR partner of id 7, and the last of the four defeat pairs. It mirrors the AR entry
			// except for the feature flag, the extra RandomPlayer fight type and the shorter text.
			ChallengeDefeatMonster firstChallenge1000 = new ChallengeDefeatMonster();
			firstChallenge1000.id = 11;
			firstChallenge1000.sortingOrder = 10;
			firstChallenge1000.maxCompletionCount = 0;
			firstChallenge1000.requiredLvl = 0;
			firstChallenge1000.chanceToGenerate = 10;
			firstChallenge1000.requiredFeatures.Add(DeviceFeatures.NoAR);
			firstChallenge1000.userMonsterId = null;
			firstChallenge1000.enemyMonsterId = 14;
			firstChallenge1000.fightType.Add(FightType.GPSPOISpot);
			firstChallenge1000.fightType.Add(FightType.GPSRandomSpot);
			firstChallenge1000.fightType.Add(FightType.RandomPlayer);
			firstChallenge1000.targetCount = 3;
			firstChallenge1000.rewardCurrency1 = 250;
			firstChallenge1000.icon = "slender";
			firstChallenge1000.caption = "Anti-Slender";
			firstChallenge1000.description = string.Format ("Defeat {0} {1} monsters.", firstChallenge1000.targetCount, "Slender");
			allChallenges.Add(firstChallenge1000);


			// The only entry in the method with a nonzero requiredLvl (6). Its chanceToGenerate of
			// 5 is the lowest among the standalone entries, shared only with id 22. The format
			// string has no placeholders, so Format returns it unchanged.
			ChallengeLevelUpOneMonsterXTimes ttt1 = new ChallengeLevelUpOneMonsterXTimes();
			ttt1.id = 16;
			ttt1.sortingOrder = 10;
			ttt1.maxCompletionCount = 0;
			ttt1.requiredLvl = 6;
			ttt1.chanceToGenerate = 5;
			ttt1.userMonsterId = null;
			ttt1.targetCount = 1;
			ttt1.rewardCurrency1 = 50;
			ttt1.icon = "levelUp";
			ttt1.caption = "One Step Further";
			ttt1.description = string.Format ("Level up any monster.");
			allChallenges.Add (ttt1);



			// The text reads both fields. With targetCount 3 and 50 seconds it becomes "Win 3
			// fights lasting 50 seconds or less."
			ChallengeDefeatInTime ttt2 = new ChallengeDefeatInTime();
			ttt2.id = 17;
			ttt2.sortingOrder = 10;
			ttt2.maxCompletionCount = 0;
			ttt2.requiredLvl = 0;
			ttt2.chanceToGenerate = 10;
			ttt2.userMonsterId = null;
			ttt2.targetMatchTimerInSeconds = 50;
			ttt2.targetCount = 3;
			ttt2.rewardCurrency1 = 100;
			ttt2.icon = "quickDefeat";
			ttt2.caption = "Quick End";
			ttt2.description = string.Format ("Win {0} fights lasting {1} seconds or less.", ttt2.targetCount, ttt2.targetMatchTimerInSeconds);
			allChallenges.Add (ttt2);




			// The window runs from 06:00 to 09:00, three hours. The hours in the description are
			// literal, so changing either TimeSpan also means editing the sentence.
			ChallengeDefeatAtCertainHours ttt3 = new ChallengeDefeatAtCertainHours();
			ttt3.id = 18;
			ttt3.sortingOrder = 10;
			ttt3.maxCompletionCount = 0;
			ttt3.requiredLvl = 0;
			ttt3.chanceToGenerate = 20;
			ttt3.userMonsterId = null;
			ttt3.startTime = new System.TimeSpan(6, 0, 0);
			ttt3.endTime = new System.TimeSpan(9, 0, 0);
			ttt3.targetCount = 7;
			ttt3.rewardCurrency1 = 200;
			ttt3.icon = "morning";
			ttt3.caption = "Good Morning";
			ttt3.description = string.Format ("Defeat {0} monsters from 6 a.m. to 9 a.m.", ttt3.targetCount);
			allChallenges.Add (ttt3);


			// Here startTime (22:00) is later than endTime (01:00). The pair only makes sense as a
			// window that wraps past midnight, which is how the description reads it. Its hours
			// are literal too.
			ChallengeDefeatAtCertainHours ttt4 = new ChallengeDefeatAtCertainHours();
			ttt4.id = 19;
			ttt4.sortingOrder = 10;
			ttt4.maxCompletionCount = 0;
			ttt4.requiredLvl = 0;
			ttt4.chanceToGenerate = 20;
			ttt4.userMonsterId = null;
			ttt4.startTime = new System.TimeSpan(22, 0, 0);
			ttt4.endTime = new System.TimeSpan(1, 0, 0);
			ttt4.targetCount = 7;
			ttt4.rewardCurrency1 = 200;
			ttt4.icon = "nightCreature";
			ttt4.caption = "Night Creatures";
			ttt4.description = string.Format ("Defeat {0} monsters from 10 p.m. to 1 a.m.", ttt4.targetCount);
			allChallenges.Add (ttt4);


			// Same type as id 31, but it uses maxCompletionCount 0, twice the coin target (400)
			// and a reward of 100 instead of 75.
			ChallengeCoinsCollectedManyFights ttt5 = new ChallengeCoinsCollectedManyFights();
			ttt5.id = 20;
			ttt5.sortingOrder = 10;
			ttt5.maxCompletionCount = 0;
			ttt5.requiredLvl = 0;
			ttt5.chanceToGenerate = 20;
			ttt5.userMonsterId = null;
			ttt5.targetCount = 400;
			ttt5.rewardCurrency1 = 100;
			ttt5.icon = "coinCollector";
			ttt5.caption = "Give Me Money";
			ttt5.description = string.Format ("Collect {0} coins.", ttt5.targetCount);
			allChallenges.Add (ttt5);

			// The word "all" in the text stands for targetPercentage 100. The sentence is literal,
			// so lowering the percentage needs new wording. targetCount 5 does not appear in the
			// text.
			ChallengeCoinsCollectedInOneFightPercentage ttt6 = new ChallengeCoinsCollectedInOneFightPercentage();
			ttt6.id = 21;
			ttt6.sortingOrder = 10;
			ttt6.maxCompletionCount = 0;
			ttt6.requiredLvl = 0;
			ttt6.chanceToGenerate = 20;
			ttt6.userMonsterId = null;
			ttt6.targetPercentage = 100;
			ttt6.targetCount = 5;
			ttt6.rewardCurrency1 = 150;
			ttt6.icon = "coinCollector";
			ttt6.caption = "Take It All";
			ttt6.description = string.Format ("Collect all dropped coins in a fight.");
			allChallenges.Add (ttt6);


			// Mirrors id 21 for bombs. "all available bombs" matches targetPercentage 100, and
			// targetCount 8 is not shown in the text.
			ChallengeBombsCollectedInOneFightPercentage ttt7 = new ChallengeBombsCollectedInOneFightPercentage();
			ttt7.id = 22;
			ttt7.sortingOrder = 10;
			ttt7.maxCompletionCount = 0;
			ttt7.requiredLvl = 0;
			ttt7.chanceToGenerate = 5;
			ttt7.userMonsterId = null;
			ttt7.targetPercentage = 100;
			ttt7.targetCount = 8;
			ttt7.rewardCurrency1 = 100;
			ttt7.icon = "bomb";
			ttt7.caption = "No Money for You";
			ttt7.description = string.Format ("Detonate all available bombs in a fight.");
			allChallenges.Add (ttt7);


			// With targetCount 30 the text reads "Detonate 30 bombs in fights."
			ChallengeBombsCollectedManyFights ttt8 = new ChallengeBombsCollectedManyFights();
			ttt8.id = 23;
			ttt8.sortingOrder = 10;
			ttt8.maxCompletionCount = 0;
			ttt8.requiredLvl = 0;
			ttt8.chanceToGenerate = 7;
			ttt8.userMonsterId = null;
			ttt8.targetCount = 30;
			ttt8.rewardCurrency1 = 150;
			ttt8.icon = "bomb";
			ttt8.caption = "Minesweeper";
			ttt8.description = string.Format ("Detonate {0} bombs in fights.", ttt8.targetCount);
			allChallenges.Add (ttt8);


			// With targetCount 15 the text reads "Hit enemy 15 times with a critical hit."
			ChallengeCriticalHitCountManyFights ttt9 = new ChallengeCriticalHitCountManyFights();
			ttt9.id = 24;
			ttt9.sortingOrder = 10;
			ttt9.maxCompletionCount = 0;
			ttt9.requiredLvl = 0;
			ttt9.chanceToGenerate = 15;
			ttt9.userMonsterId = null;
			ttt9.targetCount = 15;
			ttt9.rewardCurrency1 = 200;
			ttt9.icon = "petDefeater";
			ttt9.caption = "Berserk";
			ttt9.description = string.Format ("Hit enemy {0} times with a critical hit.", ttt9.targetCount);
			allChallenges.Add (ttt9);


			// Uses two counts. howManyInOneFight (3) is the per-fight number shown in the text,
			// and targetCount (1) is not shown. The "Lucky Shot" story step later swaps them:
			// per-fight 1, with targetCount 5 shown instead.
			ChallengeMinimumCriticalDamageCount ttt10 = new ChallengeMinimumCriticalDamageCount();
			ttt10.id = 25;
			ttt10.sortingOrder = 10;
			ttt10.maxCompletionCount = 0;
			ttt10.requiredLvl = 0;
			ttt10.chanceToGenerate = 10;
			ttt10.userMonsterId = null;
			ttt10.howManyInOneFight = 3;
			ttt10.targetCount = 1;
			ttt10.rewardCurrency1 = 150;
			ttt10.icon = "petDefeater";
			ttt10.caption = "Critical Fight";
			ttt10.description = string.Format ("Win a match dealing critical hit to an enemy {0} times.", ttt10.howManyInOneFight);
			allChallenges.Add (ttt10);



			// With targetCount 5 the text reads "Defeat 5 monsters in a row." The Slender chain
			// reuses the caption "Unbeatable" with 10.
			ChallengeDefeatMonstersInARow ttt11 = new ChallengeDefeatMonstersInARow();
			ttt11.id = 27;
			ttt11.sortingOrder = 10;
			ttt11.maxCompletionCount = 0;
			ttt11.requiredLvl = 0;
			ttt11.chanceToGenerate = 20;
			ttt11.userMonsterId = null;
			ttt11.targetCount = 5;
			ttt11.rewardCurrency1 = 225;
			ttt11.icon = "monsterHater";
			ttt11.caption = "Unbeatable";
			ttt11.description = string.Format ("Defeat {0} monsters in a row.", ttt11.targetCount);
			allChallenges.Add (ttt11);


			// maxPercentageOfStartingLife 50 is placed before a literal percent sign, giving
			// "Start fight with 50% or less of your health and be victorious."
			ChallengeDefeatMonstersWithoutFullyRestedPercentage ttt12 = new ChallengeDefeatMonstersWithoutFullyRestedPercentage();
			ttt12.id = 28;
			ttt12.sortingOrder = 10;
			ttt12.maxCompletionCount = 0;
			ttt12.requiredLvl = 0;
			ttt12.chanceToGenerate = 15;
			ttt12.userMonsterId = null;
			ttt12.maxPercentageOfStartingLife = 50;
			ttt12.targetCount = 3;
			ttt12.rewardCurrency1 = 200;
			ttt12.icon = "lowHealth";
			ttt12.caption = "Second Breath";
			ttt12.description = string.Format ("Start fight with {0}% or less of your health and be victorious.", ttt12.maxPercentageOfStartingLife);
			allChallenges.Add (ttt12);



			// remainingLife is an absolute number of health points, not a percentage as in id 28.
			// With 10 the text reads "Defeat enemy with 10 or less health points left." The reward
			// is 199.
			ChallengeDefeatMonstersWithLowHealthFixed ttt13 = new ChallengeDefeatMonstersWithLowHealthFixed();
			ttt13.id = 29;
			ttt13.sortingOrder = 10;
			ttt13.maxCompletionCount = 0;
			ttt13.requiredLvl = 0;
			ttt13.chanceToGenerate = 9;
			ttt13.userMonsterId = null;
			ttt13.remainingLife = 10;
			ttt13.targetCount = 3;
			ttt13.rewardCurrency1 = 199;
			ttt13.icon = "lowHealth";
			ttt13.caption = "On the Edge of Death";
			ttt13.description = string.Format ("Defeat enemy with {0} or less health points left.", ttt13.remainingLife);
			allChallenges.Add (ttt13);




			// The only entry that requires the Pedometer feature, and the only standalone entry
			// that never assigns userMonsterId. With 3000 steps the text reads "Take 3000 steps
			// while the game is running."
			ChallengeStepsWalked low6 = new ChallengeStepsWalked();
			low6.id = 32;
			low6.sortingOrder = 10;
			low6.maxCompletionCount = 0;
			low6.requiredLvl = 0;
			low6.chanceToGenerate = 20;
			low6.requiredFeatures.Add (DeviceFeatures.Pedometer);
			low6.targetCount = 3000;
			low6.rewardCurrency1 = 125;
			low6.icon = "default";
			low6.caption = "Monster Hike";
			low6.description = string.Format ("Take {0} steps while the game is running.", low6.targetCount);
			allChallenges.Add (low6);





			/******************************ELEFUNTIK STORY**********************************/

			ChallengeChainHireMonster ttt50 = new ChallengeChainHireMonster();
			// Head of a story chain. It sets no targetCount or reward of its own, and its steps go
			// into ttt50.allChallenges. In each of the three story chains the steps' rewards rise
			// 150, 180, 200, 220, 250, 300, so each chain pays 1300 in total. userMonsterId 1 is
			// the same number that ids 5 and 9 use as enemyMonsterId with the name "Elefuntik".
			ttt50.id = 66;
			ttt50.userMonsterId = 1;
			ttt50.sortingOrder = 7;
			ttt50.maxCompletionCount = 1;
			ttt50.requiredLvl = 0;
			// canCancel is false on all three story chains and true on all four location chains.
			ttt50.canCancel = false;
			ttt50.icon = "elefuntik";
			// The caption and description are formatted from the same literal, so both read
			// "Elefuntik story".
			ttt50.caption = string.Format ("{0} story", "Elefuntik");
			ttt50.description = string.Format ("{0} story", "Elefuntik");
			allChallenges.Add (ttt50);


			// Steps inside chains all use id 0, unlike the distinct ids of the top-level entries,
			// so ids cannot tell steps apart. Every step keeps the chain's userMonsterId, here 1.
			// Changing the chain's monster means changing each step as well.
			ChallengeDefeatMonster ttt51 = new ChallengeDefeatMonster();
			ttt51.id = 0;
			ttt51.sortingOrder = 7;
			ttt51.maxCompletionCount = 1;
			ttt51.requiredLvl = 0;
			ttt51.targetCount = 7;
			ttt51.rewardCurrency1 = 150;
			ttt51.chanceToGenerate = 100;
			ttt51.userMonsterId = 1;
			ttt51.enemyMonsterId = null;
			// Leaves enemyMonsterId null and sets enemyMonsterTypeNot instead. The three story
			// chains use 1, 2 and 3 here. Only the defeat steps of the story chains set
			// chanceToGenerate, and they use 100.
			ttt51.enemyMonsterTypeNot = 1;
			ttt51.fightType.Add(FightType.GPSPOISpot);
			ttt51.fightType.Add(FightType.GPSRandomSpot);
			ttt51.fightType.Add(FightType.RandomPlayer);
			ttt51.icon = "hireMonster";
			ttt51.caption = "Slime family";
			ttt51.description = string.Format ("Elefuntik was accepted to the Slimes gang and a gang is like a family, and, you know, family is everything! Show respect to your gang by attacking {0} monsters from other gangs.", ttt51.targetCount);
			// The step is added to the chain, not to the top-level list. The head was already
			// added above. Attaching steps afterwards still ends up in the output because
			// serialization runs only once, at the end.
			ttt50.allChallenges.Add(ttt51);


			ChallengeAbilityUsedManyFights ttt52 = new ChallengeAbilityUsedManyFights();
			ttt52.id = 0;
			ttt52.sortingOrder = 7;
			ttt52.maxCompletionCount = 1;
			ttt52.requiredLvl = 0;
			ttt52.targetCount = 30;
			ttt52.rewardCurrency1 = 180;
			ttt52.userMonsterId = 1;
			// abilityId 34 is paired with a literal ability name in the text. Format gives "Use
			// the Ultimate Fart skill 30 times.", and the name would not follow a change of
			// abilityId.
			ttt52.abilityId = 34;
			ttt52.icon = "levelUp";
			ttt52.caption = "Ability grinder";
			ttt52.description = string.Format ("Elefuntik needs some exercise and training. Use the {0} skill {1} times.", "Ultimate Fart", ttt52.targetCount);
			ttt50.allChallenges.Add(ttt52);


			ChallengeMinimumCriticalDamageCount ttt53 = new ChallengeMinimumCriticalDamageCount();
			ttt53.id = 0;
			ttt53.sortingOrder = 7;
			ttt53.maxCompletionCount = 1;
			ttt53.requiredLvl = 0;
			ttt53.targetCount = 5;
			ttt53.rewardCurrency1 = 200;
			ttt53.userMonsterId = 1;
			// howManyInOneFight is 1 and targetCount 5 is the number put in the text, which ends
			// "in 5 fights".
			ttt53.howManyInOneFight = 1;
			ttt53.icon = "petDefeater";
			ttt53.caption = "Lucky Shot";
			ttt53.description = string.Format ("After successful physical training Elefuntik wants to rely not just on pure muscles or raw damage, but on luck as well. Do a critical hit to an enemy in {0} fights", ttt53.targetCount);
			ttt50.allChallenges.Add(ttt53);


			ChallengeCoinsCollectedManyFights ttt54 = new ChallengeCoinsCollectedManyFights();
			ttt54.id = 0;
			ttt54.sortingOrder = 7;
			ttt54.maxCompletionCount = 1;
			ttt54.requiredLvl = 0;
			// With 500 coins the text ends "must gather 500 coins while fighting." inn5 in the
			// Slender chain uses the same target.
			ttt54.targetCount = 500;
			ttt54.rewardCurrency1 = 220;
			ttt54.userMonsterId = 1;
			ttt54.icon = "coinCollector";
			ttt54.caption = "Greedyfuntik";
			ttt54.description = string.Format ("Slimes gang believes - money is key to success. To be considered for higher ranks, Elefuntik must gather {0} coins while fighting.", ttt54.targetCount);
			ttt50.allChallenges.Add(ttt54);


			ChallengeLevelUpOneMonsterXTimes ttt55 = new ChallengeLevelUpOneMonsterXTimes();
			ttt55.id = 0;
			ttt55.sortingOrder = 7;
			ttt55.maxCompletionCount = 1;
			ttt55.requiredLvl = 0;
			ttt55.targetCount = 1;
			ttt55.rewardCurrency1 = 250;
			ttt55.userMonsterId = 1;
			ttt55.icon = "levelUp";
			ttt55.caption = "One More Step";
			// Format has no arguments here, so the text is returned as written, curly quotes
			// included. targetCount 1 is not mentioned in it.
			ttt55.description = string.Format ("After turning over the money, Elefuntik read the rules and thought “Dammit, I still need to gain one more level to be accepted to higher ranks!”");
			ttt50.allChallenges.Add(ttt55);


			ChallengeDefeatMonster ttt56 = new ChallengeDefeatMonster();
			ttt56.id = 0;
			ttt56.sortingOrder = 7;
			ttt56.maxCompletionCount = 1;
			ttt56.requiredLvl = 0;
			ttt56.targetCount = 1;
			ttt56.rewardCurrency1 = 300;
			ttt56.chanceToGenerate = 100;
			ttt56.userMonsterId = 1;
			// The final step targets a single enemy, enemyMonsterId 17, with targetCount 1. The
			// monster named in the text is literal and is not derived from the id.
			ttt56.enemyMonsterId = 17;
			ttt56.fightType.Add(FightType.GPSPOISpot);
			ttt56.fightType.Add(FightType.GPSRandomSpot);
			ttt56.fightType.Add(FightType.RandomPlayer);
			ttt56.icon = "monsterHater";
			ttt56.caption = "Friendly Brawl";
			ttt56.description = string.Format ("As his final test Elefuntik wants to defeat his elder brother in a friendly fight. Find and defeat his elder brother Tribuntik.");
			ttt50.allChallenges.Add(ttt56);





			/******************************SLENDER STORY**********************************/

			ChallengeChainHireMonster innC = new ChallengeChainHireMonster();
			// Slender story head, id 67. userMonsterId 14 is the number the "Anti-Slender" entries
			// use as enemyMonsterId, and every step below repeats 14.
			innC.id = 67;
			innC.userMonsterId = 14;
			innC.sortingOrder = 7;
			innC.maxCompletionCount = 1;
			innC.requiredLvl = 0;
			innC.canCancel = false;
			innC.icon = "slender";
			innC.caption = string.Format ("{0} story", "Slender");
			innC.description = string.Format ("{0} story", "Slender");
			allChallenges.Add (innC);


			ChallengeDefeatAtCertainHours inn1 = new ChallengeDefeatAtCertainHours();
			inn1.id = 0;
			inn1.sortingOrder = 7;
			inn1.maxCompletionCount = 1;
			inn1.requiredLvl = 0;
			inn1.targetCount = 6;
			inn1.rewardCurrency1 = 150;
			inn1.userMonsterId = 14;
			inn1.startTime = new System.TimeSpan(22, 0, 0);
			// 22:00 to 07:00 wraps past midnight like id 19 but spans nine hours. The hours in the
			// text are literal.
			inn1.endTime = new System.TimeSpan(7, 0, 0);
			inn1.icon = "nightCreature";
			inn1.caption = "Good Night";
			inn1.description = string.Format ("Slender is a night creature. Defeat {0} enemy monsters between 10 p.m. and 7 a.m.", inn1.targetCount);
			innC.allChallenges.Add(inn1);


			ChallengeDefeatMonster inn2 = new ChallengeDefeatMonster();
			inn2.id = 0;
			inn2.sortingOrder = 7;
			inn2.maxCompletionCount = 1;
			inn2.requiredLvl = 0;
			inn2.targetCount = 6;
			inn2.rewardCurrency1 = 180;
			inn2.chanceToGenerate = 100;
			inn2.userMonsterId = 14;
			inn2.enemyMonsterId = null;
			// enemyMonsterTypeNot 2 sets this chain's "other gangs" defeat step apart from the 1
			// and 3 used in the other two story chains.
			inn2.enemyMonsterTypeNot = 2;
			inn2.fightType.Add(FightType.GPSPOISpot);
			inn2.fightType.Add(FightType.GPSRandomSpot);
			inn2.fightType.Add(FightType.RandomPlayer);
			inn2.icon = "monsterHater";
			inn2.caption = "Spooky Family";
			inn2.description = string.Format ("Because of his habit of fighting at night, Slender was noticed by the Spooks gang. To be accepted to the gang, Slender must defeat {0} monsters from other gangs.", inn2.targetCount);
			innC.allChallenges.Add(inn2);


			ChallengeDefeatInTime inn3 = new ChallengeDefeatInTime();
			inn3.id = 0;
			inn3.sortingOrder = 7;
			inn3.maxCompletionCount = 1;
			inn3.requiredLvl = 0;
			inn3.targetCount = 1;
			inn3.rewardCurrency1 = 200;
			inn3.userMonsterId = 14;
			// With 45 seconds the text ends "win a match in less than 45 seconds."
			inn3.targetMatchTimerInSeconds = 45;
			inn3.icon = "quickDefeat";
			inn3.caption = "Piece of Cake";
			inn3.description = string.Format ("Now as a part of the gang, Slender must learn how to achieve a quick and clean victory. Help Slender win a match in less than {0} seconds.", inn3.targetMatchTimerInSeconds);
			innC.allChallenges.Add(inn3);


			// The only use of ChallengeCriticalDamageInRow in the catalogue. With targetCount 3
			// the text reads "Win 3 fights in a row dealing critical hits in each fight at least
			// once."
			ChallengeCriticalDamageInRow inn4 = new ChallengeCriticalDamageInRow();
			inn4.id = 0;
			inn4.sortingOrder = 7;
			inn4.maxCompletionCount = 1;
			inn4.requiredLvl = 0;
			inn4.targetCount = 3;
			inn4.rewardCurrency1 = 220;
			inn4.userMonsterId = 14;
			inn4.icon = "petDefeater";
			inn4.caption = "(Un)Fair Fight";
			inn4.description = string.Format ("Slender loves cool tricks. Win {0} fights in a row dealing critical hits in each fight at least once.", inn4.targetCount);
			innC.allChallenges.Add(inn4);


			ChallengeCoinsCollectedManyFights inn5 = new ChallengeCoinsCollectedManyFights();
			inn5.id = 0;
			inn5.sortingOrder = 7;
			inn5.maxCompletionCount = 1;
			inn5.requiredLvl = 0;
			// Same coin target as the Elefuntik chain's fourth step, but here it is the fifth step
			// and pays 250 instead of 220.
			inn5.targetCount = 500;
			inn5.rewardCurrency1 = 250;
			inn5.userMonsterId = 14;
			inn5.icon = "coinCollector";
			inn5.caption = "Monster of Richness";
			inn5.description = string.Format ("Nightlife is not a cheap occupation. Help Slender with his night sorties by gathering {0} coins while fighting.", inn5.targetCount);
			innC.allChallenges.Add(inn5);


			ChallengeDefeatMonstersInARow inn6 = new ChallengeDefeatMonstersInARow();
			inn6.id = 0;
			inn6.sortingOrder = 7;
			inn6.maxCompletionCount = 1;
			inn6.requiredLvl = 0;
			// Reuses the caption of standalone id 27 but needs 10 wins in a row instead of 5 and
			// pays 300.
			inn6.targetCount = 10;
			inn6.rewardCurrency1 = 300;
			inn6.userMonsterId = 14;
			inn6.icon = "monsterHater";
			inn6.caption = "Unbeatable";
			inn6.description = string.Format ("Some gang members do not believe that Slender is fearsome enough. Defeat {0} monsters in a row to prove he can defeat all monsters!", inn6.targetCount);
			innC.allChallenges.Add(inn6);



			/******************************BOW STORY**********************************/

			ChallengeChainHireMonster ttt60 = new ChallengeChainHireMonster();
			// Bo story head, id 68, with userMonsterId 13 repeated on every step. Unlike the other
			// two story heads, its icon is "default" rather than the monster's own icon.
			ttt60.id = 68;
			ttt60.userMonsterId = 13;
			ttt60.sortingOrder = 7;
			ttt60.maxCompletionCount = 1;
			ttt60.requiredLvl = 0;
			ttt60.canCancel = false;
			ttt60.icon = "default";
			ttt60.caption = string.Format ("{0} story", "Bo");
			ttt60.description = string.Format ("{0} story", "Bo");
			allChallenges.Add (ttt60);

			ChallengeDefeatMonstersInARow ttt61 = new ChallengeDefeatMonstersInARow();
			ttt61.id = 0;
			ttt61.sortingOrder = 7;
			ttt61.maxCompletionCount = 1;
			ttt61.requiredLvl = 0;
			ttt61.targetCount = 5;
			ttt61.rewardCurrency1 = 150;
			ttt61.userMonsterId = 13;
			ttt61.icon = "monsterHater";
			ttt61.caption = "Payback";
			// With targetCount 5 the text ends "by defeating 5 enemies in a row."
			ttt61.description = string.Format ("Bo was always a short monster. Because of this, he has always been harassed by others. Help him gain self-confidence by defeating {0} enemies in a row.", ttt61.targetCount);
			ttt60.allChallenges.Add(ttt61);


			ChallengeDefeatMonstersWithoutFullyRestedPercentage ttt62 = new ChallengeDefeatMonstersWithoutFullyRestedPercentage();
			ttt62.id = 0;
			ttt62.sortingOrder = 7;
			ttt62.maxCompletionCount = 1;
			ttt62.requiredLvl = 0;
			ttt62.targetCount = 5;
			ttt62.rewardCurrency1 = 180;
			ttt62.userMonsterId = 13;
			ttt62.maxPercentageOfStartingLife = 75;
			ttt62.icon = "lowHealth";
			ttt62.caption = "No Risk, No Reward";
			// Both fields go into the text: "Start 5 fights while having 75% or less health." The
			// threshold of 75 is looser than the 50 used by standalone id 28.
			ttt62.description = string.Format ("Bo hates sitting in one place. Start {0} fights while having {1}% or less health. And win them of course!", ttt62.targetCount, ttt62.maxPercentageOfStartingLife);
			ttt60.allChallenges.Add(ttt62);


			ChallengeDefeatMonster ttt63 = new ChallengeDefeatMonster();
			ttt63.id = 0;
			ttt63.sortingOrder = 7;
			ttt63.maxCompletionCount = 1;
			ttt63.requiredLvl = 0;
			ttt63.targetCount = 7;
			ttt63.rewardCurrency1 = 200;
			ttt63.chanceToGenerate = 100;
			ttt63.userMonsterId = 13;
			ttt63.enemyMonsterId = null;
			// enemyMonsterTypeNot 3 is this chain's value for its defeat-other-gangs step, with
			// targetCount 7 shown in the text.
			ttt63.enemyMonsterTypeNot = 3;
			ttt63.fightType.Add(FightType.GPSPOISpot);
			ttt63.fightType.Add(FightType.GPSRandomSpot);
			ttt63.fightType.Add(FightType.RandomPlayer);
			ttt63.icon = "monsterHater";
			ttt63.caption = "Funky family";
			ttt63.description = string.Format ("After some time living on his own Bo feels that he needs some friends and the most friendly gang around seems to be Funkies. To strengthen the new friendship, Bo must defeat {0} monsters from other gangs.", ttt63.targetCount);
			ttt60.allChallenges.Add(ttt63);


			ChallengeDefeatMonstersWithLowHealthFixed ttt64 = new ChallengeDefeatMonstersWithLowHealthFixed();
			ttt64.id = 0;
			ttt64.sortingOrder = 7;
			ttt64.maxCompletionCount = 1;
			ttt64.requiredLvl = 0;
			ttt64.targetCount = 1;
			ttt64.rewardCurrency1 = 220;
			ttt64.userMonsterId = 13;
			// remainingLife 5 is stricter than the 10 of standalone id 29, and targetCount is 1.
			ttt64.remainingLife = 5;
			ttt64.icon = "lowHealth";
			ttt64.caption = "Calm and Steady";
			ttt64.description = string.Format ("To have something to brag about with his new friends Bo wants to show he can stay calm even in the most tense situations. Defeat an enemy with having {0} or less life points remaining.", ttt64.remainingLife);
			ttt60.allChallenges.Add(ttt64);


			// The only use of ChallengeRestoreMonsterHealth. With targetCount 3 the text ends "at
			// least 3 times."
			ChallengeRestoreMonsterHealth ttt65 = new ChallengeRestoreMonsterHealth();
			ttt65.id = 0;
			ttt65.sortingOrder = 7;
			ttt65.maxCompletionCount = 1;
			ttt65.requiredLvl = 0;
			ttt65.targetCount = 3;
			ttt65.rewardCurrency1 = 250;
			ttt65.userMonsterId = 13;
			ttt65.icon = "lowHealth";
			ttt65.caption = "Love your Monster";
			ttt65.description = string.Format ("After all this low health charade Bo became very careless. Treat his wounds instantly at least {0} times.", ttt65.targetCount);
			ttt60.allChallenges.Add(ttt65);


			ChallengeUseJustOneAbility ttt66 = new ChallengeUseJustOneAbility();
			ttt66.id = 0;
			ttt66.sortingOrder = 7;
			ttt66.maxCompletionCount = 1;
			ttt66.requiredLvl = 0;
			ttt66.targetCount = 1;
			ttt66.rewardCurrency1 = 300;
			ttt66.userMonsterId = 13;
			// abilityId 25 is paired with the literal "Face Slap". The escaped quotes around the
			// placeholder put quotation marks around the name in the final text.
			ttt66.abilityId = 25;
			ttt66.icon = "sword";
			ttt66.caption = "Epic Face Slap";
			ttt66.description = string.Format ("To be the most extravagant monster around, Bo came up with the idea of doing this Epic Face Slap Run! Defeat an enemy using only the \"{0}\" ability.", "Face Slap");
			ttt60.allChallenges.Add(ttt66);




			// Head of a location chain. It has no count or reward, and its steps each sit at one
			// point of interest. All four location chains require AR, can be cancelled, use
			// maxCompletionCount 1 and share sortingOrder 5 with their steps.
			ChallengeChainEnterArea t50 = new ChallengeChainEnterArea();
			t50.id = 12;
			t50.sortingOrder = 5;
			t50.maxCompletionCount = 1;
			t50.requiredLvl = 0;
			t50.requiredFeatures.Add(DeviceFeatures.AR);
			// The first Place argument matches the lon values of the POIPlace steps below and the
			// second their lat values. This is the reverse of the POIPlace field order, so
			// swapping the arguments moves the chain's centre.
			t50.generateAtPlace = new Place(25.286469, 54.685406);
			t50.placeName = "Vilnius";
			t50.generateAtDistanceInKm = 8;
			t50.canCancel = true;
			t50.icon = "worldDefender";
			// string.Format reads placeName when this line runs, so placeName must be assigned
			// above it, as it is. The caption becomes "Vilnius Sightseeing".
			t50.caption = string.Format ("{0} Sightseeing", t50.placeName);
			t50.description = "City exploration";
			allChallenges.Add (t50);


			// Location steps share one template: id 0, no userMonsterId, targetCount 1, caption
			// empty, icon "worldDefender", AR required and maxCompletionCount 0. The visible text
			// comes only from the description.
			ChallengeDefeatMonsterAtPOI v20 = new ChallengeDefeatMonsterAtPOI();
			v20.id = 0;
			v20.sortingOrder = 5;
			v20.maxCompletionCount = 0;
			v20.requiredLvl = 0;
			v20.requiredFeatures.Add(DeviceFeatures.AR);
			v20.userMonsterId = null;
			v20.targetCount = 1;

			// The player text uses the description field. Here descriptionEn is empty while
			// description and descriptionLt hold the same local-language name. Every POIPlace in
			// this method sets _placeObjectId to -1.
			v20.monsterAtPlace = new POIPlace { lat = 54.685858823242, lon = 25.286972758689, type = POIType.PlaceOfWorship, description = "Šv. Stanislovo ir Šv. Vladislovo Arkikatedra Bazilika", descriptionEn = string.Empty, descriptionLt = "Šv. Stanislovo ir Šv. Vladislovo Arkikatedra Bazilika", _placeObjectId = -1 };

			v20.rewardCurrency1 = 50;
			v20.icon = "worldDefender";
			v20.caption = string.Empty;
			// The cast succeeds because the object assigned just above is a POIPlace. Reusing this
			// line after assigning a different place type would throw InvalidCastException, and a
			// null monsterAtPlace would throw NullReferenceException.
			v20.description = string.Format ("Defeat a monster near {0}.", ((POIPlace)v20.monsterAtPlace).description);
			t50.allChallenges.Add(v20);


			ChallengeDefeatMonsterAtPOI v1 = new ChallengeDefeatMonsterAtPOI();
			v1.id = 0;
			v1.sortingOrder = 5;
			v1.maxCompletionCount = 0;
			v1.requiredLvl = 0;
			v1.requiredFeatures.Add(DeviceFeatures.AR);
			v1.userMonsterId = null;
			v1.targetCount = 1;

			v1.monsterAtPlace = new POIPlace { lat = 54.685278, lon = 25.288333, type = POIType.Monument, description = "Grand Duke Gediminas monument", descriptionEn = "Grand Duke Gediminas monument", descriptionLt = "Gedimino paminklas", _placeObjectId = -1 };

			v1.rewardCurrency1 = 50;
			v1.icon = "worldDefender";
			v1.caption = string.Empty;
			v1.description = string.Format ("Defeat a monster near {0}.", ((POIPlace)v1.monsterAtPlace).description);
			// Steps are added in the order written, so this list's order follows the sequence of
			// Add calls. Nothing here sorts them by coordinates.
			t50.allChallenges.Add(v1);


			ChallengeDefeatMonsterAtPOI v2 = new ChallengeDefeatMonsterAtPOI();
			v2.id = 0;
			v2.sortingOrder = 5;
			v2.maxCompletionCount = 0;
			v2.requiredLvl = 0;
			v2.requiredFeatures.Add(DeviceFeatures.AR);
			v2.userMonsterId = null;
			v2.targetCount = 1;

			v2.monsterAtPlace = new POIPlace { lat = 54.68667, lon = 25.29069, type = POIType.Castle, description = "Tower of Gediminas", descriptionEn = "Tower of Gediminas", descriptionLt = "Gedimino pilies bokštas", _placeObjectId = -1 };

			v2.rewardCurrency1 = 50;
			v2.icon = "worldDefender";
			v2.caption = string.Empty;
			v2.description = string.Format ("Defeat a monster near {0}.", ((POIPlace)v2.monsterAtPlace).description);
			t50.allChallenges.Add(v2);


			ChallengeDefeatMonsterAtPOI v3 = new ChallengeDefeatMonsterAtPOI();
			v3.id = 0;
			v3.sortingOrder = 5;
			v3.maxCompletionCount = 0;
			v3.requiredLvl = 0;
			v3.requiredFeatures.Add(DeviceFeatures.AR);
			v3.userMonsterId = null;
			v3.targetCount = 1;

			v3.monsterAtPlace = new POIPlace { lat = 54.683425, lon = 25.286092, type = POIType.House, description = "Presidential Palace", descriptionEn = "Presidential Palace", descriptionLt = "Prezidentūra", _placeObjectId = -1 };

			v3.rewardCurrency1 = 50;
			v3.icon = "worldDefender";
			v3.caption = string.Empty;
			v3.description = string.Format ("Defeat a monster near {0}.", ((POIPlace)v3.monsterAtPlace).description);
			t50.allChallenges.Add(v3);


			ChallengeDefeatMonsterAtPOI v4 = new ChallengeDefeatMonsterAtPOI();
			v4.id = 0;
			v4.sortingOrder = 5;
			v4.maxCompletionCount = 0;
			v4.requiredLvl = 0;
			v4.requiredFeatures.Add(DeviceFeatures.AR);
			v4.userMonsterId = null;
			v4.targetCount = 1;

			v4.monsterAtPlace = new POIPlace { lat = 54.683017, lon = 25.287643, type = POIType.House, description = "Vilnius University", descriptionEn = "Vilnius University", descriptionLt = "Vilniaus universitetas", _placeObjectId = -1 };

			v4.rewardCurrency1 = 50;
			v4.icon = "worldDefender";
			v4.caption = string.Empty;
			v4.description = string.Format ("Defeat a monster near {0}.", ((POIPlace)v4.monsterAtPlace).description);
			t50.allChallenges.Add(v4);



			ChallengeDefeatMonsterAtPOI v5 = new ChallengeDefeatMonsterAtPOI();
			v5.id = 0;
			v5.sortingOrder = 5;
			v5.maxCompletionCount = 0;
			v5.requiredLvl = 0;
			v5.requiredFeatures.Add(DeviceFeatures.AR);
			v5.userMonsterId = null;
			v5.targetCount = 1;

			v5.monsterAtPlace = new POIPlace { lat = 54.68318, lon = 25.29297, type = POIType.PlaceOfWorship, description = "St. Anne Church", descriptionEn = "St. Anne Church", descriptionLt = "Šv. Onos bažnyčia", _placeObjectId = -1 };

			v5.rewardCurrency1 = 50;
			v5.icon = "worldDefender";
			v5.caption = string.Empty;
			v5.description = string.Format ("Defeat a monster near {0}.", ((POIPlace)v5.monsterAtPlace).description);
			t50.allChallenges.Add(v5);



			ChallengeDefeatMonsterAtPOI v6 = new ChallengeDefeatMonsterAtPOI();
			v6.id = 0;
			v6.sortingOrder = 5;
			v6.maxCompletionCount = 0;
			v6.requiredLvl = 0;
			v6.requiredFeatures.Add(DeviceFeatures.AR);
			v6.userMonsterId = null;
			v6.targetCount = 1;

			v6.monsterAtPlace = new POIPlace { lat = 54.678435219242, lon = 25.287094580984, type = POIType.TownHall, description = "Vilnius town hall", descriptionEn = "Vilnius town hall", descriptionLt = "Vilniaus rotušė", _placeObjectId = -1 };

			v6.rewardCurrency1 = 50;
			v6.icon = "worldDefender";
			v6.caption = string.Empty;
			v6.description = string.Format ("Defeat a monster near {0}.", ((POIPlace)v6.monsterAtPlace).description);
			t50.allChallenges.Add(v6);



			ChallengeDefeatMonsterAtPOI v7 = new ChallengeDefeatMonsterAtPOI();
			v7.id = 0;
			v7.sortingOrder = 5;
			v7.maxCompletionCount = 0;
			v7.requiredLvl = 0;
			v7.requiredFeatures.Add(DeviceFeatures.AR);
			v7.userMonsterId = null;
			v7.targetCount = 1;

			v7.monsterAtPlace = new POIPlace { lat = 54.67768, lon = 25.28847, type = POIType.PlaceOfWorship, description = "St. Casimir Church", descriptionEn = "St. Casimir Church", descriptionLt = "Šv. Kazimiero bažnyčia", _placeObjectId = -1 };

			v7.rewardCurrency1 = 50;
			v7.icon = "worldDefender";
			v7.caption = string.Empty;
			v7.description = string.Format ("Defeat a monster near {0}.", ((POIPlace)v7.monsterAtPlace).description);
			t50.allChallenges.Add(v7);




			ChallengeDefeatMonsterAtPOI v8 = new ChallengeDefeatMonsterAtPOI();
			v8.id = 0;
			v8.sortingOrder = 5;
			v8.maxCompletionCount = 0;
			v8.requiredLvl = 0;
			v8.requiredFeatures.Add(DeviceFeatures.AR);
			v8.userMonsterId = null;
			v8.targetCount = 1;

			v8.monsterAtPlace = new POIPlace { lat = 54.67554, lon = 25.29061, type = POIType.PlaceOfWorship, description = "Šv. Dvasios cerkvė", descriptionEn = string.Empty, descriptionLt = "Šv. Dvasios cerkvė", _placeObjectId = -1 };

			v8.rewardCurrency1 = 50;
			v8.icon = "worldDefender";
			v8.caption = string.Empty;
			v8.description = string.Format ("Defeat a monster near {0}.", ((POIPlace)v8.monsterAtPlace).description);
			t50.allChallenges.Add(v8);




			ChallengeDefeatMonsterAtPOI v9 = new ChallengeDefeatMonsterAtPOI();
			v9.id = 0;
			v9.sortingOrder = 5;
			v9.maxCompletionCount = 0;
			v9.requiredLvl = 0;
			v9.requiredFeatures.Add(DeviceFeatures.AR);
			v9.userMonsterId = null;
			v9.targetCount = 1;

			v9.monsterAtPlace = new POIPlace { lat = 54.675141, lon = 25.289384, type = POIType.PlaceOfWorship, description = "St. Theresa Church", descriptionEn = "St. Theresa Church", descriptionLt = "Šv. Teresės bažnyčia", _placeObjectId = -1 };

			v9.rewardCurrency1 = 50;
			v9.icon = "worldDefender";
			v9.caption = string.Empty;
			v9.description = string.Format ("Defeat a monster near {0}.", ((POIPlace)v9.monsterAtPlace).description);
			t50.allChallenges.Add(v9);



			ChallengeDefeatMonsterAtPOI v10 = new ChallengeDefeatMonsterAtPOI();
			v10.id = 0;
			v10.sortingOrder = 5;
			v10.maxCompletionCount = 0;
			v10.requiredLvl = 0;
			v10.requiredFeatures.Add(DeviceFeatures.AR);
			v10.userMonsterId = null;
			v10.targetCount = 1;

			v10.monsterAtPlace = new POIPlace { lat = 54.67422, lon = 25.28949, type = POIType.Gates, description = "Gates of Dawn", descriptionEn = "Gates of Dawn", descriptionLt = "Aušros vartai", _placeObjectId = -1 };

			// The last step of each location chain pays 100 instead of 50. This chain has 11
			// steps, so it pays 10 × 50 + 100 = 600 in total.
			v10.rewardCurrency1 = 100;
			v10.icon = "worldDefender";
			v10.caption = string.Empty;
			v10.description = string.Format ("Defeat a monster near {0}.", ((POIPlace)v10.monsterAtPlace).description);
			t50.allChallenges.Add(v10);










			// A second chain with the same centre and 8 km radius as id 12. It assigns
			// generateAtDistanceInKm before placeName, and that order does not matter as long as
			// both come before the caption is formatted.
			ChallengeChainEnterArea t51 = new ChallengeChainEnterArea();
			t51.id = 13;
			t51.sortingOrder = 5;
			t51.maxCompletionCount = 1;
			t51.requiredLvl = 0;
			t51.requiredFeatures.Add(DeviceFeatures.AR);
			t51.generateAtPlace = new Place(25.286469, 54.685406);
			t51.generateAtDistanceInKm = 8;
			t51.placeName = "Vilnius";
			t51.canCancel = true;
			t51.icon = "worldDefender";
			// With the same placeName, this caption reads "Sculptures of Vilnius", which keeps it
			// distinct from id 12's "Vilnius Sightseeing".
			t51.caption = string.Format ("Sculptures of {0}", t51.placeName);
			t51.description = "City exploration";
			allChallenges.Add (t51);

			ChallengeDefeatMonsterAtPOI b1 = new ChallengeDefeatMonsterAtPOI();
			b1.id = 0;
			b1.sortingOrder = 5;
			b1.maxCompletionCount = 0;
			b1.requiredLvl = 0;
			b1.requiredFeatures.Add(DeviceFeatures.AR);
			b1.userMonsterId = null;
			b1.targetCount = 1;


			// The escaped \" characters are part of the description value, so the generated text
			// reads Defeat a monster near Sculpture "Three Muses".
			b1.monsterAtPlace = new POIPlace { lat = 54.686296, lon = 25.284008, type = POIType.Sculpture, description = "Sculpture \"Three Muses\"", descriptionEn = "Sculpture \"Three Muses\"", descriptionLt = "Skulptūra „Trys mūzos“", _placeObjectId = -1 };
			b1.rewardCurrency1 = 50;
			b1.icon = "worldDefender";
			b1.caption = string.Empty;
			b1.description = string.Format ("Defeat a monster near {0}.", ((POIPlace)b1.monsterAtPlace).description);
			t51.allChallenges.Add(b1);


			ChallengeDefeatMonsterAtPOI b2 = new ChallengeDefeatMonsterAtPOI();
			b2.id = 0;
			b2.sortingOrder = 5;
			b2.maxCompletionCount = 0;
			b2.requiredLvl = 0;
			b2.requiredFeatures.Add(DeviceFeatures.AR);
			b2.userMonsterId = null;
			b2.targetCount = 1;


			b2.monsterAtPlace = new POIPlace { lat = 54.683056, lon = 25.275833, type = POIType.Monument, description = "Frank Zappa Memorial", descriptionEn = "Frank Zappa Memorial", descriptionLt = "Frenko Zapos memorialas", _placeObjectId = -1 };

			b2.rewardCurrency1 = 50;
			b2.icon = "worldDefender";
			b2.caption = string.Empty;
			b2.description = string.Format ("Defeat a monster near {0}.", ((POIPlace)b2.monsterAtPlace).description);
			t51.allChallenges.Add(b2);


			ChallengeDefeatMonsterAtPOI b3 = new ChallengeDefeatMonsterAtPOI();
			b3.id = 0;
			b3.sortingOrder = 5;
			b3.maxCompletionCount = 0;
			b3.requiredLvl = 0;
			b3.requiredFeatures.Add(DeviceFeatures.AR);
			b3.userMonsterId = null;
			b3.targetCount = 1;

			b3.monsterAtPlace = new POIPlace { lat = 54.680695, lon = 25.272933, type = POIType.Monument, description = "Monument to Romain Gary", descriptionEn = "Monument to Romain Gary", descriptionLt = "Paminklas Romain Gary", _placeObjectId = -1 };

			b3.rewardCurrency1 = 50;
			b3.icon = "worldDefender";
			b3.caption = string.Empty;
			b3.description = string.Format ("Defeat a monster near {0}.", ((POIPlace)b3.monsterAtPlace).description);
			t51.allChallenges.Add(b3);



			ChallengeDefeatMonsterAtPOI b4 = new ChallengeDefeatMonsterAtPOI();
			b4.id = 0;
			b4.sortingOrder = 5;
			b4.maxCompletionCount = 0;
			b4.requiredLvl = 0;
			b4.requiredFeatures.Add(DeviceFeatures.AR);
			b4.userMonsterId = null;
			b4.targetCount = 1;


			b4.monsterAtPlace = new POIPlace { lat = 54.675488, lon = 25.282948, type = POIType.Sculpture, description = "Sculpture \"Easter Egg\"", descriptionEn = "Sculpture \"Easter Egg\"", descriptionLt = "Skulptūra „Margutis“", _placeObjectId = -1 };

			b4.rewardCurrency1 = 50;
			b4.icon = "worldDefender";
			b4.caption = string.Empty;
			b4.description = string.Format ("Defeat a monster near {0}.", ((POIPlace)b4.monsterAtPlace).description);
			t51.allChallenges.Add(b4);



			ChallengeDefeatMonsterAtPOI b5 = new ChallengeDefeatMonsterAtPOI();
			b5.id = 0;
			b5.sortingOrder = 5;
			b5.maxCompletionCount = 0;
			b5.requiredLvl = 0;
			b5.requiredFeatures.Add(DeviceFeatures.AR);
			b5.userMonsterId = null;
			b5.targetCount = 1;


			b5.monsterAtPlace = new POIPlace { lat = 54.677222, lon = 25.284167, type = POIType.Monument, description = "Monument to Zemach Shabad", descriptionEn = "Monument to Zemach Shabad", descriptionLt = "Cemacho Šabado paminklas", _placeObjectId = -1 };

			b5.rewardCurrency1 = 50;
			b5.icon = "worldDefender";
			b5.caption = string.Empty;
			b5.description = string.Format ("Defeat a monster near {0}.", ((POIPlace)b5.monsterAtPlace).description);
			t51.allChallenges.Add(b5);


			ChallengeDefeatMonsterAtPOI b6 = new ChallengeDefeatMonsterAtPOI();
			b6.id = 0;
			b6.sortingOrder = 5;
			b6.maxCompletionCount = 0;
			b6.requiredLvl = 0;
			b6.requiredFeatures.Add(DeviceFeatures.AR);
			b6.userMonsterId = null;
			b6.targetCount = 1;


			b6.monsterAtPlace = new POIPlace { lat = 54.679419, lon = 25.286691, type = POIType.Sculpture, description = "Sculpture \"Annalist\"", descriptionEn = "Sculpture \"Annalist\"", descriptionLt = "Skulptūra „Metraštininkas\"", _placeObjectId = -1 };

			b6.rewardCurrency1 = 50;
			b6.icon = "worldDefender";
			b6.caption = string.Empty;
			b6.description = string.Format ("Defeat a monster near {0}.", ((POIPlace)b6.monsterAtPlace).description);
			t51.allChallenges.Add(b6);



			ChallengeDefeatMonsterAtPOI b7 = new ChallengeDefeatMonsterAtPOI();
			b7.id = 0;
			b7.sortingOrder = 5;
			b7.maxCompletionCount = 0;
			b7.requiredLvl = 0;
			b7.requiredFeatures.Add(DeviceFeatures.AR);
			b7.userMonsterId = null;
			b7.targetCount = 1;

			b7.monsterAtPlace = new POIPlace { lat = 54.682263, lon = 25.290472, type = POIType.Street, description = "Literatai street", descriptionEn = "Literatai street", descriptionLt = "Literatų gatvė", _placeObjectId = -1 };

			b7.rewardCurrency1 = 50;
			b7.icon = "worldDefender";
			b7.caption = string.Empty;
			b7.description = string.Format ("Defeat a monster near {0}.", ((POIPlace)b7.monsterAtPlace).description);
			t51.allChallenges.Add(b7);



			ChallengeDefeatMonsterAtPOI b8 = new ChallengeDefeatMonsterAtPOI();
			b8.id = 0;
			b8.sortingOrder = 5;
			b8.maxCompletionCount = 0;
			b8.requiredLvl = 0;
			b8.requiredFeatures.Add(DeviceFeatures.AR);
			b8.userMonsterId = null;
			b8.targetCount = 1;

			// descriptionEn is empty here as well. Because the text is built from description, the
			// player sees the local-language name.
			b8.monsterAtPlace = new POIPlace { lat = 54.680479771365, lon = 25.292556007762, type = POIType.Bridge, description = "Užupio tiltas", descriptionEn = string.Empty, descriptionLt = "Užupio tiltas", _placeObjectId = -1 };

			b8.rewardCurrency1 = 50;
			b8.icon = "worldDefender";
			b8.caption = string.Empty;
			b8.description = string.Format ("Defeat a monster near {0}.", ((POIPlace)b8.monsterAtPlace).description);
			t51.allChallenges.Add(b8);



			ChallengeDefeatMonsterAtPOI b9 = new ChallengeDefeatMonsterAtPOI();
			b9.id = 0;
			b9.sortingOrder = 5;
			b9.maxCompletionCount = 0;
			b9.requiredLvl = 0;
			b9.requiredFeatures.Add(DeviceFeatures.AR);
			b9.userMonsterId = null;
			b9.targetCount = 1;


			b9.monsterAtPlace = new POIPlace { lat = 54.680556, lon = 25.295278, type = POIType.Sculpture, description = "Angel sculpture", descriptionEn = "Angel sculpture", descriptionLt = "Angelo skulptūra", _placeObjectId = -1 };

			b9.rewardCurrency1 = 50;
			b9.icon = "worldDefender";
			b9.caption = string.Empty;
			b9.description = string.Format ("Defeat a monster near {0}.", ((POIPlace)b9.monsterAtPlace).description);
			t51.allChallenges.Add(b9);


			ChallengeDefeatMonsterAtPOI b10 = new ChallengeDefeatMonsterAtPOI();
			b10.id = 0;
			b10.sortingOrder = 5;
			b10.maxCompletionCount = 0;
			b10.requiredLvl = 0;
			b10.requiredFeatures.Add(DeviceFeatures.AR);
			b10.userMonsterId = null;
			b10.targetCount = 1;

			b10.monsterAtPlace = new POIPlace { lat = 54.686667, lon = 25.297500, type = POIType.Monument, description = "Monument \"Three Crosses\"", descriptionEn = "Monument \"Three Crosses\"", descriptionLt = "Trijų Kryžių paminklas", _placeObjectId = -1 };

			// The last step of this chain pays 100. Its 10 steps total 9 × 50 + 100 = 550.
			b10.rewardCurrency1 = 100;
			b10.icon = "worldDefender";
			b10.caption = string.Empty;
			b10.description = string.Format ("Defeat a monster near {0}.", ((POIPlace)b10.monsterAtPlace).description);
			t51.allChallenges.Add(b10);








			// Third location chain, with its own centre and a 7 km radius. Its caption pattern
			// "Explore {0}" is shared with the fourth chain.
			ChallengeChainEnterArea tt1 = new ChallengeChainEnterArea();
			tt1.id = 14;
			tt1.sortingOrder = 5;
			tt1.maxCompletionCount = 1;
			tt1.requiredLvl = 0;
			tt1.requiredFeatures.Add(DeviceFeatures.AR);
			// The same argument order as the other Place values: the first number matches the lon
			// of its steps (about 23.9) and the second their lat (about 54.9).
			tt1.generateAtPlace = new Place(23.924647, 54.892151);
			tt1.generateAtDistanceInKm = 7;
			tt1.placeName = "Kaunas";
			tt1.canCancel = true;
			tt1.icon = "worldDefender";
			tt1.caption = string.Format ("Explore {0}", tt1.placeName);
			tt1.description = "City exploration";
			allChallenges.Add (tt1);




			ChallengeDefeatMonsterAtPOI d1 = new ChallengeDefeatMonsterAtPOI();
			d1.id = 0;
			d1.sortingOrder = 5;
			d1.maxCompletionCount = 0;
			d1.requiredLvl = 0;
			d1.requiredFeatures.Add(DeviceFeatures.AR);
			d1.userMonsterId = null;
			d1.targetCount = 1;

			d1.monsterAtPlace = new POIPlace { lat = 54.89701, lon = 23.92136, type = POIType.PlaceOfWorship, description = "St. Michael the Archangel church", descriptionEn = "St. Michael the Archangel church", descriptionLt = "Šv. Mykolo Arkangelo (Įgulos) bažnyčia", _placeObjectId = -1 };

			d1.rewardCurrency1 = 50;
			d1.icon = "worldDefender";
			d1.caption = string.Empty;
			d1.description = string.Format ("Defeat a monster near {0}.", ((POIPlace)d1.monsterAtPlace).description);
			tt1.allChallenges.Add(d1);



			ChallengeDefeatMonsterAtPOI d2 = new ChallengeDefeatMonsterAtPOI();
			d2.id = 0;
			d2.sortingOrder = 5;
			d2.maxCompletionCount = 0;
			d2.requiredLvl = 0;
			d2.requiredFeatures.Add(DeviceFeatures.AR);
			d2.userMonsterId = null;
			d2.targetCount = 1;

			d2.monsterAtPlace = new POIPlace { lat = 54.89794, lon = 23.90598, type = POIType.Monument, description = "Monument to Vytautas of Grand dutchy of Lithuania", descriptionEn = "Monument to Vytautas of Grand dutchy of Lithuania", descriptionLt = "LDK Vytauto paminklas", _placeObjectId = -1 };

			d2.rewardCurrency1 = 50;
			d2.icon = "worldDefender";
			d2.caption = string.Empty;
			d2.description = string.Format ("Defeat a monster near {0}.", ((POIPlace)d2.monsterAtPlace).description);
			tt1.allChallenges.Add(d2);




			ChallengeDefeatMonsterAtPOI d3 = new ChallengeDefeatMonsterAtPOI();
			d3.id = 0;
			d3.sortingOrder = 5;
			d3.maxCompletionCount = 0;
			d3.requiredLvl = 0;
			d3.requiredFeatures.Add(DeviceFeatures.AR);
			d3.userMonsterId = null;
			d3.targetCount = 1;

			d3.monsterAtPlace = new POIPlace { lat = 54.8974, lon = 23.90122, type = POIType.PlaceOfWorship, description = "St. Gertrude church", descriptionEn = "St. Gertrude church", descriptionLt = "Šv. Gertrūdos bažnyčia", _placeObjectId = -1 };

			d3.rewardCurrency1 = 50;
			d3.icon = "worldDefender";
			d3.caption = string.Empty;
			d3.description = string.Format ("Defeat a monster near {0}.", ((POIPlace)d3.monsterAtPlace).description);
			tt1.allChallenges.Add(d3);



			ChallengeDefeatMonsterAtPOI d4 = new ChallengeDefeatMonsterAtPOI();
			d4.id = 0;
			d4.sortingOrder = 5;
			d4.maxCompletionCount = 0;
			d4.requiredLvl = 0;
			d4.requiredFeatures.Add(DeviceFeatures.AR);
			d4.userMonsterId = null;
			d4.targetCount = 1;

			d4.monsterAtPlace = new POIPlace { lat = 54.89922, lon = 23.89347, type = POIType.PlaceOfWorship, description = "St. Mikolaj Church", descriptionEn = "St. Mikolaj Church", descriptionLt = "Šv. Mikalojaus bažnycia", _placeObjectId = -1 };

			d4.rewardCurrency1 = 50;
			d4.icon = "worldDefender";
			d4.caption = string.Empty;
			d4.description = string.Format ("Defeat a monster near {0}.", ((POIPlace)d4.monsterAtPlace).description);
			tt1.allChallenges.Add(d4);


			ChallengeDefeatMonsterAtPOI d5 = new ChallengeDefeatMonsterAtPOI();
			d5.id = 0;
			d5.sortingOrder = 5;
			d5.maxCompletionCount = 0;
			d5.requiredLvl = 0;
			d5.requiredFeatures.Add(DeviceFeatures.AR);
			d5.userMonsterId = null;
			d5.targetCount = 1;

			d5.monsterAtPlace = new POIPlace { lat = 54.89548, lon = 23.88616, type = POIType.Sculpture, description = "Sculpture \"Perkunas\"", descriptionEn = "Sculpture \"Perkunas\"", descriptionLt = "Skulptūra Perkūnas", _placeObjectId = -1 };

			d5.rewardCurrency1 = 50;
			d5.icon = "worldDefender";
			d5.caption = string.Empty;
			d5.description = string.Format ("Defeat a monster near {0}.", ((POIPlace)d5.monsterAtPlace).description);
			tt1.allChallenges.Add(d5);


			ChallengeDefeatMonsterAtPOI d6 = new ChallengeDefeatMonsterAtPOI();
			d6.id = 0;
			d6.sortingOrder = 5;
			d6.maxCompletionCount = 0;
			d6.requiredLvl = 0;
			d6.requiredFeatures.Add(DeviceFeatures.AR);
			d6.userMonsterId = null;
			d6.targetCount = 1;

			d6.monsterAtPlace = new POIPlace { lat = 54.897185, lon = 23.886096, type = POIType.TownHall, description = "Kaunas town hall", descriptionEn = "Kaunas town hall", descriptionLt = "Kauno rotušė", _placeObjectId = -1 };

			d6.rewardCurrency1 = 50;
			d6.icon = "worldDefender";
			d6.caption = string.Empty;
			d6.description = string.Format ("Defeat a monster near {0}.", ((POIPlace)d6.monsterAtPlace).description);
			tt1.allChallenges.Add(d6);




			ChallengeDefeatMonsterAtPOI d7 = new ChallengeDefeatMonsterAtPOI();
			d7.id = 0;
			d7.sortingOrder = 5;
			d7.maxCompletionCount = 0;
			d7.requiredLvl = 0;
			d7.requiredFeatures.Add(DeviceFeatures.AR);
			d7.userMonsterId = null;
			d7.targetCount = 1;

			d7.monsterAtPlace = new POIPlace { lat = 54.898772, lon = 23.885173, type = POIType.Castle, description = "Castle of Kaunas", descriptionEn = "Castle of Kaunas", descriptionLt = "Kauno pilis", _placeObjectId = -1 };

			// The last of this chain's 7 steps pays 100, so the chain totals 6 × 50 + 100 = 400.
			d7.rewardCurrency1 = 100;
			d7.icon = "worldDefender";
			d7.caption = string.Empty;
			d7.description = string.Format ("Defeat a monster near {0}.", ((POIPlace)d7.monsterAtPlace).description);
			tt1.allChallenges.Add(d7);




			// Fourth location chain, with the smallest radius of the four (6 km).
			ChallengeChainEnterArea tt2 = new ChallengeChainEnterArea();
			tt2.id = 15;
			tt2.sortingOrder = 5;
			tt2.maxCompletionCount = 1;
			tt2.requiredLvl = 0;
			tt2.requiredFeatures.Add(DeviceFeatures.AR);
			tt2.generateAtPlace = new Place(21.154946, 55.704432);
			tt2.generateAtDistanceInKm = 6;
			// placeName contains a non-ASCII letter, and it flows unchanged into the caption
			// "Explore Klaipėda".
			tt2.placeName = "Klaipėda";
			tt2.canCancel = true;
			tt2.icon = "worldDefender";
			tt2.caption = string.Format ("Explore {0}", tt2.placeName);
			tt2.description = "City exploration";
			allChallenges.Add (tt2);


			ChallengeDefeatMonsterAtPOI e1 = new ChallengeDefeatMonsterAtPOI();
			e1.id = 0;
			e1.sortingOrder = 5;
			e1.maxCompletionCount = 0;
			e1.requiredLvl = 0;
			e1.requiredFeatures.Add(DeviceFeatures.AR);
			e1.userMonsterId = null;
			e1.targetCount = 1;

			// Steps in this chain follow the same template as the other location chains. Only the
			// place, its type and its names change from step to step.
			e1.monsterAtPlace = new POIPlace { lat = 55.720833, lon = 21.136667, type = POIType.Monument, description = "Memorial locomotive", descriptionEn = "Memorial locomotive", descriptionLt = "Garvežys-paminklas", _placeObjectId = -1 };

			e1.rewardCurrency1 = 50;
			e1.icon = "worldDefender";
			e1.caption = string.Empty;
			e1.description = string.Format ("Defeat a monster near {0}.", ((POIPlace)e1.monsterAtPlace).description);
			tt2.allChallenges.Add(e1);


			ChallengeDefeatMonsterAtPOI e2 = new ChallengeDefeatMonsterAtPOI();
			e2.id = 0;
			e2.sortingOrder = 5;
			e2.maxCompletionCount = 0;
			e2.requiredLvl = 0;
			e2.requiredFeatures.Add(DeviceFeatures.AR);
			e2.userMonsterId = null;
			e2.targetCount = 1;

			e2.monsterAtPlace = new POIPlace { lat = 55.7207, lon = 21.135191, type = POIType.Sculpture, description = "Monument \"A Farewell\"", descriptionEn = "Monument \"A Farewell\"", descriptionLt = "Skulptūra „Atsisveikinimas“", _placeObjectId = -1 };

			e2.rewardCurrency1 = 50;
			e2.icon = "worldDefender";
			e2.caption = string.Empty;
			e2.description = string.Format ("Defeat a monster near {0}.", ((POIPlace)e2.monsterAtPlace).description);
			tt2.allChallenges.Add(e2);


			ChallengeDefeatMonsterAtPOI e3 = new ChallengeDefeatMonsterAtPOI();
			e3.id = 0;
			e3.sortingOrder = 5;
			e3.maxCompletionCount = 0;
			e3.requiredLvl = 0;
			e3.requiredFeatures.Add(DeviceFeatures.AR);
			e3.userMonsterId = null;
			e3.targetCount = 1;

			e3.monsterAtPlace = new POIPlace { lat = 55.716944, lon = 21.128333, type = POIType.Monument, description = "Monument to Herkus Monte", descriptionEn = "Monument to Herkus Monte", descriptionLt = "Paminklas H. Mantui", _placeObjectId = -1 };

			e3.rewardCurrency1 = 50;
			e3.icon = "worldDefender";
			e3.caption = string.Empty;
			e3.description = string.Format ("Defeat a monster near {0}.", ((POIPlace)e3.monsterAtPlace).description);
			tt2.allChallenges.Add(e3);




			ChallengeDefeatMonsterAtPOI e4 = new ChallengeDefeatMonsterAtPOI();
			e4.id = 0;
			e4.sortingOrder = 5;
			e4.maxCompletionCount = 0;
			e4.requiredLvl = 0;
			e4.requiredFeatures.Add(DeviceFeatures.AR);
			e4.userMonsterId = null;
			e4.targetCount = 1;

			e4.monsterAtPlace = new POIPlace { lat = 55.710556, lon = 21.133333, type = POIType.Monument, description = "Arch, Monument to the United Lithuania", descriptionEn = "Arch, Monument to the United Lithuania", descriptionLt = "Arka – paminklas vieningai Lietuvai", _placeObjectId = -1 };

			e4.rewardCurrency1 = 50;
			e4.icon = "worldDefender";
			e4.caption = string.Empty;
			e4.description = string.Format ("Defeat a monster near {0}.", ((POIPlace)e4.monsterAtPlace).description);
			tt2.allChallenges.Add(e4);


			ChallengeDefeatMonsterAtPOI e5 = new ChallengeDefeatMonsterAtPOI();
			e5.id = 0;
			e5.sortingOrder = 5;
			e5.maxCompletionCount = 0;
			e5.requiredLvl = 0;
			e5.requiredFeatures.Add(DeviceFeatures.AR);
			e5.userMonsterId = null;
			e5.targetCount = 1;

			e5.monsterAtPlace = new POIPlace { lat = 55.70989, lon = 21.13151, type = POIType.Sculpture, description = "Statue \"Fisherman\"", descriptionEn = "Statue \"Fisherman\"", descriptionLt = "Skulptura „Žvejys“", _placeObjectId = -1 };

			e5.rewardCurrency1 = 50;
			e5.icon = "worldDefender";
			e5.caption = string.Empty;
			e5.description = string.Format ("Defeat a monster near {0}.", ((POIPlace)e5.monsterAtPlace).description);
			tt2.allChallenges.Add(e5);


			ChallengeDefeatMonsterAtPOI e6 = new ChallengeDefeatMonsterAtPOI();
			e6.id = 0;
			e6.sortingOrder = 5;
			e6.maxCompletionCount = 0;
			e6.requiredLvl = 0;
			e6.requiredFeatures.Add(DeviceFeatures.AR);
			e6.userMonsterId = null;
			e6.targetCount = 1;

			e6.monsterAtPlace = new POIPlace { lat = 55.70871, lon = 21.13333, type = POIType.Sculpture, description = "Sculpture \"Tower\"", descriptionEn = "Sculpture \"Tower\"", descriptionLt = "Skulptūra „Bokštas“", _placeObjectId = -1 };

			e6.rewardCurrency1 = 50;
			e6.icon = "worldDefender";
			e6.caption = string.Empty;
			e6.description = string.Format ("Defeat a monster near {0}.", ((POIPlace)e6.monsterAtPlace).description);
			tt2.allChallenges.Add(e6);



			ChallengeDefeatMonsterAtPOI e7 = new ChallengeDefeatMonsterAtPOI();
			e7.id = 0;
			e7.sortingOrder = 5;
			e7.maxCompletionCount = 0;
			e7.requiredLvl = 0;
			e7.requiredFeatures.Add(DeviceFeatures.AR);
			e7.userMonsterId = null;
			e7.targetCount = 1;

			e7.monsterAtPlace = new POIPlace { lat = 55.706667, lon = 21.140556, type = POIType.Sculpture, description = "Sculpture of Neringa", descriptionEn = "Sculpture of Neringa", descriptionLt = "Skulptūra „Neringa“", _placeObjectId = -1 };

			e7.rewardCurrency1 = 50;
			e7.icon = "worldDefender";
			e7.caption = string.Empty;
			e7.description = string.Format ("Defeat a monster near {0}.", ((POIPlace)e7.monsterAtPlace).description);
			tt2.allChallenges.Add(e7);


			ChallengeDefeatMonsterAtPOI e8 = new ChallengeDefeatMonsterAtPOI();
			e8.id = 0;
			e8.sortingOrder = 5;
			e8.maxCompletionCount = 0;
			e8.requiredLvl = 0;
			e8.requiredFeatures.Add(DeviceFeatures.AR);
			e8.userMonsterId = null;
			e8.targetCount = 1;

			e8.monsterAtPlace = new POIPlace { lat = 55.706638, lon = 21.126771, type = POIType.Sculpture, description = "Sculpture \"Black Ghost\"", descriptionEn = "Sculpture \"Black Ghost\"", descriptionLt = "Skulptūra „Juodasis vaiduoklis“", _placeObjectId = -1 };

			e8.rewardCurrency1 = 50;
			e8.icon = "worldDefender";
			e8.caption = string.Empty;
			e8.description = string.Format ("Defeat a monster near {0}.", ((POIPlace)e8.monsterAtPlace).description);
			tt2.allChallenges.Add(e8);



			ChallengeDefeatMonsterAtPOI e9 = new ChallengeDefeatMonsterAtPOI();
			e9.id = 0;
			e9.sortingOrder = 5;
			e9.maxCompletionCount = 0;
			e9.requiredLvl = 0;
			e9.requiredFeatures.Add(DeviceFeatures.AR);
			e9.userMonsterId = null;
			e9.targetCount = 1;


			e9.monsterAtPlace = new POIPlace { lat = 55.705847, lon = 21.129689, type = POIType.Castle, description = "Castle of Klaipėda", descriptionEn = "Castle of Klaipėda", descriptionLt = "Klaipėdos pilis", _placeObjectId = -1 };

			e9.rewardCurrency1 = 50;
			e9.icon = "worldDefender";
			e9.caption = string.Empty;
			e9.description = string.Format ("Defeat a monster near {0}.", ((POIPlace)e9.monsterAtPlace).description);
			tt2.allChallenges.Add(e9);



			ChallengeDefeatMonsterAtPOI e10 = new ChallengeDefeatMonsterAtPOI();
			e10.id = 0;
			e10.sortingOrder = 5;
			e10.maxCompletionCount = 0;
			e10.requiredLvl = 0;
			e10.requiredFeatures.Add(DeviceFeatures.AR);
			e10.userMonsterId = null;
			e10.targetCount = 1;

			e10.monsterAtPlace = new POIPlace { lat = 55.705278, lon = 21.121944, type = POIType.Sculpture, description = "\"Childhood Dream\" sculpture", descriptionEn = "\"Childhood Dream\" sculpture", descriptionLt = "Skulptūra „Vaikystės Svajonė“", _placeObjectId = -1 };

			// The last step pays 100, so this chain's 10 steps total 550, the same as id 13.
			e10.rewardCurrency1 = 100;
			e10.icon = "worldDefender";
			e10.caption = string.Empty;
			e10.description = string.Format ("Defeat a monster near {0}.", ((POIPlace)e10.monsterAtPlace).description);
			tt2.allChallenges.Add(e10);


			// allChallenges is passed by ref, so SerializeList may replace the local list. Nothing
			// reads the variable afterwards, so that cannot affect this method. The returned
			// string is the method's only output.
			return ChallengeBase.SerializeList(ref allChallenges);
		}
	}
}
