// Stand-in for the Unity engine: Component and Behaviour
namespace UnityEngine {
	public class Component : Object {
		internal GameObject gameObjectValue;

		public GameObject gameObject { get { return gameObjectValue; } }
		public Transform transform { get { return gameObjectValue?.transform; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		internal override string GetObjectName() { return gameObjectValue != null ? gameObjectValue.name : base.GetObjectName(); }
		internal override void SetObjectName(string value) { if (gameObjectValue != null) gameObjectValue.name = value; else base.SetObjectName(value); }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
	}

	public class Behaviour : Component {
		internal bool enabledValue = true;
		public bool enabled {
			get { return enabledValue; }
			set {
				if (enabledValue == value) return;
				enabledValue = value;
				if (this is MonoBehaviour mb) PlayerLoop.Refresh(mb);
			}
		}
		public bool isActiveAndEnabled { get { return enabledValue && gameObjectValue != null && gameObjectValue.activeInHierarchy; } }
	}
}
