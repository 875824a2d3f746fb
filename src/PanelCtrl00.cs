/*
 * Lets the player pan, pinch-zoom, reset and tilt the board panel. Every frame, Update turns
 * two-finger touches into a clamped scale, reports the pinch state to PuzzleMenu, and then polls
 * DoubleTap; a double tap restores the start position and scale. Drags move the panel by the
 * pointer's offset from where the drag began, clamped to fixed local bounds, and are ignored while
 * a pinch is active. MovingMotherBoardStart toggles a stepped tilt-and-scale animation by
 * repeatedly invoking MovingMBUpdate until it reaches either end.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PanelCtrl00 : MonoBehaviour , IDragHandler, IBeginDragHandler, IEndDragHandler
{
	/// <summary>
	/// Must match the method's name, because InvokeRepeating and CancelInvoke look the method up by
	/// this string.
	/// </summary>
	private string updateFunc = "MovingMBUpdate";         //移動Update用
	[Tooltip("PuzzleMenuのGameObject")]
	[SerializeField] public GameObject m_rootMenu;

	private GameObject m_DraggingIcon;  // 実際にドラッグしているUIのこと
	private RectTransform m_DraggingPlane;  // ドラッグ中のUIが存在しているUI
	public bool dragOnSurfaces = true;  // 上記のUIを取得するフラグ

	private Vector3 orgScale;
	private Vector3 stPos;
	private Vector3 stLocalPos;

	private Vector3 gtPos;

	private float m_previous_pinch_distance;
	float fzoom;

	bool arroundHide;

	bool bMoving = false;

	/// <summary>
	/// The animation goes from angle 0 at scale 1.25 to angle 20 at scale 1.85, running every 0.025
	/// s.
	/// </summary>
	private float sCalSt = 1.25f;
	private float xRotSt = 0.0f;
	private float xRotEd = 20.0f;
	private float sCalEd = 1.85f;
	private float m_TmRepeat = 0.025f;
	private float rtAdd = 0;
	private float scAdd = 0;

	/// <summary>
	/// Bounds for the panel's localPosition that are enforced after each drag step.
	/// </summary>
	private float yupMax = -132f;
	private float ydnMax = -408f;
	private float xRMax = 468f;
	private float xLMax = -369f;

	/// <summary>
	/// Steps per animation. With the values above, each step adds 2 degrees and 0.06 scale.
	/// </summary>
	float invokeCount = 10f;
	int nIvStatus = 0; // 0:拡大 1:縮小
	private void Start()
	{
		m_rootMenu.GetComponent<PuzzleMenu>().setIsPinch(false);

		m_DraggingIcon = this.gameObject;
		stPos = m_DraggingIcon.transform.position;
		stLocalPos = m_DraggingIcon.transform.localPosition;
		transform.localEulerAngles = new Vector3(xRotSt, 0.0f, 0.0f);

		orgScale = transform.localScale;
		fzoom = orgScale.x;
	}
	private void Update()
	{
		//ピンチ操作　ダブルタップ更新
		calcCurrentZoom();
		updateDoubleTap();
	}

	public void MovingMotherBoardStart()
	{
		// Prevents a second InvokeRepeating from starting while an animation is still running.
		if (bMoving == true)
		{
			return;
		}

		//セット
		float aptm = m_TmRepeat;      //移動リピート時間
		float dlytm = 0f;                               //停止して動くまでの時間

		//MotherBoard移動Update用開始
		InvokeRepeating(updateFunc, dlytm, aptm);

		// Direction comes from the current angle: below 10 degrees tilts forward, otherwise tilts
		// back.
		if (this.transform.localEulerAngles.x < xRotEd * 0.5f)
		{
			nIvStatus = 0;
		}
		else
		{
			nIvStatus = 1;
		}

		if (nIvStatus == 0)
		{
			rtAdd = (xRotEd - xRotSt) / invokeCount;
			scAdd = (sCalEd - sCalSt) / invokeCount;
		}
		else
		{
			rtAdd = (xRotSt - xRotEd) / invokeCount;
			scAdd = (sCalSt - sCalEd) / invokeCount;
		}

		bMoving = true;
	}

	public void MovingMBUpdate()
	{
		Vector3 vs = transform.localScale;
		float xs = vs.x + scAdd;
		transform.localScale = new Vector3(xs, xs, xs);

		Vector3 v = transform.localEulerAngles;

		float x = v.x + rtAdd;
		transform.localEulerAngles = new Vector3(x, v.y, v.z);
		bool end = false;
		if (nIvStatus == 0)
		{
			// Snaps to the end values and stops once the angle is within half a step of xRotEd,
			// so in the usual case this runs on the last tick.
			if (x >= xRotEd - rtAdd * 0.5f)
			{
				transform.localScale = new Vector3(sCalEd, sCalEd, sCalEd);
				transform.localEulerAngles = new Vector3(xRotEd, 0f, 0f);
				nIvStatus = 1;
				bMoving = false;
				end = true;
			}
		}
		else
		{
			// Going back, rtAdd is -2, so the snap happens once x <= 0 + 1 = 1.
			if (x <= xRotSt - rtAdd * 0.5f)
			{
				transform.localScale = new Vector3(sCalSt, sCalSt, sCalSt);
				transform.localEulerAngles = new Vector3(xRotSt, 0.0f, 0.0f);
				nIvStatus = 0;
				bMoving = false;
				end = true;
			}
		}

		if(end)
		{
			//Updateを止める
			CancelInvoke(updateFunc);
		}
	}

	private void updateDoubleTap()
	{
		// Needs a DoubleTap component on the same object. A single tap only flips arroundHide.
		DoubleTap.tapState nTap = GetComponent<DoubleTap>().checkDoubleTap();

		if (nTap == DoubleTap.tapState.Single)
		{
			arroundHide = !arroundHide;
		}

		if (nTap == DoubleTap.tapState.Double)
		{
			gtPos = Vector3.zero;
			m_DraggingIcon.transform.position = stPos;
			m_DraggingIcon.transform.localPosition = stLocalPos;
			this.transform.localScale = orgScale;
			m_previous_pinch_distance = 0f;
		}
	}

	private void calcCurrentZoom()
	{
		//タッチが続くたびに更新
		Touch[] touches = Input.touches;
		if (touches.Length == 2)
		{
			Touch tou1 = touches[0];
			Touch tou2 = touches[1];
			//前回のフレームからのタッチ間距離
			float distance = Vector2.Distance(tou1.position, tou2.position);

			if (tou1.phase == TouchPhase.Began || tou2.phase == TouchPhase.Began)
			{
				// Resetting the previous distance when a finger first lands makes that frame's
				// factor exactly 1, so the panel does not jump.
				m_previous_pinch_distance = distance;
			}

			// For example, fingers moving from 200 to 240 apart give (200-240)*-0.0025+1 = 1.1.
			// The scale is multiplied by that factor, then clamped to 0.75..1.5.
			fzoom = (m_previous_pinch_distance - distance) * -0.0025f + 1;

			//UIの縮尺に応じたスケールにする処理とか
			Transform tran = this.transform;
			Vector3 vec = tran.localScale;
			float set = Mathf.Clamp(vec.x * fzoom, 0.75f, 1.5f);
			vec.x = vec.y = vec.z = set;
			this.transform.localScale = vec;

			m_previous_pinch_distance = distance;

			m_rootMenu.GetComponent<PuzzleMenu>().setIsPinch(true);
		}
		else
		{
			m_rootMenu.GetComponent<PuzzleMenu>().setIsPinch(false);
		}
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		if (m_rootMenu.GetComponent<PuzzleMenu>().getIsPinch()) return;

		var canvas = FindInParents<Canvas>(gameObject);
		if (canvas == null) return;

		m_DraggingIcon = gameObject;
		if (dragOnSurfaces)
			m_DraggingPlane = transform as RectTransform;
		else
			m_DraggingPlane = canvas.transform as RectTransform;

		Vector3 tp;
		// gtPos is the world point under the pointer at drag start. SetDraggedPosition adds the
		// pointer's offset from it to stPos.
		RectTransformUtility.ScreenPointToWorldPointInRectangle(m_DraggingPlane, eventData.position, eventData.pressEventCamera, out tp);

		stPos = m_DraggingIcon.transform.position;
		gtPos = tp;

		SetDraggedPosition(eventData);
	}
	public void OnDrag(PointerEventData data)
	{
		if (m_rootMenu.GetComponent<PuzzleMenu>().getIsPinch()) return;

		SetDraggedPosition(data);
	}
	private void SetDraggedPosition(PointerEventData data)
	{
		if (m_rootMenu.GetComponent<PuzzleMenu>().getIsPinch()) return;

		// While dragOnSurfaces is set, the projection plane follows whatever UI element is under
		// the pointer.
		if (dragOnSurfaces && data.pointerEnter != null && data.pointerEnter.transform as RectTransform != null)
			m_DraggingPlane = data.pointerEnter.transform as RectTransform;

		var rt = m_DraggingIcon.GetComponent<RectTransform>();
		Vector3 ap;
		if (RectTransformUtility.ScreenPointToWorldPointInRectangle(m_DraggingPlane, data.position, data.pressEventCamera, out ap))
		{
			//ドラッグを始めたアイコンの座標に指の移動量を足して配置しなおす
			float xadd = ap.x - gtPos.x;
			float yadd = ap.y - gtPos.y;
			rt.position = new Vector3(stPos.x + xadd, stPos.y + yadd, rt.position.z);
			Vector3 set = rt.localPosition;

			//エリア外に移動した時は範囲内に戻す
			if (rt.localPosition.x > xRMax)
			{
				set.x = xRMax;
			}
			if (rt.localPosition.x < xLMax)
			{
				set.x = xLMax;
			}
			if (rt.localPosition.y > yupMax)
			{
				set.y = yupMax;
			}
			if(rt.localPosition.y < ydnMax)
			{
				set.y = ydnMax;
			}

			rt.localPosition = set;
		}
	}
	public void OnEndDrag(PointerEventData eventData)
	{
	}

	/// <summary>
	/// Checks go itself first, then each ancestor in turn, and returns the first T found, or null
	/// if none is found.
	/// </summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		var comp = go.GetComponent<T>();

		if (comp != null)
			return comp;

		Transform t = go.transform.parent;
		while (t != null && comp == null)
		{
			comp = t.gameObject.GetComponent<T>();
			t = t.parent;
		}
		return comp;
	}



}
