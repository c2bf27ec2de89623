/*
 * Defines challenge records whose definition fields go through SerializationHelper, while
 * per-player progress is saved separately as compact JSON objects with short keys. Progress comes
 * in two modes. Active progress carries the newly-added flag, timestamp and dismissed flag, plus
 * the progress count, current index and nested sub-challenge progress in subclasses. Passive
 * progress carries only the completion count. Subclasses extend SerializeProgressInternal and
 * DeserializeProgressInternal by calling the base first and then handling their own keys. The
 * static helpers match a progress array to a challenge list by position or through a parallel id
 * array, and MergeSerializedProgress combines two saved progress objects key by key.
 */
namespace PersistentDataStructures {
	using UnityEngine;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.Reflection;
	using System.Text;
	using PersistentDataStructures;

	/// <summary>
	/// Abstract base holding the shared definition fields and progress state; subclasses decide
	/// what completion means and which leaf challenge is current.
	/// </summary>
	public abstract class ChallengeBase {
		/// <summary>
		/// Public field rather than a property; besides the JSON output it feeds analyticsName,
		/// analyticsNameWithSubchallenge and ToString.
		/// </summary>
		[JsonProperty(PropertyName = "caption_EN")]
		public string caption_EN = string.Empty;
		/// <summary>
		/// Cache for analyticsName; once filled it is reused, so later changes to id or caption_EN
		/// do not show in analyticsName.
		/// </summary>
		[JsonIgnore]
		protected string _analyticsName;

		/// <summary>
		/// Defaults for a new challenge: an empty feature set, no completions, marked newly added,
		/// not dismissed, not cancellable, and timestamped with the current UTC time in ticks.
		/// Deserialized progress can later overwrite the progress fields.
		/// </summary>
		public ChallengeBase() {
			requiredFeatures = new HashSet<DeviceFeatures>();
			currentCompletionCount = 0;
			newlyAdded = true;
			timestamp = DateTimeOffset.UtcNow.UtcTicks;
			dismissed = false;
			canCancel = false;
		}

		[JsonProperty(PropertyName = "id")]
		[ChallengeFieldID(1, false, 1)]
		public long id { get; set; }
		[JsonProperty(PropertyName = "maxCompletionCount")]
		[ChallengeFieldID(2, false, 100)]
		public long maxCompletionCount { get; set; }
		[JsonProperty(PropertyName = "sortingOrder")]
		[ChallengeFieldID(3, false, 101)]
		public int sortingOrder { get; set; }
		[JsonProperty(PropertyName = "caption")]
		[ChallengeFieldID(4, false, 3)]
		public string caption { get; set; }
		[JsonProperty(PropertyName = "description")]
		[ChallengeFieldID(6, false, 6)]
		public string description { get; set; }
		[JsonProperty(PropertyName = "icon")]
		[ChallengeFieldID(8, true, 4)]
		public string icon { get; set; }
		[JsonProperty(PropertyName = "requiredFeatures")]
		[ChallengeFieldID(9, false, 103)]
		public HashSet<DeviceFeatures> requiredFeatures { get; set; }
		[JsonProperty(PropertyName = "requiredLvl")]
		[ChallengeFieldID(10, false, 7)]
		public int requiredLvl { get; set; }
		[JsonProperty(PropertyName = "canCancel")]
		[ChallengeFieldID(11, false, 102)]
		public bool canCancel { get; set; }

		/// <summary>
		/// Built on first read from the id padded to at least four digits, an underscore, then
		/// caption_EN with every regex match replaced by an underscore, cut to 40 characters. For
		/// example, id 7 gives a name starting "0007_". An empty cached value counts as unset and
		/// is rebuilt.
		/// </summary>
		[JsonIgnore]
		[IgnoreProperty]
		public virtual string analyticsName {
			get {
				if (string.IsNullOrEmpty(_analyticsName)) {
					_analyticsName = string.Format("{0:D4}_{1}", id, CustomRegex.analyticsNameRegex.Replace(caption_EN, "_"));
					if (_analyticsName.Length > 40) {
						_analyticsName = _analyticsName.Substring(0, 40);
					}
				}
				return _analyticsName;
			}
		}

		/// <summary>
		/// Counts one more completion; it neither resets progress nor checks maxCompletionCount.
		/// </summary>
		public virtual void Complete() {
			currentCompletionCount++;
		}

