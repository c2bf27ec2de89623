/*
 * JSON helpers built on Newtonsoft.Json; plain serialization omits null values and adds no
 * indentation. The WithType and List variants wrap each object as a pair of its runtime type name
 * and its own JSON text, so that derived types can be restored later. On reading, the type name is
 * resolved only in the assembly that defines X or T, so stored concrete types must live in that
 * assembly.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;

namespace PersistentDataStructures {
	public class SerializationHelper {
		protected class TupleTypeAndInfo {
			public TupleTypeAndInfo(string type, string info) {
				this.type = type;
				this.info = info;
			}

			[JsonProperty(PropertyName = "type")]
			public string type {
				get;
				set;
			}

			[JsonProperty(PropertyName = "info")]
			public string info {
				get;
				set;
			}
		}

		public SerializationHelper() {

		}

		public static string SerializeObject(object o) {
			return JsonConvert.SerializeObject(o, Formatting.None, new JsonSerializerSettings {
				NullValueHandling = NullValueHandling.Ignore
			}); 
		}

		public static X DeserializeObject<X>(string data) {
			return JsonConvert.DeserializeObject<X>(data); 
		}

		public static string SerializeObjectWithType<X>(X data) where X : class {
			if (data != null) {
				Type type = data.GetType();
				string typeName = type.FullName;

				// The inner JSON is stored as a string inside the outer object, so it is escaped
				// twice, for example {"type":"NS.Foo","info":"{\"a\":1}"}.
				return SerializeObject(new TupleTypeAndInfo(typeName, SerializeObject(data)));
			} else {
				return string.Empty;
			}
		}

		public static X DeserializeObjectWithType<X>(string jsonData) where X : class {
			// Only the exact empty string returns null, which matches what SerializeObjectWithType
			// produces for null data.
			if (jsonData != string.Empty) {
				TupleTypeAndInfo typeType = DeserializeObject<TupleTypeAndInfo>(jsonData);

				Assembly assembly = null;
				assembly = typeof(X).Assembly;
				return (X)JsonConvert.DeserializeObject(typeType.info, assembly.GetType(typeType.type));
			} else {
				return null;
			}
		}

		public static string SerializeList<T>(ref List<T> challengeList) {
			List<TupleTypeAndInfo> challengeTypeTuple = null;

			if (challengeList != null) {
				challengeTypeTuple = new List<TupleTypeAndInfo>(challengeList.Count);
				foreach(T challenge in challengeList) {
					// Records each element's runtime type rather than T, so a list of a base type
					// keeps each element's subclass. A null list serializes to "[]".
					challengeTypeTuple.Add(new TupleTypeAndInfo(challenge.GetType().ToString(), SerializeObject(challenge)));
				}
			} else {
				challengeTypeTuple = new List<TupleTypeAndInfo>(0);
			}

			return SerializeObject(challengeTypeTuple); 
		}

		/// <summary>
		/// Replaces the list's contents entirely, creating the list first when it is null. Elements
		/// are restored in their serialized order.
		/// </summary>
		public static void DeserializeList<T>(string jsonData, ref List<T> challengeList) {
			if (challengeList == null) {
				challengeList = new List<T>();
			} else {
				challengeList.Clear();
			}

			List<TupleTypeAndInfo> conversionList = null;

			conversionList = DeserializeObject<List<TupleTypeAndInfo>>(jsonData);

			Assembly assembly = null;
			assembly = typeof(T).Assembly;
			challengeList.Capacity = conversionList.Count;

			foreach (TupleTypeAndInfo tandi in conversionList) {
				challengeList.Add((T)JsonConvert.DeserializeObject(tandi.info, assembly.GetType(tandi.type)));
			}
		}
	}
}
