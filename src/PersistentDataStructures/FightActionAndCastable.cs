/*
 * Pairs one fight action with the castable that produced it, the range value the user achieved,
 * and the player role that cast it, which defaults to Attacker.
 */
using UnityEngine;

namespace PersistentDataStructures {
	public class FightActionAndCastable  {
		
		public FightAction action;
		public ICastableInFight castable;
		public float userAchievedRange;
		public TPlayer castedWhenPlayerWas;
		
		public FightActionAndCastable(FightAction action, ICastableInFight castable, float userAchievedRange, TPlayer castedWhenPlayerWas = TPlayer.Attacker) {
			this.action = action;
			this.castable = castable;
			this.userAchievedRange = userAchievedRange;
			this.castedWhenPlayerWas = castedWhenPlayerWas;
		}

	}
}
