// Stand-in for the Unity engine: AndroidJavaObject/AndroidJavaClass (no Java here: each call is logged and returns the type's default)
using System;

namespace UnityEngine {
	public class AndroidJavaObject : IDisposable {
		protected readonly string className;
		public AndroidJavaObject(string className, params object[] args) { this.className = className; Debug.Log("AndroidJavaObject: new " + className); }
		protected AndroidJavaObject(string className, bool logged) { this.className = className; }

		void Trace(string what, string member, object[] args) {
			Debug.Log("AndroidJavaObject: " + what + " " + className + "." + member + "(" + string.Join(", ", args ?? new object[0]) + ")");
		}
		public void Call(string methodName, params object[] args) { Trace("call", methodName, args); }
		/// <summary>
		/// Unity calls into Java through JNI, but this stub runs nothing and returns
		/// default(ReturnType), which is null for references and zero for numbers.
		/// </summary>
		public ReturnType Call<ReturnType>(string methodName, params object[] args) { Trace("call", methodName, args); return default(ReturnType); }
		public void CallStatic(string methodName, params object[] args) { Trace("static call", methodName, args); }
		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { Trace("static call", methodName, args); return default(ReturnType); }
		public FieldType Get<FieldType>(string fieldName) { Trace("get", fieldName, null); return default(FieldType); }
		public FieldType GetStatic<FieldType>(string fieldName) { Trace("static get", fieldName, null); return default(FieldType); }
		public void SetStatic<FieldType>(string fieldName, FieldType val) { Trace("static set", fieldName, new object[] { val }); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) : base(className, true) { Debug.Log("AndroidJavaClass: " + className); }
	}
}
