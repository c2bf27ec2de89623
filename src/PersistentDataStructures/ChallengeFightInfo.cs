/*
 * Collects the statistics of one fight for challenge tracking: turn count, start and end time, and
 * one ChallengePlayerActionInfo per player. Each player record holds ability cast counts, heal and
 * damage totals, critical hits, coins, bombs, life values and cookie use. The constructor creates
 * both player records, so player1Info and player2Info are set on every new instance. PrintAll
 * writes a debug dump of these values to the Unity console.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PersistentDataStructures {
	public class ChallengeFightInfo  {
		public class ChallengePlayerActionInfo {
			public int ability1CastAmount;
			public int ability2CastAmount;
			public int ability3CastAmount;
			
			public float healAmount_self;
			public float healAmount_enemy;
			public float damageDone_enemy;
			public float damageDone_self;
			public float maxDamageDoneInOneHit;

			public int criticalHitCount_enemy;
			public int criticalHitCount_self;

			public int coinsGenerated;
			public int coinsCollected;

			public int bombsGenerated;
			public int bombsCollected;

			public float lifeOnStart;
			public float maxLifeOnStart;
			public float lifeOnEnd;

			/// <summary>
			/// Created empty in the constructor, so entries can be added without a null check.
			/// </summary>
			public Dictionary<int, int> cookiesUsed;

			public ChallengePlayerActionInfo() {
				this.cookiesUsed = new Dictionary<int, int>();
			}
		}

		public int turnCount;
		public System.DateTime fightStartTime;
		public System.DateTime fightEndTime;
		public ChallengePlayerActionInfo player1Info;
		public ChallengePlayerActionInfo player2Info;
		
		public ChallengeFightInfo() { 
			this.player1Info = new ChallengePlayerActionInfo();
			this.player2Info = new ChallengePlayerActionInfo();
		}

		/// <summary>
		/// Logs the start and end times, both players' starting life, the turn count and player 1's
		/// counters. Player 2's counters beyond starting life are not printed, and neither player's
		/// cookiesUsed is printed.
		/// </summary>
		public void PrintAll() {
			Debug.Log("----------------PRINT ALL----------------------");
			Debug.Log("start time: " + fightStartTime);
			Debug.Log("end time: " + fightEndTime);
			Debug.Log("player 1 life on start: " + player1Info.lifeOnStart);
			Debug.Log("player 2 life on start: " + player2Info.lifeOnStart);
			Debug.Log("----------------NEW TURN----------------------");
			Debug.Log("turn number: " + turnCount);
			Debug.Log("1 cast amount: " + player1Info.ability1CastAmount);
			Debug.Log("2 cast amount: " + player1Info.ability2CastAmount);
			Debug.Log("3 cast amount: " + player1Info.ability3CastAmount);
			Debug.Log("heal self: " + player1Info.healAmount_self);
			Debug.Log("heal enemy: " + player1Info.healAmount_enemy);
			Debug.Log("damage enemy: " + player1Info.damageDone_enemy);
			Debug.Log("damage self: " + player1Info.damageDone_self);
			Debug.Log("max dmg in one hit: " + player1Info.maxDamageDoneInOneHit);
			Debug.Log("crit hit number self: " + player1Info.criticalHitCount_self);
			Debug.Log("crit hit number enemy: " + player1Info.criticalHitCount_enemy);
			Debug.Log("Coins generated: " + player1Info.coinsGenerated);
			Debug.Log("Coins collected: " + player1Info.coinsCollected);
			Debug.Log("Bombs generated: " + player1Info.bombsGenerated);
			Debug.Log("Bombs collected: " + player1Info.bombsCollected);
		}
	}
}