		/// <summary>
		/// The four properties below are excluded from the definition JSON; they are saved and
		/// restored only through the progress methods.
		/// </summary>
		[JsonIgnore]
		public long currentCompletionCount { get; set; }
		[JsonIgnore]
		public bool newlyAdded { get; set; }
		[JsonIgnore]
		public long timestamp { get; set; }
		[JsonIgnore]
		public bool dismissed { get; set; }

		/// <summary>
		/// These two members define completion and the active leaf challenge for each subclass.
		/// </summary>
		public abstract bool IsCompleted();
		public abstract ChallengeSingle GetChallengeSingle();

		/// <summary>
		/// Active mode writes n (newly added), t (timestamp) and d (dismissed); passive mode writes
		/// only cc (completion count). Overrides call this first and then append their own keys
		/// inside the same open object, so they must not write start or end tokens themselves.
		/// </summary>
		protected virtual void SerializeProgressInternal(ref JsonTextWriter jsonWriter, ref JsonSerializer jsonSerializer, bool activeProgress) {
			if (activeProgress) {
				jsonWriter.WritePropertyName("n");
				jsonSerializer.Serialize(jsonWriter, newlyAdded);
				
				jsonWriter.WritePropertyName("t");
				jsonSerializer.Serialize(jsonWriter, timestamp);
				
				jsonWriter.WritePropertyName("d");
				jsonSerializer.Serialize(jsonWriter, dismissed);
			} else {
				jsonWriter.WritePropertyName("cc");
				jsonSerializer.Serialize(jsonWriter, currentCompletionCount);
			}
		}

		/// <summary>
		/// Each key is applied only when present and of the expected JSON type; otherwise the
		/// current value stays. Short keys are read first and the full property names afterwards,
		/// so if both appear the full name wins.
		/// </summary>
		protected virtual void DeserializeProgressInternal(ref JObject objectInfo) {
			JToken fieldValue;

			if (objectInfo.TryGetValue("n", out fieldValue) && fieldValue.Type == JTokenType.Boolean) {
				newlyAdded = (bool)fieldValue;
			}
			if (objectInfo.TryGetValue("t", out fieldValue) && fieldValue.Type == JTokenType.Integer) {
				timestamp = (long)fieldValue;
			}
			if (objectInfo.TryGetValue("d", out fieldValue) && fieldValue.Type == JTokenType.Boolean) {
				dismissed = (bool)fieldValue;
			}
			if (objectInfo.TryGetValue("cc", out fieldValue) && fieldValue.Type == JTokenType.Integer) {
				currentCompletionCount = (long)fieldValue;
			}


			if (objectInfo.TryGetValue("newlyAdded", out fieldValue) && fieldValue.Type == JTokenType.Boolean) {
				newlyAdded = (bool)fieldValue;
			}
			if (objectInfo.TryGetValue("timestamp", out fieldValue) && fieldValue.Type == JTokenType.Integer) {
				timestamp = (long)fieldValue;
			}
			if (objectInfo.TryGetValue("dismissed", out fieldValue) && fieldValue.Type == JTokenType.Boolean) {
				dismissed = (bool)fieldValue;
			}			
			if (objectInfo.TryGetValue("currentCompletionCount", out fieldValue) && fieldValue.Type == JTokenType.Integer) {
				currentCompletionCount = (long)fieldValue;
			}
		}

