/*
 * Accumulates pedometer steps toward a step target, for a challenge that can be activated at
 * random. UserTookSomeSteps adds each reported batch of steps to progress until the target is
 * reached.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace PersistentDataStructures
{
	public class ChallengeStepsWalked : ChallengeSingle, IActivateChallengeRandomly, IChallengeEventPedometerCheck
	{
		[ChallengeFieldID(41, false, 99, "")]
		[JsonProperty(PropertyName = "chanceToGenerate")]
		public int chanceToGenerate { get; set; }

		public ChallengeStepsWalked()
		{
		}

		public ChallengeEventResult UserTookSomeSteps(int newSteps)
		{
			ChallengeEventResult result = new ChallengeEventResult(false, false);
			if (!IsCompleted())
			{
				// Steps arrive in batches, so one call can jump past the target; for example,
				// 9,800 of 10,000 plus 500 is clamped to 10,000 and reported as complete. A batch
				// of 0 still marks the challenge as updated.
				progressCount += newSteps;
				result.wasUpdated = true;
				if (progressCount >= targetCount)
				{
					progressCount = targetCount;
					result.wasCompleted = true;
				}
			}
			return result;
		}
		/// <summary>
		/// These forward straight to the base challenge's fields.
		/// </summary>
		long IActivateChallengeRandomly.id { get { return id; } set { id = value; } }
		int IActivateChallengeRandomly.requiredLvl { get { return requiredLvl; } set { requiredLvl = value; } }
		long IActivateChallengeRandomly.maxCompletionCount { get { return maxCompletionCount; } set { maxCompletionCount = value; } }
		long IActivateChallengeRandomly.currentCompletionCount { get { return currentCompletionCount; } set { currentCompletionCount = value; } }
		HashSet<DeviceFeatures> IActivateChallengeRandomly.requiredFeatures { get { return requiredFeatures; } set { requiredFeatures = value; } }
	}
}
