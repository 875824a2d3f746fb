// Stand-in for Unity's art and sound assets (Texture, Texture2D, RenderTexture, Sprite, Material, Shader, AudioClip, Font, Mesh, asset bundles): they hold their state; nothing is drawn or played.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	/// <summary>A texture's pixels are kept (blank until set or loaded); nothing is drawn.</summary>
	public class Texture2D : Texture
	{
		Color[] pixels;
		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		Color[] Pixels
		{
			get
			{
				int n = Math.Max(0, width) * Math.Max(0, height);
				if (pixels == null || pixels.Length != n) pixels = new Color[n];
				return pixels;
			}
		}
		public Color GetPixel(int x, int y)
		{
			if (width <= 0 || height <= 0) return Color.clear;
			// Out-of-range coordinates are always clamped in this stub, whereas Unity clamps or
			// repeats them according to the texture's wrap mode.
			x = Mathf.Clamp(x, 0, width - 1); y = Mathf.Clamp(y, 0, height - 1);
			return Pixels[y * width + x];
		}
		/// <summary>
		/// Does nothing in this stub; in Unity, Apply uploads the changed pixels to the GPU.
		/// </summary>
		public void Apply() { }

		/// <summary>Takes the size from a PNG or JPEG header; the pixels are not decoded and stay blank.</summary>
		public bool LoadImage(byte[] data)
		{
			int w, h;
			if (!ImageSize(data, out w, out h)) { width = height = 8; pixels = null; return false; }
			width = w; height = h; pixels = null;
			return true;
		}

		internal static bool ImageSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d == null || d.Length < 24) return false;
			if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
			{
				w = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
				h = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
				return w > 0 && h > 0;
			}
			if (d[0] == 0xFF && d[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < d.Length && d[i] == 0xFF)
				{
					int marker = d[i + 1], len = d[i + 2] << 8 | d[i + 3];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						h = d[i + 5] << 8 | d[i + 6];
						w = d[i + 7] << 8 | d[i + 8];
						return w > 0 && h > 0;
					}
					i += 2 + len;
				}
			}
			return false;
		}
	}

	public class RenderTexture : Texture
	{
		/// <summary>
		/// The depth argument is ignored here; Unity uses it as the number of bits for the depth
		/// buffer.
		/// </summary>
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		/// <summary>In pixels from the rect's corner (Create takes it normalised), as in Unity.</summary>
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }
		/// <summary>The rect in world units (pixelsPerUnit), around the pivot.</summary>
		public Bounds bounds
		{
			get
			{
				var r = rect;
				var size = new Vector3(r.width / pixelsPerUnit, r.height / pixelsPerUnit, 0f);
				var center = new Vector3((r.width * 0.5f - pivot.x) / pixelsPerUnit, (r.height * 0.5f - pivot.y) / pixelsPerUnit, 0f);
				return new Bounds(center, size);
			}
		}
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite
			{
				texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
				pixelsPerUnit = pixelsPerUnit, name = texture == null ? "" : texture.name
			};
		}
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		/// <summary>
		/// Returns a new shader for any name in this stub, unlike Unity, which returns null when no
		/// shader of that name is found.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
		public static int PropertyToID(string name)
		{
			if (!ids.TryGetValue(name, out var id)) ids[name] = id = ids.Count + 1;
			return id;
		}
	}

	/// <summary>A material keeps its shader properties by id; "_Color" starts white, anything else unset reads as zero.</summary>
	public class Material : Object
	{
		Dictionary<int, object> props = new Dictionary<int, object>();

		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			shader = source.shader; name = source.name; renderQueue = source.renderQueue;
			props = new Dictionary<int, object>(source.props);
		}
		public Shader shader { get; set; }
		public int renderQueue { get; set; } = -1;

		internal Material Copy() { return new Material(this); }

		T Get<T>(int id, T fallback) { return props.TryGetValue(id, out var v) && v is T t ? t : fallback; }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
		public void SetColor(int id, Color value) { props[id] = value; }
		public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
		public Color GetColor(int id) { return Get(id, id == Shader.PropertyToID("_Color") ? Color.white : Color.clear); }
		public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
		public void SetFloat(int id, float value) { props[id] = value; }
		public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
		public float GetFloat(int id) { return Get(id, 0f); }
		public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }
		public void SetTexture(int id, Texture value) { props[id] = value; }
		public Texture GetTexture(string name) { return GetTexture(Shader.PropertyToID(name)); }
		public Texture GetTexture(int id) { return Get<Texture>(id, null); }
	}

	public class AudioClip : Object
	{
		public float length { get; private set; }
		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, length = (float)lengthSamples / frequency };
		}
	}

	/// <summary>A font stands for any glyph set: every character is in it.</summary>
	public class Font : Object
	{
		public bool HasCharacter(char c) { return true; }
	}

	/// <summary>Geometry is kept as set; nothing is drawn.</summary>
	public class Mesh : Object
	{
		Vector3[] verts = new Vector3[0];
		Vector2[] uvs = new Vector2[0];
		int[] tris = new int[0];
		Vector3[] norms = new Vector3[0];
		internal readonly List<string> blendShapes = new List<string>();

		public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = value == null ? new Vector3[0] : (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])uvs.Clone(); } set { uvs = value == null ? new Vector2[0] : (Vector2[])value.Clone(); } }
		public int[] triangles { get { return (int[])tris.Clone(); } set { tris = value == null ? new int[0] : (int[])value.Clone(); } }
		public Bounds bounds { get; set; }
		public int blendShapeCount { get { return blendShapes.Count; } }
		public string GetBlendShapeName(int index) { return blendShapes[index]; }
		public int GetBlendShapeIndex(string name) { return blendShapes.IndexOf(name); }

		public void RecalculateNormals()
		{
			var n = new Vector3[verts.Length];
			for (int i = 0; i + 2 < tris.Length; i += 3)
			{
				var f = Vector3.Cross(verts[tris[i + 1]] - verts[tris[i]], verts[tris[i + 2]] - verts[tris[i]]);
				n[tris[i]] += f; n[tris[i + 1]] += f; n[tris[i + 2]] += f;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			norms = n;
		}
		public void RecalculateBounds()
		{
			if (verts.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
			Vector3 min = verts[0], max = verts[0];
			foreach (var v in verts)
			{
				min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
				max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
			}
			bounds = new Bounds((min + max) * 0.5f, max - min);
		}

		internal Mesh Copy()
		{
			var m = new Mesh { verts = verts, uvs = uvs, tris = tris, norms = norms, bounds = bounds, name = name + " Instance" };
			m.blendShapes.AddRange(blendShapes);
			return m;
		}
	}

	public class AssetBundleManifest : Object
	{
	}

	/// <summary>A bundle is a folder on this machine: an asset is an object shipped under its name (Shipped), else the file named as the asset (any extension) where one is shipped (a ScriptableObject read from JSON), else a blank placeholder.</summary>
	public class AssetBundle : Object
	{
		string folder;

		/// <summary>Assets shipped as objects rather than files (a prefab or a filled ScriptableObject the host or a test builds), by "bundle name/asset name"; LoadAsset returns them uninstantiated, as Unity returns a bundle's asset.</summary>
		public static readonly Dictionary<string, Object> Shipped = new Dictionary<string, Object>();

		/// <summary>
		/// A bundle is returned for any path here, even one that does not exist, unlike Unity,
		/// which returns null when the file cannot be loaded.
		/// </summary>
		public static AssetBundle LoadFromFile(string path) { return new AssetBundle { folder = path, name = Path.GetFileName(path ?? "") }; }

		string FindFile(string asset)
		{
			if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder) || string.IsNullOrEmpty(asset)) return null;
			foreach (var f in Directory.GetFiles(folder, Path.GetFileName(asset) + ".*", SearchOption.AllDirectories))
				if (!f.EndsWith(".meta")) return f;
			return null;
		}
		public T LoadAsset<T>(string asset) where T : Object { return LoadAsset(asset, typeof(T)) as T; }
		public Object LoadAsset(string asset, Type type)
		{
			string path = ((folder ?? "") + "/" + asset).Replace('\\', '/');
			foreach (var shipped in Shipped)
				if (shipped.Value && type.IsInstanceOfType(shipped.Value) && (path == shipped.Key || path.EndsWith("/" + shipped.Key))) return shipped.Value;
			var file = FindFile(asset);
			var n = Path.GetFileNameWithoutExtension(asset ?? "");
			if (file != null && typeof(ScriptableObject).IsAssignableFrom(type))
			{
				var so = (Object)Serialization.ReadJson(File.ReadAllText(file), type, LoadAsset);
				so.name = n;
				return so;
			}
			if (file != null && (type == typeof(TextAsset) || type == typeof(Object) && !IsImage(file)))
				return new TextAsset(File.ReadAllBytes(file)) { name = n };
			if (file != null && IsImage(file) && (type == typeof(Texture2D) || type == typeof(Texture) || type == typeof(Sprite) || type == typeof(Object)))
			{
				var tex = new Texture2D(4, 4) { name = n };
				tex.LoadImage(File.ReadAllBytes(file));
				if (type != typeof(Sprite)) return tex;
				var s = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
				s.name = n;
				return s;
			}
			return Placeholder.Make(type, n);
		}
		static bool IsImage(string f) { var e = Path.GetExtension(f).ToLowerInvariant(); return e == ".png" || e == ".jpg" || e == ".jpeg"; }
		public AssetBundleRequest LoadAssetAsync<T>(string asset) where T : Object { return LoadAssetAsync(asset, typeof(T)); }
		public AssetBundleRequest LoadAssetAsync(string asset, Type type)
		{
			// The asset is loaded at once and the request is already done when returned, whereas
			// Unity's request completes over later frames.
			var o = LoadAsset(asset, type);
			return new AssetBundleRequest { asset = o, done = true };
		}
		/// <summary>
		/// Does nothing in this stub; Unity unloads the bundle and, when the argument is true, also
		/// destroys the objects loaded from it.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects) { }
	}

	public class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		public AssetBundle assetBundle { get; internal set; }
	}
}