		/// <summary>
		/// Merges progress object from into to in place. A key is changed only when both objects
		/// hold it with the expected type, and keys found only in from are not added. In active
		/// mode t and d are left as they are in to.
		/// </summary>
		public static void MergeSerializedProgress(JObject to, JObject from, bool activeProgress) {
			if (activeProgress) {
				JToken fieldValue;

				if (to.TryGetValue("n", out fieldValue) && fieldValue.Type == JTokenType.Boolean) {
					bool newlyAddedTo = (bool)fieldValue;

					if (from.TryGetValue("n", out fieldValue) && fieldValue.Type == JTokenType.Boolean) {
						bool newlyAddedFrom = (bool)fieldValue;
						// Newly added only moves from true to false, so once either side shows the
						// challenge as seen, the merged result does too.
						if (!newlyAddedFrom) {
							if (newlyAddedTo) {
								to["n"] = newlyAddedFrom; // this value must be dismissed
							}
						}
					}
				}
				// Progress count and current index take the larger of the two values; for example,
				// to p=3 and from p=5 gives p=5.
				if (to.TryGetValue("p", out fieldValue) && fieldValue.Type == JTokenType.Integer) {
					long progressCountTo = (long)fieldValue;

					if (from.TryGetValue("p", out fieldValue) && fieldValue.Type == JTokenType.Integer) {
						long progressCountFrom = (long)fieldValue;
						if (progressCountFrom > progressCountTo) {
							to["p"] = progressCountFrom;
						}
					}
				}
				if (to.TryGetValue("cur", out fieldValue) && fieldValue.Type == JTokenType.Integer) {
					long currentChallengeInListTo = (long)fieldValue;

					if (from.TryGetValue("cur", out fieldValue) && fieldValue.Type == JTokenType.Integer) {
						long currentChallengeInListFrom = (long)fieldValue;
						if (currentChallengeInListFrom > currentChallengeInListTo) {
							to["cur"] = currentChallengeInListFrom;
						}
					}
				}
				// Sub-challenge progress is merged pairwise by position, recursing in active mode;
				// entries past the shorter array are left unchanged. Each element is cast to
				// JObject.
				if (to.TryGetValue("all", out fieldValue) && fieldValue.Type == JTokenType.Array) {
					JArray allChallengesTo = (JArray)fieldValue;

					if (from.TryGetValue("all", out fieldValue) && fieldValue.Type == JTokenType.Array) {
						JArray allChallengesFrom = (JArray)fieldValue;
						
						JObject challegeSingleTo;
						JObject challegeSingleFrom;
						for (int challengeListID = 0; challengeListID < allChallengesTo.Count && challengeListID < allChallengesFrom.Count; ++challengeListID) {
							challegeSingleTo = (JObject)allChallengesTo[challengeListID];
							challegeSingleFrom = (JObject)allChallengesFrom[challengeListID];
							MergeSerializedProgress(challegeSingleTo, challegeSingleFrom, activeProgress);
						}
					}
				}
			} else {
				JToken fieldValue;
				
				// Passive mode merges only the completion count, keeping the larger value.
				if (to.TryGetValue("cc", out fieldValue) && fieldValue.Type == JTokenType.Integer) {
					long completionCountTo = (long)fieldValue;
					
					if (from.TryGetValue("cc", out fieldValue) && fieldValue.Type == JTokenType.Integer) {
						long completionCountFrom = (long)fieldValue;
						if (completionCountFrom > completionCountTo) {
							to["cc"] = completionCountFrom;
						}
					}
				}
			}
		}

		/// <summary>
		/// Writes one JSON object with no whitespace, null values skipped and invariant culture;
		/// for example, passive mode with no completions gives {"cc":0}.
		/// </summary>
		public string SerializeProgress(bool activeProgress) {
			JsonSerializerSettings serializeSettings = new JsonSerializerSettings {
				NullValueHandling = NullValueHandling.Ignore
			};
			Formatting jsonFormatting = Formatting.None;
			string resultJsonString = string.Empty;
			JsonSerializer jsonSerializer = JsonSerializer.Create(serializeSettings);
			
			StringBuilder jsonStringBuilder = new StringBuilder(128);
			using (StringWriter jsonStringWriter = new StringWriter(jsonStringBuilder, CultureInfo.InvariantCulture)) {
				using (JsonTextWriter jsonWriter = new JsonTextWriter(jsonStringWriter)) {
					jsonWriter.Formatting = jsonFormatting;
					jsonWriter.WriteStartObject();
					// Copied to a local because a using variable cannot be passed by ref.
					JsonTextWriter jsonWriterRef = jsonWriter;
					SerializeProgressInternal(ref jsonWriterRef, ref jsonSerializer, activeProgress);
					jsonWriter.WriteEndObject();
					resultJsonString = jsonStringWriter.ToString();
				}
			}
			
			return resultJsonString;
		}

		/// <summary>
		/// The text must parse to a JSON object, since the result is cast to JObject before the
		/// fields are applied.
		/// </summary>
		public void DeserializeProgress(string jsonData) {
			JObject jsonObject = (JObject)JsonConvert.DeserializeObject(jsonData);
			DeserializeProgressInternal(ref jsonObject);
		}
		public void DeserializeProgress(JObject objectInfo) {
			DeserializeProgressInternal(ref objectInfo);
		}

