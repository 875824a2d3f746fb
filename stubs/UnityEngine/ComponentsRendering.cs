// Stand-in for Unity's rendering components (Renderer and its kinds, MeshFilter, Camera, RenderSettings): they hold their state, nothing is drawn; Camera projects points for real.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }
	public enum TextAlignment { Left, Center, Right }

	/// <summary>Reading material (or materials) gives this renderer its own copy of the shared one, as Unity does; a renderer with none gets a blank one.</summary>
	public class Renderer : Component
	{
		Material[] shared = new Material[0];
		bool instanced;
		bool on = true;

		public bool enabled { get { return on; } set { on = value; } }
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";

		public Material material
		{
			get { return materials.FirstOrDefault(); }
			set { shared = shared.Length == 0 ? new Material[1] : (Material[])shared.Clone(); shared[0] = value; instanced = true; }
		}
		public Material[] materials
		{
			get
			{
				if (shared.Length == 0) shared = new[] { new Material((Shader)null) { name = "Default-Material" } };
				if (!instanced)
				{
					shared = shared.Select(m => m == null ? null : Instance(m)).ToArray();
					instanced = true;
				}
				return (Material[])shared.Clone();
			}
			set { shared = value == null ? new Material[0] : (Material[])value.Clone(); instanced = true; }
		}
		static Material Instance(Material m)
		{
			var c = m.Copy();
			c.name = m.name.EndsWith(" (Instance)") ? m.name : m.name + " (Instance)";
			return c;
		}
		// A clone shares the materials as its shared ones, and makes its own copies when asked.
		internal override Component CloneComponent()
		{
			var c = (Renderer)base.CloneComponent();
			c.instanced = false;
			return c;
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		Dictionary<int, float> weights = new Dictionary<int, float>();
		public Mesh sharedMesh { get; set; }
		public float GetBlendShapeWeight(int index) { return weights.TryGetValue(index, out var w) ? w : 0f; }
		public void SetBlendShapeWeight(int index, float value)
		{
			if (sharedMesh == null || index < 0 || index >= sharedMesh.blendShapeCount) return;
			weights[index] = value;
		}
		internal override Component CloneComponent()
		{
			var c = (SkinnedMeshRenderer)base.CloneComponent();
			c.weights = new Dictionary<int, float>(weights);
			return c;
		}
	}

	public class LineRenderer : Renderer
	{
		Vector3[] points = new Vector3[0];
		public Color startColor { get; set; } = Color.white;
		public Color endColor { get; set; } = Color.white;
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public int positionCount
		{
			get { return points.Length; }
			set { var p = new Vector3[Math.Max(0, value)]; Array.Copy(points, p, Math.Min(p.Length, points.Length)); points = p; }
		}
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
		public void SetVertexCount(int count) { positionCount = count; }
		public void SetPosition(int index, Vector3 position) { points[index] = position; }
		internal override Component CloneComponent()
		{
			var c = (LineRenderer)base.CloneComponent();
			c.points = (Vector3[])points.Clone();
			return c;
		}
	}

	/// <summary>Reading mesh gives this filter its own copy of the shared mesh, as Unity does.</summary>
	public class MeshFilter : Component
	{
		Mesh shared;
		bool instanced;
		public Mesh sharedMesh { get { return shared; } set { shared = value; instanced = false; } }
		public Mesh mesh
		{
			get
			{
				if (shared == null) { shared = new Mesh(); instanced = true; }
				if (!instanced) { shared = shared.Copy(); instanced = true; }
				return shared;
			}
			set { shared = value; instanced = true; }
		}
		internal override Component CloneComponent()
		{
			var c = (MeshFilter)base.CloneComponent();
			c.instanced = false;
			return c;
		}
	}

	/// <summary>Points are projected for real from the camera's position and rotation, its (vertical) field of view, viewport rect and the Screen size.</summary>
	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		/// <summary>The first enabled, active camera tagged "MainCamera".</summary>
		public static Camera main
		{
			get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.CompareTag("MainCamera")); }
		}
		/// <summary>The camera rendering now: none, since nothing renders.</summary>
		public static Camera current { get { return null; } }

		// The part of the screen the viewport rect covers.
		Rect PixelRect()
		{
			var r = rect;
			float x0 = Mathf.Clamp01(r.x), y0 = Mathf.Clamp01(r.y), x1 = Mathf.Clamp01(r.x + r.width), y1 = Mathf.Clamp01(r.y + r.height);
			return new Rect(x0 * Screen.width, y0 * Screen.height, (x1 - x0) * Screen.width, (y1 - y0) * Screen.height);
		}

		// Half width and height of the view at a distance in front of the camera.
		Vector2 HalfExtent(float distance)
		{
			var p = PixelRect();
			float h = distance * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(h * (p.height == 0f ? 1f : p.width / p.height), h);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			var t = transform;
			var local = Quaternion.Inverse(t.rotation) * (position - t.position);
			var e = HalfExtent(local.z);
			var p = PixelRect();
			return new Vector3(p.x + (0.5f + 0.5f * local.x / e.x) * p.width, p.y + (0.5f + 0.5f * local.y / e.y) * p.height, local.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			var p = PixelRect();
			float x = p.width == 0f ? 0f : (position.x - p.x) / p.width, y = p.height == 0f ? 0f : (position.y - p.y) / p.height;
			var e = HalfExtent(position.z);
			var local = new Vector3((x * 2f - 1f) * e.x, (y * 2f - 1f) * e.y, position.z);
			return transform.position + transform.rotation * local;
		}

		public void RenderWithShader(Shader shader, string replacementTag) { }
	}

	public static class RenderSettings
	{
		public static Material skybox { get; set; }
		public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
		public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; } = 300f;
	}
}
