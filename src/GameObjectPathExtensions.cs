namespace UnityEngine {
	public static class GameObjectPathExtensions {
		/// <summary>
		/// The hierarchy path as GameObject.Find takes it, e.g. "/Root/Child/Leaf".
		/// </summary>
		public static string GetPath(this GameObject go) {
			if (go == null) {
				return string.Empty;
			}
			string path = "/" + go.name;
			for (Transform parent = go.transform.parent; parent != null; parent = parent.parent) {
				path = "/" + parent.name + path;
			}
			return path;
		}
	}
}