		/// <summary>
		/// Saves the definition data of the whole list through SerializationHelper; progress is
		/// saved separately with SerializeProgressList.
		/// </summary>
		public static string SerializeList(ref List<ChallengeBase> challengeList) {
			return SerializationHelper.SerializeList<ChallengeBase>(ref challengeList);
		}
			
		public static void DeserializeList<ChallengeBase>(string jsonData, ref List<ChallengeBase> challengeList) {
			SerializationHelper.DeserializeList<ChallengeBase>(jsonData, ref challengeList);
		}

		/// <summary>
		/// Writes the ids as a JSON array in list order, so ids 3 and 8 give "[3,8]"; a null or
		/// empty list gives "[]". Pairs with SerializeProgressList for DeserializeProgressListById
		/// and ReconstructFromIdAndProgress.
		/// </summary>
		public static string SerializeIdList(ref List<ChallengeBase> challengeList) {
			StringBuilder jsonStringBuilder = new StringBuilder(128);
			jsonStringBuilder.Append("[");
			if (challengeList != null) {
				for (int challengeListID = 0; challengeListID < challengeList.Count; ++challengeListID) {
					if (challengeListID > 0) {
						jsonStringBuilder.Append(",");
					}
					jsonStringBuilder.Append(challengeList[challengeListID].id);
				}
			}
			jsonStringBuilder.Append("]");
			return jsonStringBuilder.ToString();
		}
		
		/// <summary>
		/// Writes one progress object per challenge in list order; a null list gives "[]".
		/// </summary>
		public static string SerializeProgressList(ref List<ChallengeBase> challengeList, bool activeProgress) {
			StringBuilder jsonStringBuilder = new StringBuilder(128);
			jsonStringBuilder.Append("[");
			if (challengeList != null) {
				for (int challengeListID = 0; challengeListID < challengeList.Count; ++challengeListID) {
					if (challengeListID > 0) {
						jsonStringBuilder.Append(",");
					}
					jsonStringBuilder.Append(challengeList[challengeListID].SerializeProgress(activeProgress));
				}
			}
			jsonStringBuilder.Append("]");
			return jsonStringBuilder.ToString();
		}
		
		/// <summary>
		/// Applies progress by position: entry i goes to challengeList[i], extra entries are
		/// ignored and challenges without an entry keep their state. Nothing happens when
		/// challengeList or the parsed array is null.
		/// </summary>
		public static void DeserializeProgressList(string jsonProgressData, ref List<ChallengeBase> challengeList) {
			if (challengeList != null) {
				JArray progressArray = (JArray)JsonConvert.DeserializeObject(jsonProgressData);
				if (progressArray != null) {
					for (int challengeID = 0; challengeID < progressArray.Count; ++challengeID) {
						JToken progressData = progressArray[challengeID];
						if (challengeID < challengeList.Count) {
							challengeList[challengeID].DeserializeProgress((JObject)progressData);
						}
					}
				}
			}
		}

		/// <summary>
		/// Applies progress by id rather than position, so the saved order need not match
		/// challengeList. Ids not in challengeList are skipped, and duplicate ids within
		/// challengeList make Dictionary.Add throw.
		/// </summary>
		public static void DeserializeProgressListById(string jsonIdData, string jsonProgressData, ref List<ChallengeBase> challengeList) {
			if (challengeList != null) {
				JArray progressArray = (JArray)JsonConvert.DeserializeObject(jsonProgressData);
				List<long> idList = JsonConvert.DeserializeObject<List<long>>(jsonIdData);
				Dictionary<long, ChallengeBase> idDictionary = new Dictionary<long, ChallengeBase>(challengeList.Count);
				foreach (ChallengeBase challenge in challengeList) {
					idDictionary.Add(challenge.id, challenge);
				}
				if (progressArray != null && idList != null) {
					// The two arrays are parallel, so differing lengths log an error and apply
					// nothing.
					if (progressArray.Count == idList.Count) {
						ChallengeBase challenge;
						for (int challengeID = 0; challengeID < progressArray.Count; ++challengeID) {
							if (idDictionary.TryGetValue(idList[challengeID], out challenge)) {
								JToken progressInfo = progressArray[challengeID];
								challenge.DeserializeProgress((JObject)progressInfo);
							}
						}
					} else {
						Debug.LogError("ERROR: DeserializeProgressListById - (progressArray.Count != idList.Count)");
					}
				}
			}
		}

