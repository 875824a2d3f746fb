// Stand-in for Unity's UI controls (Selectable, Button, Toggle, Slider, Scrollbar, Dropdown, InputField): their values and events with Unity's rules (clamping, interactable); pointer events come through ExecuteEvents.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// Only three colours are held; Unity's ColorBlock also has selected and disabled colours, a
	/// colour multiplier and a fade duration.
	/// </summary>
	[Serializable]
	public struct ColorBlock
	{
		[SerializeField] Color m_NormalColor;
		[SerializeField] Color m_HighlightedColor;
		[SerializeField] Color m_PressedColor;
		public Color normalColor { get { return m_NormalColor; } set { m_NormalColor = value; } }
		public Color highlightedColor { get { return m_HighlightedColor; } set { m_HighlightedColor = value; } }
		public Color pressedColor { get { return m_PressedColor; } set { m_PressedColor = value; } }
		public static ColorBlock defaultColorBlock
		{
			get
			{
				return new ColorBlock
				{
					m_NormalColor = new Color(1f, 1f, 1f, 1f),
					m_HighlightedColor = new Color(245f / 255f, 245f / 255f, 245f / 255f, 1f),
					m_PressedColor = new Color(200f / 255f, 200f / 255f, 200f / 255f, 1f)
				};
			}
		}
	}

	/// <summary>A control that can be interactable, pressed and selected; its colours and transition are held, not drawn.</summary>
	public class Selectable : UIBehaviour, IPointerDownHandler, ISelectHandler, IDeselectHandler
	{
		public enum Transition { None, ColorTint, SpriteSwap, Animation }

		/// <summary>
		/// Transition and colours are only stored; no state change here tints or swaps the target
		/// graphic, unlike Unity's Selectable.
		/// </summary>
		[SerializeField] Transition m_Transition = Transition.ColorTint;
		[SerializeField] ColorBlock m_Colors = ColorBlock.defaultColorBlock;
		[SerializeField] bool m_Interactable = true;
		[SerializeField] Graphic m_TargetGraphic;

		public Transition transition { get { return m_Transition; } set { m_Transition = value; } }
		public ColorBlock colors { get { return m_Colors; } set { m_Colors = value; } }
		public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; } }
		public Image image { get { return m_TargetGraphic as Image; } set { m_TargetGraphic = value; } }
		public bool interactable
		{
			get { return m_Interactable; }
			set
			{
				if (m_Interactable == value) return;
				m_Interactable = value;
				var es = EventSystem.current;
				if (!value && es != null && es.currentSelectedGameObject == gameObject) es.SetSelectedGameObject(null);
			}
		}

		/// <summary>Interactable, and no enabled CanvasGroup above turns interaction off (up to one that ignores its parents).</summary>
		public virtual bool IsInteractable()
		{
			if (!m_Interactable) return false;
			for (var t = transform; t != null; t = t.parent)
			{
				foreach (var g in t.GetComponents<CanvasGroup>())
				{
					if (!g.enabled) continue;
					if (!g.interactable) return false;
					if (g.ignoreParentGroups) return true;
				}
			}
			return true;
		}

		public virtual void Select()
		{
			var es = EventSystem.current;
			if (es == null || es.alreadySelecting) return;
			es.SetSelectedGameObject(gameObject);
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			var es = EventSystem.current;
			if (IsInteractable() && es != null) es.SetSelectedGameObject(gameObject, eventData);
		}
		public virtual void OnSelect(BaseEventData eventData) { }
		public virtual void OnDeselect(BaseEventData eventData) { }
	}

	/// <summary>A click (left button) invokes onClick when the button is active, enabled and interactable.</summary>
	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

		/// <summary>
		/// Only a left pointer click reaches Press here; Unity's Button also presses on a submit
		/// event from keyboard or gamepad.
		/// </summary>
		void Press()
		{
			if (!IsActive() || !IsInteractable()) return;
			m_OnClick.Invoke();
		}
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			Press();
		}
	}

	/// <summary>An on/off switch; a click flips it when interactable; a change fires onValueChanged.</summary>
	public class Toggle : Selectable, IPointerClickHandler
	{
		public enum ToggleTransition { None, Fade }
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }

		public ToggleTransition toggleTransition = ToggleTransition.Fade;
		public Graphic graphic;
		public ToggleEvent onValueChanged = new ToggleEvent();
		[SerializeField] bool m_IsOn;

		public bool isOn { get { return m_IsOn; } set { Set(value, true); } }

		/// <summary>
		/// Unlike Unity's Toggle, there is no toggle group and no public SetIsOnWithoutNotify, so
		/// every change made through isOn sends the callback.
		/// </summary>
		void Set(bool value, bool sendCallback)
		{
			if (m_IsOn == value) return;
			m_IsOn = value;
			PlayEffect(toggleTransition == ToggleTransition.None);
			if (sendCallback) onValueChanged.Invoke(m_IsOn);
		}

		// The check mark shows while on: its renderer alpha is 1, else 0.
		void PlayEffect(bool instant)
		{
			// The instant flag is ignored: alpha changes at once, where Unity cross-fades the
			// graphic's alpha over 0.1 seconds unless instant.
			if (graphic != null) graphic.canvasRenderer.SetAlpha(m_IsOn ? 1f : 0f);
		}

		protected override void OnEnable() { base.OnEnable(); PlayEffect(true); }

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			if (!IsActive() || !IsInteractable()) return;
			isOn = !isOn;
		}
	}

	static class UIMath
	{
		public static float InverseLerp(float a, float b, float v) { return a == b ? 0f : Mathf.Clamp01((v - a) / (b - a)); }
		public static bool Approximately(float a, float b) { return Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), 1e-45f * 8f); }
		public static float Round(float f) { return (float)Math.Round(f); }
		public static float Axis(Vector2 v, int axis) { return axis == 0 ? v.x : v.y; }

		/// <summary>Where the pointer lies along the axis of the rectangle, 0 at its start and 1 at its end.</summary>
		public static bool PointerFraction(RectTransform rect, PointerEventData eventData, int axis, out float fraction)
		{
			fraction = 0f;
			Vector2 local;
			if (rect == null || !RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, eventData.position, eventData.pressEventCamera, out local)) return false;
			var r = rect.rect;
			float start = axis == 0 ? r.x : r.y, size = axis == 0 ? r.width : r.height;
			if (size <= 0f) return false;
			fraction = Mathf.Clamp01((Axis(local, axis) - start) / size);
			return true;
		}

		// Sets a fill or handle rectangle's anchors along the axis to span [min, max] of its parent.
		public static void SetAnchors(RectTransform rt, int axis, float min, float max)
		{
			if (rt == null) return;
			Vector2 amin = rt.anchorMin, amax = rt.anchorMax;
			if (axis == 0) { amin.x = min; amax.x = max; } else { amin.y = min; amax.y = max; }
			rt.anchorMin = amin; rt.anchorMax = amax;
		}
	}

	/// <summary>A value between minValue and maxValue; a change fires onValueChanged; dragging sets it from the pointer.</summary>
	public class Slider : Selectable, IDragHandler, IInitializePotentialDragHandler
	{
		public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
		[Serializable] public class SliderEvent : UnityEvent<float> { }

		/// <summary>
		/// Only a handle is moved; Unity's Slider also sizes a fill rectangle and can round to
		/// whole numbers.
		/// </summary>
		[SerializeField] RectTransform m_HandleRect;
		[SerializeField] Direction m_Direction = Direction.LeftToRight;
		[SerializeField] float m_MinValue;
		[SerializeField] float m_MaxValue = 1f;
		[SerializeField] protected float m_Value;
		[SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

		public RectTransform handleRect { get { return m_HandleRect; } set { m_HandleRect = value; UpdateVisuals(); } }
		public Direction direction { get { return m_Direction; } set { m_Direction = value; UpdateVisuals(); } }
		public float minValue { get { return m_MinValue; } set { if (m_MinValue == value) return; m_MinValue = value; Set(m_Value, true); UpdateVisuals(); } }
		public float maxValue { get { return m_MaxValue; } set { if (m_MaxValue == value) return; m_MaxValue = value; Set(m_Value, true); UpdateVisuals(); } }
		public virtual float value
		{
			get { return m_Value; }
			set { Set(value, true); }
		}
		public float normalizedValue
		{
			get { return UIMath.Approximately(minValue, maxValue) ? 0f : UIMath.InverseLerp(minValue, maxValue, value); }
			set { this.value = minValue + (maxValue - minValue) * Mathf.Clamp01(value); }
		}
		public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
		public void SetValueWithoutNotify(float input) { Set(input, false); }

		int Axis { get { return m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft ? 0 : 1; } }
		bool Reversed { get { return m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom; } }

		protected virtual void Set(float input, bool sendCallback)
		{
			float v = Mathf.Clamp(input, minValue, maxValue);
			if (m_Value == v) return;
			m_Value = v;
			UpdateVisuals();
			if (sendCallback) m_OnValueChanged.Invoke(v);
		}

		protected override void OnEnable() { base.OnEnable(); Set(m_Value, false); UpdateVisuals(); }

		void UpdateVisuals()
		{
			float n = normalizedValue;
			if (m_HandleRect != null) { float p = Reversed ? 1f - n : n; UIMath.SetAnchors(m_HandleRect, Axis, p, p); }
		}

		bool MayDrag(PointerEventData eventData) { return IsActive() && IsInteractable() && eventData.button == PointerEventData.InputButton.Left; }
		/// <summary>
		/// No grab offset is kept: a press on the handle moves the value to the pointer, whereas
		/// Unity's Slider keeps where on the handle it was pressed.
		/// </summary>
		void UpdateDrag(PointerEventData eventData)
		{
			var area = (m_HandleRect != null ? m_HandleRect.parent : null) as RectTransform;
			float f;
			if (!UIMath.PointerFraction(area, eventData, Axis, out f)) return;
			normalizedValue = Reversed ? 1f - f : f;
		}
		public override void OnPointerDown(PointerEventData eventData)
		{
			if (!MayDrag(eventData)) return;
			base.OnPointerDown(eventData);
			UpdateDrag(eventData);
		}
		public virtual void OnDrag(PointerEventData eventData) { if (MayDrag(eventData)) UpdateDrag(eventData); }
		public virtual void OnInitializePotentialDrag(PointerEventData eventData) { eventData.useDragThreshold = false; }
	}

	/// <summary>A 0..1 value (stepped if numberOfSteps > 1) and a handle size; a change fires onValueChanged; dragging sets it from the pointer.</summary>
	public class Scrollbar : Selectable, IBeginDragHandler, IDragHandler, IInitializePotentialDragHandler
	{
		public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
		[Serializable] public class ScrollEvent : UnityEvent<float> { }

		[SerializeField] RectTransform m_HandleRect;
		[SerializeField] Direction m_Direction = Direction.LeftToRight;
		[SerializeField] float m_Value;
		[SerializeField] float m_Size = 0.2f;
		[SerializeField] int m_NumberOfSteps;
		[SerializeField] ScrollEvent m_OnValueChanged = new ScrollEvent();

		public RectTransform handleRect { get { return m_HandleRect; } set { m_HandleRect = value; UpdateVisuals(); } }
		public Direction direction { get { return m_Direction; } set { m_Direction = value; UpdateVisuals(); } }
		public float value
		{
			get { float v = m_Value; if (m_NumberOfSteps > 1) v = UIMath.Round(v * (m_NumberOfSteps - 1)) / (m_NumberOfSteps - 1); return v; }
			set { Set(value, true); }
		}
		public float size { get { return m_Size; } set { m_Size = Mathf.Clamp01(value); UpdateVisuals(); } }
		public int numberOfSteps { get { return m_NumberOfSteps; } set { m_NumberOfSteps = value; Set(m_Value, true); UpdateVisuals(); } }
		public ScrollEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
		public void SetValueWithoutNotify(float input) { Set(input, false); }

		int Axis { get { return m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft ? 0 : 1; } }
		bool Reversed { get { return m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom; } }

		void Set(float input, bool sendCallback)
		{
			float before = value;
			m_Value = Mathf.Clamp01(input);
			if (before == value) return;
			UpdateVisuals();
			if (sendCallback) m_OnValueChanged.Invoke(value);
		}

		protected override void OnEnable() { base.OnEnable(); Set(m_Value, false); UpdateVisuals(); }

		void UpdateVisuals()
		{
			if (m_HandleRect == null) return;
			float start = value * (1f - size);
			if (Reversed) UIMath.SetAnchors(m_HandleRect, Axis, 1f - start - size, 1f - start);
			else UIMath.SetAnchors(m_HandleRect, Axis, start, start + size);
		}

		bool MayDrag(PointerEventData eventData) { return IsActive() && IsInteractable() && eventData.button == PointerEventData.InputButton.Left; }
		void UpdateDrag(PointerEventData eventData)
		{
			var area = m_HandleRect == null ? null : m_HandleRect.parent as RectTransform;
			float f;
			if (!UIMath.PointerFraction(area, eventData, Axis, out f)) return;
			float v = size >= 1f ? 0f : Mathf.Clamp01((f - size / 2f) / (1f - size));
			value = Reversed ? 1f - v : v;
		}
		/// <summary>
		/// Empty here; Unity's Scrollbar records where on the handle the drag began, so its handle
		/// does not jump to centre on the pointer as it does in this stub.
		/// </summary>
		public virtual void OnBeginDrag(PointerEventData eventData) { }
		public virtual void OnDrag(PointerEventData eventData) { if (MayDrag(eventData)) UpdateDrag(eventData); }
		public virtual void OnInitializePotentialDrag(PointerEventData eventData) { eventData.useDragThreshold = false; }
	}

	/// <summary>A choice among options; setting value clamps it to the options, shows the option in the caption and fires onValueChanged.</summary>
	public class Dropdown : Selectable
	{
		[Serializable]
		public class OptionData
		{
			[SerializeField] string m_Text;
			public OptionData() { }
			public OptionData(string text) { m_Text = text; }
			public string text { get { return m_Text; } set { m_Text = value; } }
		}
		[Serializable]
		public class OptionDataList
		{
			[SerializeField] List<OptionData> m_Options = new List<OptionData>();
			public List<OptionData> options { get { return m_Options; } set { m_Options = value; } }
		}
		[Serializable] public class DropdownEvent : UnityEvent<int> { }

		/// <summary>
		/// The template is only held: this stub has no click handler and never builds an option
		/// list, unlike Unity's Dropdown, which shows a copy of the template when clicked.
		/// </summary>
		[SerializeField] RectTransform m_Template;
		[SerializeField] Text m_CaptionText;
		[SerializeField] int m_Value;
		[SerializeField] OptionDataList m_Options = new OptionDataList();
		[SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();

		public RectTransform template { get { return m_Template; } set { m_Template = value; } }
		public Text captionText { get { return m_CaptionText; } set { m_CaptionText = value; RefreshShownValue(); } }
		public List<OptionData> options { get { return m_Options.options; } set { m_Options.options = value; RefreshShownValue(); } }
		public DropdownEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
		public int value
		{
			get { return m_Value; }
			set
			{
				if (value == m_Value || options.Count == 0) return;
				m_Value = Mathf.Clamp(value, 0, options.Count - 1);
				RefreshShownValue();
				m_OnValueChanged.Invoke(m_Value);
			}
		}

		protected override void Start() { base.Start(); RefreshShownValue(); }

		/// <summary>Shows the current option's text in the caption.</summary>
		public void RefreshShownValue()
		{
			var data = options.Count > 0 ? options[Mathf.Clamp(m_Value, 0, options.Count - 1)] : null;
			if (m_CaptionText != null) m_CaptionText.text = data != null && data.text != null ? data.text : "";
		}
	}

	/// <summary>An editable text: setting text updates the label and placeholder and fires onValueChanged.</summary>
	public class InputField : Selectable
	{
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }

		[SerializeField] protected Text m_TextComponent;
		[SerializeField] protected Graphic m_Placeholder;
		[SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
		[SerializeField] protected string m_Text = "";

		public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; UpdateLabel(); } }
		public Graphic placeholder { get { return m_Placeholder; } set { m_Placeholder = value; UpdateLabel(); } }
		public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		public string text
		{
			get { return m_Text; }
			set
			{
				// No character limit, content type or line type trims the string, and nothing
				// types into it, unlike Unity's InputField, which filters text set here and edits
				// it from key input.
				if (m_Text == value) return;
				m_Text = value ?? "";
				UpdateLabel();
				m_OnValueChanged.Invoke(m_Text);
			}
		}

		void UpdateLabel()
		{
			if (m_Placeholder != null) m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
			if (m_TextComponent != null)
				m_TextComponent.text = m_Text;
		}

		protected override void OnEnable() { base.OnEnable(); UpdateLabel(); }
	}
}
