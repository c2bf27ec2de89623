/*
 * Records whether a challenge event changed progress and whether it completed the challenge.
 * Results from several challenges can be merged with OrOperationOnBothFieldsWith, so each flag
 * stays true once any merged result has set it.
 */
namespace PersistentDataStructures {
	[System.Serializable]
	public struct ChallengeEventResult {
		public bool wasUpdated;
		public bool wasCompleted;

		public ChallengeEventResult(bool wasUpdated, bool wasCompleted) {
			this.wasUpdated = wasUpdated;
			this.wasCompleted = wasCompleted;
		}

		public void OrOperationOnBothFieldsWith(ChallengeEventResult other) {
			this.wasUpdated = this.wasUpdated || other.wasUpdated;
			this.wasCompleted = this.wasCompleted || other.wasCompleted;
		}

		public override string ToString() {
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
			stringBuilder.Append('[');
			stringBuilder.Append(this.wasUpdated.ToString());
			stringBuilder.Append(", ");
			stringBuilder.Append(this.wasCompleted.ToString());
			stringBuilder.Append(']');

			return stringBuilder.ToString();
		}
	}
}