		/// <summary>
		/// Each id is looked up with findChallengeById, and the result is copied with Instantiate
		/// so the looked-up instance is left unmodified. The copy gets its saved progress and is
		/// appended. The list is cleared first, so on null input or a length mismatch it ends up
		/// empty, and ids the lookup returns null for are dropped.
		/// </summary>
		public static void ReconstructFromIdAndProgress(string jsonIdData, string jsonProgressData, Func<long, ChallengeBase> findChallengeById, ref List<ChallengeBase> challengeList) {
			List<long> idList = JsonConvert.DeserializeObject<List<long>>(jsonIdData);
			JArray progressArray = (JArray)JsonConvert.DeserializeObject(jsonProgressData);
			challengeList.Clear();
			if (idList != null && progressArray != null) {
				if (progressArray.Count == idList.Count) {
					for (int challengeID = 0; challengeID < idList.Count; ++challengeID) {
						ChallengeBase challengeInfoByID = findChallengeById(idList[challengeID]);
						if (challengeInfoByID != null) {
							ChallengeBase challenge = Instantiate(challengeInfoByID);
							JToken progressInfo = progressArray[challengeID];
							challenge.DeserializeProgress((JObject)progressInfo);
							challengeList.Add(challenge);
						}
					}
				} else {
					Debug.LogError("ERROR: ReconstructFromIdAndProgress - (progressArray.Count != idList.Count)");
				}
			}
		}
		
		/// <summary>
		/// Copies a challenge by serializing it and deserializing into its runtime type. Reflection
		/// builds SerializationHelper.DeserializeObject&lt;T&gt; for obj.GetType(), so a subclass
		/// stays a subclass.
		/// </summary>
		public static ChallengeBase Instantiate(ChallengeBase obj) {
			MethodInfo mDeserializeMethod = typeof(SerializationHelper).GetMethod("DeserializeObject", BindingFlags.Static | BindingFlags.Public);
			MethodInfo mDeserializeRefMethod = mDeserializeMethod.MakeGenericMethod(new Type[] { obj.GetType() });
			return (ChallengeBase)mDeserializeRefMethod.Invoke(null, new object[] { SerializationHelper.SerializeObject(obj) });
		}

		public override string ToString() {
			return "ChallengeBasic. id:" + id + "; caption: " + caption_EN + "; data: " + SerializationHelper.SerializeObject(this) + "; active progress: " + SerializeProgress(true) + "; passive progress: " + SerializeProgress(false);
		}
	}

	/// <summary>
	/// Leaf challenge that is completed when progressCount reaches targetCount; a targetCount of 0
	/// or less counts as completed at once.
	/// </summary>
	public class ChallengeSingle : ChallengeBase {
		[JsonProperty(PropertyName = "rewardCurrency1")]
		[ChallengeFieldID(21, false, 21)]
		public int rewardCurrency1;
		[JsonProperty(PropertyName = "targetCount")]
		[ChallengeFieldID(22, true, 22)]
		public long targetCount;
		/// <summary>
		/// Backing value for progressCount, kept out of the definition JSON; it is saved only as
		/// the p key in active progress.
		/// </summary>
		[JsonIgnore]
		protected long _progressCount;

		public ChallengeSingle() {}

		public override bool IsCompleted() {
			return progressCount >= targetCount;
		}
		public override ChallengeSingle GetChallengeSingle() {
			return this;
		}

		/// <summary>
		/// Virtual so subclasses can derive the count from other state instead of the stored value.
		/// </summary>
		[JsonIgnore]
		public virtual long progressCount {
			get {
				return _progressCount;
			}
			set {
				_progressCount = value;
			}
		}

		/// <summary>
		/// Adds p after the base keys in active mode; passive mode adds nothing.
		/// </summary>
		protected override void SerializeProgressInternal(ref JsonTextWriter jsonWriter, ref JsonSerializer jsonSerializer, bool activeProgress) {
			base.SerializeProgressInternal(ref jsonWriter, ref jsonSerializer, activeProgress);

			if (activeProgress) {
				jsonWriter.WritePropertyName("p");
				jsonSerializer.Serialize(jsonWriter, progressCount);
			}
		}

