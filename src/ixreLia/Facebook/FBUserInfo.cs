using Newtonsoft.Json;

namespace ixreLia.Facebook {
	/// <summary>
	/// A user as the Graph API returns it (fields id, name, picture).
	/// </summary>
	public class FBUserInfo {
		[JsonProperty(PropertyName = "id")]
		public string id;
		[JsonProperty(PropertyName = "name")]
		public string name;
		[JsonProperty(PropertyName = "picture")]
		public FBPicture picture;

		public bool HasValidPicture() {
			return picture != null && picture.data != null && !string.IsNullOrEmpty(picture.data.url);
		}
	}

	public class FBPicture {
		[JsonProperty(PropertyName = "data")]
		public FBPictureData data;
	}

	public class FBPictureData {
		[JsonProperty(PropertyName = "url")]
		public string url;
	}

	/// <summary>
	/// Graph cursor paging: cursors before/after and the page URLs previous/next.
	/// </summary>
	public class FBPaging {
		[JsonProperty(PropertyName = "before")]
		public string before;
		[JsonProperty(PropertyName = "after")]
		public string after;
		[JsonProperty(PropertyName = "previous")]
		public string previous;
		[JsonProperty(PropertyName = "next")]
		public string next;
	}
}
