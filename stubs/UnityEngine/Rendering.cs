// Stand-in for the Unity engine: renderers, sprites, materials, shaders, textures, fonts, TextMesh, meshes, Animator, audio, particles (data holders; bounds and play time computed)
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine {
	/// <summary>
	/// These types only hold data. Renderer bounds come from a sprite, a TextMesh estimate or mesh
	/// vertices, with no drawing. The Animator and AudioSource only keep time each frame, and
	/// textures carry a size but blank pixels.
	/// </summary>
	public enum FogMode { ExponentialSquared = 3 }
	public enum TextureFormat { RGBA32 = 4 }
	public enum FontStyle { Normal }

	public static class RenderSettings {
		public static bool fog { get; set; }
		public static Color fogColor { get; set; } = Color.gray;
		public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
		public static float fogDensity { get; set; } = 0.01f;
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; } = 300f;
	}

	public class Renderer : Component {
		Material[] sharedMaterialsValue = new Material[0];
		bool ownMaterials;
		MaterialPropertyBlock block;
		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";

		// Like Unity, the first access gives this renderer its own copies of the materials.
		public Material material {
			get { return materials.FirstOrDefault(); }
			set { sharedMaterialsValue = value == null ? new Material[0] : new[] { value }; ownMaterials = true; }
		}
		public Material[] materials {
			get {
				if (!ownMaterials) {
					if (sharedMaterialsValue.Length == 0) sharedMaterialsValue = new[] { new Material(Shader.Find("Sprites/Default")) };
					else sharedMaterialsValue = sharedMaterialsValue.Select(m => m == null ? null : new Material(m)).ToArray();
					ownMaterials = true;
				}
				return (Material[])sharedMaterialsValue.Clone();
			}
			set { sharedMaterialsValue = value ?? new Material[0]; ownMaterials = true; }
		}
		public void GetPropertyBlock(MaterialPropertyBlock properties) { properties.CopyFrom(block); }
		public void SetPropertyBlock(MaterialPropertyBlock properties) {
			if (properties == null) { block = null; return; }
			block = new MaterialPropertyBlock(); block.CopyFrom(properties);
		}

		protected virtual Bounds LocalBounds() {
			var text = GetComponent<TextMesh>();
			if (text != null) return text.LocalBounds();
			var filter = GetComponent<MeshFilter>();
			if (filter != null && filter.sharedMesh != null) return filter.sharedMesh.bounds;
			return new Bounds(Vector3.zero, Vector3.zero);
		}
		public Bounds bounds { get { return WorldBounds(transform, LocalBounds()); } }

		internal static Bounds WorldBounds(Transform t, Bounds local) {
			var min = local.min; var max = local.max;
			var result = new Bounds(t.TransformPoint(min), Vector3.zero);
			for (int i = 1; i < 8; i++) {
				result.Encapsulate(t.TransformPoint(new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z)));
			}
			return result;
		}
	}

	public class SpriteRenderer : Renderer {
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		protected override Bounds LocalBounds() { return sprite != null ? sprite.bounds : new Bounds(Vector3.zero, Vector3.zero); }
	}
	public class MeshRenderer : Renderer { }

	public class MeshFilter : Component {
		public Mesh sharedMesh { get; set; }
		public Mesh mesh { get { return sharedMesh ?? (sharedMesh = new Mesh()); } set { sharedMesh = value; } }
	}

	public class Mesh : Object {
		Vector3[] verticesValue = new Vector3[0];
		public Vector3[] vertices { get { return (Vector3[])verticesValue.Clone(); } set { verticesValue = value ?? new Vector3[0]; RecalculateBounds(); } }
		public int[] triangles { get; set; } = new int[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public Bounds bounds { get; set; }
		public void RecalculateBounds() {
			if (verticesValue.Length == 0) { bounds = new Bounds(); return; }
			var b = new Bounds(verticesValue[0], Vector3.zero);
			foreach (var v in verticesValue) b.Encapsulate(v);
			bounds = b;
		}
	}

	public class Shader : Object {
		/// <summary>
		/// Any name gives a new Shader here, unlike Unity, which returns null for a shader it
		/// cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object {
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		readonly HashSet<string> keywords = new HashSet<string>();
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) {
			shader = source.shader; name = source.name;
			foreach (var p in source.props) props[p.Key] = p.Value;
			keywords.UnionWith(source.keywords);
		}
		public Shader shader { get; set; }

		T Get<T>(string key, T fallback) { return props.TryGetValue(key, out var v) && v is T t ? t : fallback; }
		public void SetFloat(string name, float value) { props[name] = value; }
		public void SetColor(string name, Color value) { props[name] = value; }
		public Color GetColor(string name) { return Get(name, Color.white); }
		public void SetTexture(string name, Texture value) { props[name] = value; }
		public Texture GetTexture(string name) { return Get<Texture>(name, null); }
		public void SetTextureOffset(string name, Vector2 value) { props[name + "_ST_offset"] = value; }
		public Vector2 GetTextureOffset(string name) { return Get(name + "_ST_offset", Vector2.zero); }
		public void SetTextureScale(string name, Vector2 value) { props[name + "_ST_scale"] = value; }
		public Vector2 GetTextureScale(string name) { return Get(name + "_ST_scale", Vector2.one); }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
		public void EnableKeyword(string keyword) { keywords.Add(keyword); }
	}

	public sealed class MaterialPropertyBlock {
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		internal void CopyFrom(MaterialPropertyBlock other) { props.Clear(); if (other != null) foreach (var p in other.props) props[p.Key] = p.Value; }
		public void SetFloat(string name, float value) { props[name] = value; }
	}

	public class Texture : Object {
		int widthValue, heightValue;
		public virtual int width { get { return widthValue; } set { widthValue = value; } }
		public virtual int height { get { return heightValue; } set { heightValue = value; } }
	}

	public class Texture2D : Texture {
		Color32[] pixels;
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) {
			this.width = width; this.height = height;
			pixels = new Color32[Math.Max(0, width * height)];
		}

		/// <summary>
		/// Outside the texture this gives Color.clear, unlike Unity, which clamps or repeats the
		/// coordinates by the texture's wrap mode.
		/// </summary>
		public Color GetPixel(int x, int y) { return InRange(x, y) ? pixels[y * width + x] : Color.clear; }
		bool InRange(int x, int y) { return x >= 0 && y >= 0 && x < width && y < height; }
		public bool Resize(int width, int height) { this.width = width; this.height = height; pixels = new Color32[width * height]; return true; }

		// Reads the size of a PNG or JPEG; the pixels stay blank.
		public bool LoadImage(byte[] data) {
			if (data == null || data.Length < 24) return false;
			if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G') {
				Resize(ReadInt(data, 16), ReadInt(data, 20));
				return true;
			}
			for (int i = 2; data[0] == 0xFF && data[1] == 0xD8 && i + 9 < data.Length;) {
				if (data[i] != 0xFF) return false;
				int marker = data[i + 1], len = (data[i + 2] << 8) | data[i + 3];
				if (marker >= 0xC0 && marker <= 0xC2) { Resize((data[i + 7] << 8) | data[i + 8], (data[i + 5] << 8) | data[i + 6]); return true; }
				i += 2 + len;
			}
			return false;
		}
		static int ReadInt(byte[] d, int at) { return (d[at] << 24) | (d[at + 1] << 16) | (d[at + 2] << 8) | d[at + 3]; }

		public byte[] EncodeToPNG() {
			using (var png = new MemoryStream()) {
				png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
				var header = new byte[13];
				WriteInt(header, 0, width); WriteInt(header, 4, height);
				header[8] = 8; header[9] = 6;
				WriteChunk(png, "IHDR", header);
				var raw = new MemoryStream();
				for (int y = height - 1; y >= 0; y--) {
					raw.WriteByte(0);
					for (int x = 0; x < width; x++) { var p = pixels[y * width + x]; raw.WriteByte(p.r); raw.WriteByte(p.g); raw.WriteByte(p.b); raw.WriteByte(p.a); }
				}
				var packed = new MemoryStream();
				using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true)) raw.WriteTo(z);
				WriteChunk(png, "IDAT", packed.ToArray());
				WriteChunk(png, "IEND", new byte[0]);
				return png.ToArray();
			}
		}
		static void WriteInt(byte[] d, int at, int v) { d[at] = (byte)(v >> 24); d[at + 1] = (byte)(v >> 16); d[at + 2] = (byte)(v >> 8); d[at + 3] = (byte)v; }
		static void WriteChunk(Stream s, string type, byte[] data) {
			var len = new byte[4]; WriteInt(len, 0, data.Length); s.Write(len, 0, 4);
			var body = new byte[4 + data.Length];
			for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
			Array.Copy(data, 0, body, 4, data.Length);
			s.Write(body, 0, body.Length);
			var crc = new byte[4]; WriteInt(crc, 0, (int)Crc32(body)); s.Write(crc, 0, 4);
		}
		static uint Crc32(byte[] data) {
			uint c = 0xFFFFFFFF;
			foreach (var b in data) {
				c ^= b;
				for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
			}
			return c ^ 0xFFFFFFFF;
		}
	}

	public class RenderTexture : Texture {
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
		/// <summary>
		/// Each call makes a new texture, and ReleaseTemporary does nothing, unlike Unity, which
		/// pools and reuses temporary render textures.
		/// </summary>
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer) { return new RenderTexture(width, height, depthBuffer); }
		public static void ReleaseTemporary(RenderTexture temp) { }
	}

	public class Sprite : Object {
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Rect textureRect { get { return rect; } }
		public Vector2 textureRectOffset { get { return Vector2.zero; } }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; } = 100f;
		public Bounds bounds {
			get {
				var size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
				var center = new Vector3((rect.width * 0.5f - pivot.x) / pixelsPerUnit, (rect.height * 0.5f - pivot.y) / pixelsPerUnit, 0f);
				return new Bounds(center, size);
			}
		}
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) {
			return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
		}
	}

	public class Font : Object {
		/// <summary>
		/// Nothing in this stub raises this event, and RequestCharactersInTexture does nothing,
		/// unlike Unity, where a font texture rebuild raises it.
		/// </summary>
		public static event Action<Font> textureRebuilt;
		public Material material { get; set; }
		public int fontSize { get; set; } = 16;
		public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal) { }
		// No glyph art: a blank glyph 0.55 of the size wide (as TextMesh bounds assume), from 0.2 below to 0.8 above the baseline.
		public bool GetCharacterInfo(char ch, out CharacterInfo info, int size = 0, FontStyle style = FontStyle.Normal) {
			int s = size > 0 ? size : fontSize;
			int advance = Mathf.RoundToInt(s * 0.55f);
			info = new CharacterInfo { advance = advance, minX = 0, maxX = advance, minY = -Mathf.RoundToInt(s * 0.2f), maxY = Mathf.RoundToInt(s * 0.8f) };
			return true;
		}
	}

	public struct CharacterInfo {
		public int advance { get; set; }
		public int minX { get; set; }
		public int maxX { get; set; }
		public int minY { get; set; }
		public int maxY { get; set; }
		public Vector2 uvBottomLeft { get; set; }
		public Vector2 uvBottomRight { get; set; }
		public Vector2 uvTopLeft { get; set; }
		public Vector2 uvTopRight { get; set; }
	}

	public class TextMesh : Component {
		public string text { get; set; } = "";
		public Font font { get; set; }
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }
		public float characterSize { get; set; } = 1f;
		public Color color { get; set; } = Color.white;

		// Text extent estimated from the glyph size: 10 font pixels are one unit at characterSize 1.
		internal Bounds LocalBounds() {
			var lines = (text ?? "").Split('\n');
			float px = (fontSize > 0 ? fontSize : font != null ? font.fontSize : 16) * characterSize / 10f;
			float w = lines.Max(l => System.Text.RegularExpressions.Regex.Replace(l, "<[^>]*>", "").Length) * px * 0.55f;
			float h = lines.Length * px * 1.15f;
			return new Bounds(new Vector3(w / 2f, -h / 2f, 0f), new Vector3(w, h, 0f));
		}
	}
}