		/// <summary>
		/// Same precedence as the base: p is read first, then progressCount overrides it when
		/// present.
		/// </summary>
		protected override void DeserializeProgressInternal(ref JObject objectInfo) {
			base.DeserializeProgressInternal(ref objectInfo);
			JToken fieldValue;
			
			if (objectInfo.TryGetValue("p", out fieldValue) && fieldValue.Type == JTokenType.Integer) {
				progressCount = (long)fieldValue;
			}

			if (objectInfo.TryGetValue("progressCount", out fieldValue) && fieldValue.Type == JTokenType.Integer) {
				progressCount = (long)fieldValue;
			}
		}

		public override string ToString() {
			return "ChallengeSingle. id:" + id + "; caption: " + caption_EN;
		}
	}

	/// <summary>
	/// Steps through allChallenges one at a time; currentChallengeInList indexes the active entry,
	/// and completion and progress are reported from that entry.
	/// </summary>
	public class ChallengeContinuous : ChallengeBase {
		/// <summary>
		/// Neither field is serialized directly; the list travels as the allChallengesJSON string
		/// and the index with active progress.
		/// </summary>
		[JsonIgnore]
		public List<ChallengeBase> allChallenges;
		[JsonIgnore]
		public int currentChallengeInList;
		
		public ChallengeContinuous() {
			allChallenges = new List<ChallengeBase>();
		}
		
		/// <summary>
		/// Rebuilt on every read from the id to four digits, the index to two, the caption, a
		/// double underscore and the current sub-challenge caption, cut to 40 characters. For
		/// example, id 12 at index 3 gives "0012_03_" followed by the two captions. An invalid
		/// index logs an error and leaves the sub-caption empty.
		/// </summary>
		[JsonIgnore]
		[IgnoreProperty]
		public string analyticsNameWithSubchallenge {
			get {
				string analyticsNameString;
				// узнаем название подзадачи
				string subChallengeCaption = string.Empty;
				ChallengeBase curChallenge = currentChallenge;
				if (curChallenge != null) {
					subChallengeCaption = curChallenge.caption_EN;
				}

				analyticsNameString = string.Format("{0:D4}_{2:D2}_{1}__{3}", id, CustomRegex.analyticsNameRegex.Replace(caption_EN, "_"), currentChallengeInList, CustomRegex.analyticsNameRegex.Replace(subChallengeCaption, "_"));
				if (analyticsNameString.Length > 40) {
					analyticsNameString = analyticsNameString.Substring(0, 40);
				}
				
				return analyticsNameString;
			}
		}
		
		/// <summary>
		/// Carries the sub-challenge definitions in the JSON as one nested string built by
		/// SerializeList. Setting it passes allChallenges by ref to DeserializeList.
		/// </summary>
		[JsonProperty(PropertyName = "allChallengesJSON")]
		public string allChallengesJSON {
			get {
				return SerializeList(ref allChallenges);
			}
			set {
				DeserializeList(value, ref allChallenges);
			}
		}
		/// <summary>
		/// Returns null and logs an error when the list is null or the index is outside 0..Count-1,
		/// so callers must handle null.
		/// </summary>
		[JsonIgnore]
		public ChallengeBase currentChallenge {
			get {
				if (allChallenges != null && currentChallengeInList > -1 && currentChallengeInList < allChallenges.Count) {
					return allChallenges[currentChallengeInList];
				} else {
					Debug.LogError("currentChallenge is invalid (" + this.ToString() + "). currentChallengeInList = " + currentChallengeInList);
					return null;
				}
			}
		}

		/// <summary>
		/// An invalid index counts as completed.
		/// </summary>
		public override bool IsCompleted() {
			ChallengeBase curChallenge = currentChallenge;
			if (curChallenge == null) {
				return true;
			}
			return curChallenge.IsCompleted();
		}

