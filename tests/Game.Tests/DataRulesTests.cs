/*
 * Tests, without the game harness, of the typed JSON helpers, the request hash, the tamper-checked
 * integer and the Jenkins one-at-a-time hash.
 */
using System.Collections.Generic;
using MemorySecurity;
using PersistentDataStructures;
using Xunit;

namespace Game.Tests
{
    public class DataRulesTests
    {
        [Fact]
        public void TypedListKeepsEachElementsOwnType()
        {
            var challenges = new List<ChallengeBase> { new ChallengeDefeatMonster { id = 7, chanceToGenerate = 30 }, new ChallengeChainHireMonster { id = 8 } };
            string json = SerializationHelper.SerializeList(ref challenges);

            List<ChallengeBase> loaded = null;
            SerializationHelper.DeserializeList(json, ref loaded);

            // Each element's concrete type must survive the round trip, not only the fields of
            // ChallengeBase.
            Assert.IsType<ChallengeDefeatMonster>(loaded[0]);
            Assert.Equal(30, ((ChallengeDefeatMonster)loaded[0]).chanceToGenerate);
            Assert.IsType<ChallengeChainHireMonster>(loaded[1]);
            Assert.Equal(8, loaded[1].id);
        }

        [Fact]
        public void TypedEnvelopeRebuildsTheDerivedTypeAndNullIsEmpty()
        {
            string json = SerializationHelper.SerializeObjectWithType<ChallengeBase>(new ChallengeDefeatMonster { id = 3 });
            Assert.IsType<ChallengeDefeatMonster>(SerializationHelper.DeserializeObjectWithType<ChallengeBase>(json));
            // Null serializes to the empty string, and the empty string reads back as null.
            Assert.Equal(string.Empty, SerializationHelper.SerializeObjectWithType<ChallengeBase>(null));
            Assert.Null(SerializationHelper.DeserializeObjectWithType<ChallengeBase>(string.Empty));
        }

        [Fact]
        public void RequestHashDetectsAChangedBodyOrTimestamp()
        {
            var request = new RequestResponse<string>("payload");
            Assert.True(request.IsHashValid());

            // The hash covers the body: changing theObject without rehashing fails the check.
            request.theObject = "other";
            Assert.False(request.IsHashValid());

            request.theObject = "payload";
            // Restoring the body is not enough once the timestamp moves, so the timestamp is
            // hashed too.
            request.timestamp++;
            Assert.False(request.IsHashValid());
        }

        [Fact]
        public void CheckedIntReturnsDefaultOnceMemoryIsTampered()
        {
            var coins = new CheckedInt((int)VariableType.CoinsCollected, 120);
            Assert.Equal(120, coins.Get());
            coins.Set(80);
            Assert.Equal(80, coins.Get());

            // Reflection writes the private _value directly, skipping Set, so the stored check no
            // longer matches and Get gives the default 0 instead of 9999.
            typeof(Checked<int>).GetField("_value", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(coins, 9999);
            Assert.Equal(0, coins.Get());
        }

        [Fact]
        public void JenkinsHashHashesUtf16BytesAndSpreadsNearbyInputs()
        {
            Assert.Equal(1442201244u, JenkinsOneAtATime.Hash("a"));
            Assert.NotEqual(JenkinsOneAtATime.Hash("121"), JenkinsOneAtATime.Hash("122"));
            // No input bytes leave the hash at 0, and the final shifts and additions on 0 keep it
            // 0.
            Assert.Equal(0u, JenkinsOneAtATime.Hash(""));
        }
    }
}
