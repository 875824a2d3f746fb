// Stand-in for Unity's ScrollRect: content moved by drags, inertia and normalised positions, computed for real from the rectangles, with its scrollbars kept in step.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// Scrolls content inside a view (viewport, else its own rectangle). Positions and bounds are taken in the view's
	/// space from the rectangles as the stand-in lays them out; onValueChanged fires in LateUpdate when the content moved.
	/// </summary>
	public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler, IDragHandler
	{
		public enum MovementType { Unrestricted, Elastic, Clamped }
		[Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

		[SerializeField] RectTransform m_Content;
		[SerializeField] bool m_Horizontal = true;
		[SerializeField] bool m_Vertical = true;
		[SerializeField] MovementType m_MovementType = MovementType.Elastic;
		[SerializeField] float m_Elasticity = 0.1f;
		[SerializeField] bool m_Inertia = true;
		/// <summary>
		/// Unity's ScrollRect exposes this as decelerationRate; this stub has no such property, so
		/// the rate stays at its serialized value.
		/// </summary>
		[SerializeField] float m_DecelerationRate = 0.135f;
		[SerializeField] RectTransform m_Viewport;
		/// <summary>
		/// Only a vertical scrollbar is kept; Unity's ScrollRect also has a horizontal scrollbar,
		/// whose size and value it updates the same way.
		/// </summary>
		[SerializeField] Scrollbar m_VerticalScrollbar;
		[SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

		Vector2 pointerStart, contentStart, velocityNow, prevPosition, prevViewSize, prevContentSize;
		bool isDragging;

		public RectTransform content { get { return m_Content; } set { m_Content = value; } }
		public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
		public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
		public MovementType movementType { get { return m_MovementType; } set { m_MovementType = value; } }
		public float elasticity { get { return m_Elasticity; } set { m_Elasticity = value; } }
		public bool inertia { get { return m_Inertia; } set { m_Inertia = value; } }
		public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
		public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
		public Vector2 velocity { get { return velocityNow; } set { velocityNow = value; } }

		public Scrollbar verticalScrollbar
		{
			get { return m_VerticalScrollbar; }
			set
			{
				if (m_VerticalScrollbar != null) m_VerticalScrollbar.onValueChanged.RemoveListener(SetVerticalNormalizedPosition);
				m_VerticalScrollbar = value;
				if (m_VerticalScrollbar != null && isActiveAndEnabled) m_VerticalScrollbar.onValueChanged.AddListener(SetVerticalNormalizedPosition);
			}
		}

		protected RectTransform viewRect { get { return m_Viewport != null ? m_Viewport : UIRect.Ensure(gameObject); } }

		protected override void OnEnable()
		{
			base.OnEnable();
			if (m_VerticalScrollbar != null) m_VerticalScrollbar.onValueChanged.AddListener(SetVerticalNormalizedPosition);
		}
		protected override void OnDisable()
		{
			if (m_VerticalScrollbar != null) m_VerticalScrollbar.onValueChanged.RemoveListener(SetVerticalNormalizedPosition);
			isDragging = false;
			velocityNow = Vector2.zero;
			base.OnDisable();
		}
		internal override void ResetClone() { base.ResetClone(); isDragging = false; velocityNow = prevPosition = prevViewSize = prevContentSize = Vector2.zero; }

		public override bool IsActive() { return base.IsActive() && m_Content != null; }

		// --- bounds, in the view's local space ---

		struct Box { public Vector2 min, max; public Vector2 size { get { return max - min; } } }

		Box ViewBounds()
		{
			var r = viewRect.rect;
			return new Box { min = new Vector2(r.x, r.y), max = new Vector2(r.x + r.width, r.y + r.height) };
		}
		Box ContentBounds()
		{
			if (m_Content == null) return new Box();
			var corners = new Vector3[4];
			m_Content.GetWorldCorners(corners);
			var view = viewRect;
			Vector2 min = new Vector2(float.MaxValue, float.MaxValue), max = new Vector2(float.MinValue, float.MinValue);
			foreach (var c in corners)
			{
				Vector3 p = view.InverseTransformPoint(c);
				min = new Vector2(Math.Min(min.x, p.x), Math.Min(min.y, p.y));
				max = new Vector2(Math.Max(max.x, p.x), Math.Max(max.y, p.y));
			}
			return new Box { min = min, max = max };
		}
		static float Get(Vector2 v, int axis) { return axis == 0 ? v.x : v.y; }
		static Vector2 With(Vector2 v, int axis, float f) { if (axis == 0) v.x = f; else v.y = f; return v; }

		// How far the content must move (in view space) so that it covers the view on the axes that scroll.
		Vector2 CalculateOffset(Vector2 delta)
		{
			var offset = Vector2.zero;
			if (m_MovementType == MovementType.Unrestricted || m_Content == null) return offset;
			Box view = ViewBounds(), cont = ContentBounds();
			for (int axis = 0; axis < 2; axis++)
			{
				if (axis == 0 ? !m_Horizontal : !m_Vertical) continue;
				float min = Get(cont.min, axis) + Get(delta, axis), max = Get(cont.max, axis) + Get(delta, axis);
				float vmin = Get(view.min, axis), vmax = Get(view.max, axis);
				// Content smaller than the view counts as view-sized, placed by its pivot (pivot 0 holds it at the start, 1 at the end).
				float excess = (vmax - vmin) - (max - min);
				if (excess > 0f)
				{
					min -= excess * Get(m_Content.pivot, axis);
					max = min + (vmax - vmin);
				}
				if (min > vmin) offset = With(offset, axis, vmin - min);
				else if (max < vmax) offset = With(offset, axis, vmax - max);
			}
			return offset;
		}

		// Moves the content by a view-space offset, converting into its parent's space.
		void MoveContent(Vector2 viewOffset)
		{
			if (m_Content == null || viewOffset.sqrMagnitude == 0f) return;
			var view = viewRect;
			Vector3 a = view.TransformPoint(Vector3.zero), b = view.TransformPoint(new Vector3(viewOffset.x, viewOffset.y, 0f));
			var parent = m_Content.parent;
			Vector3 d = parent == null ? b - a : parent.InverseTransformPoint(b) - parent.InverseTransformPoint(a);
			SetContentAnchoredPosition(m_Content.anchoredPosition + new Vector2(d.x, d.y));
		}

		protected virtual void SetContentAnchoredPosition(Vector2 position)
		{
			if (!m_Horizontal) position.x = m_Content.anchoredPosition.x;
			if (!m_Vertical) position.y = m_Content.anchoredPosition.y;
			if (position != m_Content.anchoredPosition) m_Content.anchoredPosition = position;
		}

		// --- normalised position ---

		public Vector2 normalizedPosition
		{
			get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
			set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); }
		}
		/// <summary>0 with the content's left edge at the view's left, 1 with its right edge at the view's right.</summary>
		public float horizontalNormalizedPosition { get { return GetNormalizedPosition(0); } set { SetNormalizedPosition(value, 0); } }
		/// <summary>0 with the content's bottom at the view's bottom, 1 with its top at the view's top.</summary>
		public float verticalNormalizedPosition { get { return GetNormalizedPosition(1); } set { SetNormalizedPosition(value, 1); } }
		void SetHorizontalNormalizedPosition(float value) { SetNormalizedPosition(value, 0); }
		void SetVerticalNormalizedPosition(float value) { SetNormalizedPosition(value, 1); }

		float GetNormalizedPosition(int axis)
		{
			if (m_Content == null) return 0f;
			Box view = ViewBounds(), cont = ContentBounds();
			float hidden = Get(cont.size, axis) - Get(view.size, axis);
			if (hidden <= 0f || Math.Abs(hidden) < 1e-5f) return Get(view.min, axis) > Get(cont.min, axis) ? 1f : 0f;
			return (Get(view.min, axis) - Get(cont.min, axis)) / hidden;
		}

		protected virtual void SetNormalizedPosition(float value, int axis)
		{
			if (m_Content == null) return;
			Box view = ViewBounds(), cont = ContentBounds();
			float hidden = Get(cont.size, axis) - Get(view.size, axis);
			float wantedMin = Get(view.min, axis) - value * hidden;
			float delta = wantedMin - Get(cont.min, axis);
			if (Math.Abs(delta) <= 0.01f) return;
			var before = m_Content.anchoredPosition;
			MoveContent(With(Vector2.zero, axis, delta));
			if (m_Content.anchoredPosition != before) velocityNow = With(velocityNow, axis, 0f);
		}

		// --- pointer events ---

		public virtual void OnInitializePotentialDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			velocityNow = Vector2.zero;
		}
		/// <summary>
		/// Only drags move the content here; there is no scroll-wheel handler or scrollSensitivity,
		/// unlike Unity's ScrollRect, which also scrolls in OnScroll.
		/// </summary>
		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
			Vector2 local;
			if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out local)) return;
			pointerStart = local;
			contentStart = m_Content.anchoredPosition;
			isDragging = true;
		}
		public virtual void OnEndDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			isDragging = false;
		}
		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!isDragging || eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
			Vector2 local;
			if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out local)) return;
			var target = contentStart + (local - pointerStart);
			var delta = target - m_Content.anchoredPosition;
			Vector2 offset = CalculateOffset(delta);
			target += offset;
			if (m_MovementType == MovementType.Elastic)
			{
				var view = ViewBounds();
				if (offset.x != 0f) target.x -= RubberDelta(offset.x, view.size.x);
				if (offset.y != 0f) target.y -= RubberDelta(offset.y, view.size.y);
			}
			SetContentAnchoredPosition(target);
		}
		static float RubberDelta(float overStretching, float viewSize)
		{
			if (viewSize == 0f) return overStretching;
			return (1f - 1f / (Math.Abs(overStretching) * 0.55f / viewSize + 1f)) * viewSize * Math.Sign(overStretching);
		}

		// --- per frame: inertia, elastic return, clamping, scrollbars and the change event ---

		protected virtual void LateUpdate()
		{
			if (m_Content == null) return;
			float dt = Time.unscaledDeltaTime;
			Vector2 offset = CalculateOffset(Vector2.zero);
			if (!isDragging && (offset != Vector2.zero || velocityNow != Vector2.zero))
			{
				Vector2 position = m_Content.anchoredPosition;
				for (int axis = 0; axis < 2; axis++)
				{
					float off = Get(offset, axis), v = Get(velocityNow, axis), p = Get(position, axis);
					if (m_MovementType == MovementType.Elastic && off != 0f)
					{
						// Springs back to the edge, critically damped over about `elasticity` seconds.
						float k = m_Elasticity <= 0f ? 1f : 1f - (float)Math.Exp(-dt * 4f / m_Elasticity);
						// The spring is a per-frame exponential step that snaps once within half a
						// unit, not Unity's Mathf.SmoothDamp with elasticity as the smooth time,
						// so elastic return is timed differently from Unity.
						float step = Math.Abs(off) < 0.5f ? off : off * k;
						p += step;
						v = dt > 0f ? step / dt : 0f;
						if (Math.Abs(off - step) < 0.5f) v = 0f;
					}
					else if (m_Inertia)
					{
						v *= (float)Math.Pow(m_DecelerationRate, dt);
						if (Math.Abs(v) < 1f) v = 0f;
						p += v * dt;
					}
					else v = 0f;
					position = With(position, axis, p);
					velocityNow = With(velocityNow, axis, v);
				}
				if (m_MovementType == MovementType.Clamped)
				{
					offset = CalculateOffset(position - m_Content.anchoredPosition);
					position += offset;
				}
				SetContentAnchoredPosition(position);
			}
			if (isDragging && m_Inertia && dt > 0f)
			{
				Vector2 newVelocity = (m_Content.anchoredPosition - prevPosition) / dt;
				velocityNow = Vector2.Lerp(velocityNow, newVelocity, dt * 10f);
			}
			Vector2 viewSize = ViewBounds().size, contentSize = ContentBounds().size;
			if (m_Content.anchoredPosition != prevPosition || viewSize != prevViewSize || contentSize != prevContentSize)
			{
				UpdateScrollbars();
				m_OnValueChanged.Invoke(normalizedPosition);
				prevPosition = m_Content.anchoredPosition;
				prevViewSize = viewSize;
				prevContentSize = contentSize;
			}
		}

		void UpdateScrollbars()
		{
			Box view = ViewBounds(), cont = ContentBounds();
			if (m_VerticalScrollbar != null)
			{
				// The handle size is the plain view-to-content ratio; Unity also shrinks it by how
				// far elastic content is pulled past an edge.
				m_VerticalScrollbar.size = cont.size.y > 0f ? Mathf.Clamp01(view.size.y / cont.size.y) : 1f;
				m_VerticalScrollbar.SetValueWithoutNotify(verticalNormalizedPosition);
			}
		}
	}
}