		/// <summary>
		/// Follows currentChallenge down through nested continuous challenges until a
		/// ChallengeSingle is reached; a null entry or any other type logs an error and returns
		/// null.
		/// </summary>
		public override ChallengeSingle GetChallengeSingle() {
			ChallengeBase curChallenge = currentChallenge;
			for (; !(curChallenge is ChallengeSingle); curChallenge = ((ChallengeContinuous)curChallenge).currentChallenge) {
				if (!(curChallenge is ChallengeContinuous)) {
					Debug.LogError("No ChallengeSingle found... " + curChallenge);
					return null;
				}
			}
			return (ChallengeSingle)curChallenge;
		}

		/// <summary>
		/// Each sub-challenge is an equal share of 100, with the current one counted by its
		/// fraction done. With 4 entries, index 1 and progress 2 of 5, the step is 25, giving 1*25
		/// + 25*2/5 = 35. A completed last entry gives exactly 100, and 101 is returned when the
		/// current entry is missing or not a ChallengeSingle.
		/// </summary>
		public virtual byte GetProgressInPercent() {
			ChallengeSingle curChallenge = currentChallenge as ChallengeSingle;
			if (curChallenge != null) {
				if (currentChallengeInList + 1 == allChallenges.Count && curChallenge.IsCompleted()) {
					return 100;
				}
				float challengeContinuousStep = (100.0f / allChallenges.Count);
				return (byte)Mathf.FloorToInt(currentChallengeInList * challengeContinuousStep + challengeContinuousStep * curChallenge.progressCount / curChallenge.targetCount);
			}
			return 101;
		}

		/// <summary>
		/// In active mode adds cur and an all array holding each sub-challenge's own active
		/// progress object. Passive mode writes only the base cc, so sub-challenge completion
		/// counts are not included.
		/// </summary>
		protected override void SerializeProgressInternal(ref JsonTextWriter jsonWriter, ref JsonSerializer jsonSerializer, bool activeProgress) {
			base.SerializeProgressInternal(ref jsonWriter, ref jsonSerializer, activeProgress);

			if (activeProgress) {
				jsonWriter.WritePropertyName("cur");
				jsonSerializer.Serialize(jsonWriter, currentChallengeInList);

				jsonWriter.WritePropertyName("all");
				jsonWriter.WriteStartArray();
				if (allChallenges != null) {
					for (int challengeID = 0; challengeID < allChallenges.Count; ++challengeID) {
						if (challengeID > 0) {
							// WriteRaw bypasses the writer's separator handling, so commas between
							// entries are written by hand.
							jsonWriter.WriteRaw(",");
						}
						jsonWriter.WriteRaw(allChallenges[challengeID].SerializeProgress(activeProgress));
					}
				}
				jsonWriter.WriteEndArray();
			}
		}

		/// <summary>
		/// Sub-challenge progress is matched by position; entries beyond allChallenges.Count are
		/// skipped, and each entry is cast to JObject. The full names currentChallengeInList and
		/// allChallenges are read last and win when present.
		/// </summary>
		protected override void DeserializeProgressInternal(ref JObject objectInfo) {
			base.DeserializeProgressInternal(ref objectInfo);

			JToken fieldValue;

			if (objectInfo.TryGetValue("cur", out fieldValue) && fieldValue.Type == JTokenType.Integer) {
				currentChallengeInList = (int)fieldValue;
			}

			if (objectInfo.TryGetValue("all", out fieldValue) && fieldValue.Type == JTokenType.Array) {
				int challengeID = 0;
				foreach (JToken baseSerializedObject in fieldValue.Children()) {
					if (challengeID < allChallenges.Count) {
						allChallenges[challengeID].DeserializeProgress((JObject)baseSerializedObject);
					}
					challengeID++;
				}
			}

			if (objectInfo.TryGetValue("currentChallengeInList", out fieldValue) && fieldValue.Type == JTokenType.Integer) {
				currentChallengeInList = (int)fieldValue;
			}

			if (objectInfo.TryGetValue("allChallenges", out fieldValue) && fieldValue.Type == JTokenType.Array) {
				int challengeID = 0;
				foreach (JToken baseSerializedObject in fieldValue.Children()) {
					if (challengeID < allChallenges.Count) {
						allChallenges[challengeID].DeserializeProgress((JObject)baseSerializedObject);
					}
					challengeID++;
				}
			}
		}

		public override string ToString() {
			return "ChallengeContinuous. id:" + id + "; caption: " + caption_EN;
		}
	}
}