// Animator, audio and particles: data holders (animator and audio keep time).
namespace UnityEngine {
	public class AnimationClip : Object {
		public float length { get; set; } = 1f;
	}

	public class RuntimeAnimatorController : Object { }

	public class AnimatorOverrideController : RuntimeAnimatorController {
		readonly Dictionary<string, AnimationClip> overrides = new Dictionary<string, AnimationClip>();
		public AnimationClip this[string name] {
			get { return overrides.TryGetValue(name, out var clip) ? clip : null; }
			set { overrides[name] = value; }
		}
	}

	public struct AnimatorStateInfo {
		internal string stateName;
		internal float lengthValue, time;
		public bool IsName(string name) { return stateName != null && (stateName == name || name.EndsWith("." + stateName)); }
		public float length { get { return lengthValue; } }
		public float normalizedTime { get { return lengthValue > 0f ? time / lengthValue : 0f; } }
	}

	// Plays named states: Play records the state, and its normalized time runs with the frames.
	public class Animator : Behaviour, PlayerLoop.ITicking {
		string state;
		float stateTime;
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public float speed { get; set; } = 1f;

		/// <summary>
		/// Without an override controller clip of that name, every state lasts 1 second, unlike
		/// Unity, which uses the clip behind the state.
		/// </summary>
		float StateLength(string name) {
			var clip = runtimeAnimatorController is AnimatorOverrideController oc ? oc[name] : null;
			return clip != null && clip.length > 0f ? clip.length : 1f;
		}

