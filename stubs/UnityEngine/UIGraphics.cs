// Stand-in for Unity's UI canvas and graphics (Canvas, CanvasGroup, CanvasRenderer, RectTransformUtility, text enums, Graphic, Image, RawImage, Text): they hold colour, sprite, text and settings; nothing is drawn.
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	/// <summary>The root of a UI tree; it holds how and in what order it would draw.</summary>
	public sealed class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; }
		public Camera worldCamera { get; set; }
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public float scaleFactor { get; set; } = 1f;
	}

	/// <summary>Fades and gates a UI subtree: its alpha, whether it takes input and blocks raycasts.</summary>
	public sealed class CanvasGroup : Behaviour
	{
		float groupAlpha = 1f;
		public float alpha { get { return groupAlpha; } set { groupAlpha = Mathf.Clamp01(value); } }
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
		public bool ignoreParentGroups { get; set; }
	}

	/// <summary>What a graphic hands to the renderer: here only its colour and alpha multipliers.</summary>
	public sealed class CanvasRenderer : Component
	{
		Color tint = Color.white;
		public void SetColor(Color color) { tint = color; }
		public Color GetColor() { return tint; }
		public void SetAlpha(float alpha) { tint.a = alpha; }
	}

	/// <summary>Screen and rectangle conversions: with no camera (a screen-space overlay canvas) screen pixels are world units; with one, its projection is used.</summary>
	public static class RectTransformUtility
	{
		/// <summary>Where the ray through the screen point meets the rectangle's plane; false when it misses (or lies behind the camera).</summary>
		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = Vector3.zero;
			if (rect == null) return false;
			Vector3 origin, dir;
			if (cam == null) { origin = new Vector3(screenPoint.x, screenPoint.y, -100f); dir = Vector3.forward; }
			else
			{
				origin = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
				dir = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 1f)) - origin;
			}
			Vector3 normal = rect.rotation * Vector3.back;
			float denom = Vector3.Dot(dir, normal);
			if (Mathf.Abs(denom) < 1e-6f) return false;
			float t = Vector3.Dot(rect.position - origin, normal) / denom;
			if (cam != null && t < 0f) return false;
			worldPoint = origin + dir * t;
			return true;
		}

		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = Vector2.zero;
			Vector3 world;
			if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out world)) return false;
			localPoint = rect.InverseTransformPoint(world);
			return true;
		}
	}
}

namespace UnityEngine.UI
{
	static class UIRect
	{
		/// <summary>The object's RectTransform; a plain Transform is replaced by one in the same place of the hierarchy, as Unity does for UI components.</summary>
		public static RectTransform Ensure(GameObject go)
		{
			return go.transform as RectTransform ?? go.AddComponent<RectTransform>();
		}
	}

	/// <summary>Something a canvas would draw: colour, material, raycast target. It holds them; nothing is drawn.</summary>
	public abstract class Graphic : UIBehaviour
	{
		static Material defaultUI;
		static Texture2D white;
		[SerializeField] protected Material m_Material;
		[SerializeField] Color m_Color = Color.white;
		[SerializeField] bool m_RaycastTarget = true;

		public static Material defaultGraphicMaterial
		{
			get { if (defaultUI == null) defaultUI = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" }; return defaultUI; }
		}
		internal static Texture2D whiteTexture
		{
			get { if (white == null) white = new Texture2D(4, 4) { name = "UnityWhite" }; return white; }
		}

		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
		public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
		public virtual Material defaultMaterial { get { return defaultGraphicMaterial; } }
		public virtual Material material { get { return m_Material != null ? m_Material : defaultMaterial; } set { m_Material = value; } }
		public virtual Texture mainTexture { get { return whiteTexture; } }

		public RectTransform rectTransform { get { return UIRect.Ensure(gameObject); } }
		/// <summary>The nearest enabled canvas above (or on) this object.</summary>
		public Canvas canvas
		{
			get { return gameObject.GetComponentsInParent<Canvas>().FirstOrDefault(c => c.isActiveAndEnabled); }
		}
		public CanvasRenderer canvasRenderer
		{
			get { return GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>(); }
		}

		protected override void Awake() { UIRect.Ensure(gameObject); }

		public virtual void SetNativeSize() { }
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	/// <summary>A sprite with its drawing settings (fill, type, aspect).</summary>
	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }

		[SerializeField] Sprite m_Sprite;
		[SerializeField] Type m_Type = Type.Simple;
		[SerializeField] bool m_PreserveAspect;
		[SerializeField] float m_FillAmount = 1f;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		public Type type { get { return m_Type; } set { m_Type = value; } }
		public bool preserveAspect { get { return m_PreserveAspect; } set { m_PreserveAspect = value; } }
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
		public override Texture mainTexture
		{
			get { var s = m_Sprite; return s != null ? s.texture : whiteTexture; }
		}
		/// <summary>Sizes the rectangle to the sprite's pixel size.</summary>
		public override void SetNativeSize()
		{
			var s = m_Sprite;
			if (s == null) return;
			var rt = rectTransform;
			rt.anchorMax = rt.anchorMin;
			rt.sizeDelta = new Vector2(s.rect.width, s.rect.height);
		}
	}

	/// <summary>A texture.</summary>
	public class RawImage : MaskableGraphic
	{
		[SerializeField] Texture m_Texture;
		public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
		public override Texture mainTexture { get { return m_Texture != null ? m_Texture : whiteTexture; } }
		public override void SetNativeSize()
		{
			var tex = mainTexture;
			if (tex == null) return;
			var rt = rectTransform;
			rt.anchorMax = rt.anchorMin;
			rt.sizeDelta = new Vector2(tex.width, tex.height);
		}
	}

	/// <summary>A label: its string and font settings.</summary>
	public class Text : MaskableGraphic
	{
		[SerializeField] Font m_Font;
		[SerializeField] protected string m_Text = "";
		[SerializeField] int m_FontSize = 14;
		[SerializeField] float m_LineSpacing = 1f;
		[SerializeField] TextAnchor m_Alignment = TextAnchor.UpperLeft;

		/// <summary>Never null: setting null or "" gives "".</summary>
		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
		public Font font { get { return m_Font; } set { m_Font = value; } }
		public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
		public float lineSpacing { get { return m_LineSpacing; } set { m_LineSpacing = value; } }
		public TextAnchor alignment { get { return m_Alignment; } set { m_Alignment = value; } }
	}
}