		public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
		public void Play(string stateName, int layer, float normalizedTime) {
			if (float.IsNegativeInfinity(normalizedTime)) { if (state != stateName) stateTime = 0f; }
			else stateTime = normalizedTime * StateLength(stateName);
			state = stateName;
		}
		/// <summary>
		/// The state changes at once from time 0 with no blend, unlike Unity's timed transition,
		/// and the duration is ignored.
		/// </summary>
		public void CrossFade(string stateName, float normalizedTransitionDuration) { Play(stateName, -1, 0f); }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) {
			return new AnimatorStateInfo { stateName = state, lengthValue = state == null ? 0f : StateLength(state), time = stateTime };
		}
		/// <summary>
		/// Always an empty state, since this stub never runs a transition, unlike Unity, which
		/// reports the target state while blending.
		/// </summary>
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
		public void Update(float deltaTime) { stateTime += deltaTime * speed; }
		void PlayerLoop.ITicking.Advance(float deltaTime) { if (state != null) Update(deltaTime); }
	}

	public class AudioClip : Object {
		public float length { get; internal set; }
	}

	// Plays silently: isPlaying stays true for the clip's length (or until stopped when looping).
	public class AudioSource : Behaviour, PlayerLoop.ITicking {
		float delay, time;
		public AudioClip clip { get; set; }
		public bool isPlaying { get; private set; }
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;

		public void Play() { PlayDelayed(0f); }
		public void PlayDelayed(float delay) { this.delay = delay; time = 0f; isPlaying = clip != null; }
		public void Stop() { isPlaying = false; time = 0f; }
		void PlayerLoop.ITicking.Advance(float deltaTime) {
			if (!isPlaying) return;
			var dt = Time.unscaledDeltaTime;
			if (delay > 0f) { delay -= dt; return; }
			time += dt * Math.Abs(pitch);
			if (time >= clip.length) {
				if (loop && clip.length > 0f) time %= clip.length;
				else if (!loop) { isPlaying = false; time = 0f; }
			}
		}
	}

	public class ParticleSystem : Component {
		public float duration { get; set; } = 5f;
	}
}
