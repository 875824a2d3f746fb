/*
 * Lets the user drag a puzzle part onto a board and drop it there. Dragging moves the first child
 * of the puzzle menu's temp folder, not this object, to the pointer. Each drag step asks
 * PuzzleMenu.checkFixArea whether the spot is placeable, invalid or the dust area, and updates the
 * part's display state. On release, a valid spot registers the part on the board and records its
 * nearest slot. An invalid spot only snaps the part, and the dust area destroys the selected part.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class DragDropNode : MonoBehaviour, IDragHandler, IEventSystemHandler, IBeginDragHandler, IEndDragHandler, IPointerExitHandler
{
	/// <summary>
	/// When true, the drag plane follows whatever UI rectangle the pointer is over.
	/// </summary>
	public bool dragOnSurfaces = true;

	private RectTransform m_DraggingPlane;

	private Vector3 stPos;

	private Vector3 gtPos;

	private PuzzleMenu pzObj;

	/// <summary>
	/// Part being moved; set by SetDraggedPosition and cleared after a successful placement.
	/// </summary>
	private Transform trCreated;

	private void Start()
	{
		GameObject gameObject = GameObject.Find("PuzzleMenu");
		if (gameObject != null)
		{
			this.pzObj = gameObject.GetComponent<PuzzleMenu>();
		}
	}

	private void Update()
	{
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		Canvas canvas = DragDropNode.FindInParents<Canvas>(base.gameObject);
		if (canvas == null)
		{
			Debug.Log("yk_canvas is null");
			return;
		}
		// A drag needs a Canvas above this object and a NodeController on it; if either is
		// missing, the drag stops before any part is moved.
		NodeController component = base.gameObject.GetComponent<NodeController>();
		if (component == null)
		{
			Debug.Log("yk_NodeController is null");
			return;
		}
		this.SetDraggedPosition(eventData);
		this.pzObj.setNowSelect(this.trCreated.gameObject);
	}

	public void OnDrag(PointerEventData data)
	{
		if (this.trCreated == null)
		{
			return;
		}
		this.SetDraggedPosition(data);
		PartsStatusInfo component = this.trCreated.gameObject.GetComponent<PartsStatusInfo>();
		// Resets z rotation to the part's stored nRot on every step, so dragging never changes its
		// angle.
		this.trCreated.eulerAngles = new Vector3(this.trCreated.eulerAngles.x, this.trCreated.eulerAngles.y, (float)component.nRot);
		// The state stays at error when there is no PuzzleMenu.
		PuzzleMenu.AreaState areaState = PuzzleMenu.AreaState.setNG;
		bool flag = false;
		if (this.pzObj != null)
		{
			areaState = this.pzObj.checkFixArea(this.trCreated, true);
		}
		if (areaState == PuzzleMenu.AreaState.setOK)
		{
			flag = component.setPartsStatus(PartsStatusInfo.ptState.floating);
		}
		if (areaState == PuzzleMenu.AreaState.setNG)
		{
			flag = component.setPartsStatus(PartsStatusInfo.ptState.error);
		}
		if (areaState == PuzzleMenu.AreaState.setDust)
		{
			flag = component.setPartsStatus(PartsStatusInfo.ptState.dust);
		}
		// The display is redrawn only when setPartsStatus reports true.
		if (flag)
		{
			component.changePartsStatusDisp();
		}
	}

	private void SetDraggedPosition(PointerEventData data)
	{
		// The cast test keeps non-UI transforms from becoming the plane; otherwise the previous
		// plane is reused.
		if (this.dragOnSurfaces && data.pointerEnter != null && data.pointerEnter.transform as RectTransform != null)
		{
			this.m_DraggingPlane = (data.pointerEnter.transform as RectTransform);
		}
		Vector3 vector;
		if (RectTransformUtility.ScreenPointToWorldPointInRectangle(this.m_DraggingPlane, data.position, data.pressEventCamera, out vector))
		{
			// Always re-reads child 0 of the temp folder, so the part must already be there when
			// the drag starts.
			this.trCreated = this.pzObj.folder_temp.transform.GetChild(0);
			this.trCreated.position = vector;
		}
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		if (this.trCreated == null || this.pzObj == null)
		{
			return;
		}
		// The area is checked again on release, and the three outcomes are handled in separate
		// branches.
		PuzzleMenu.AreaState areaState = this.pzObj.checkFixArea(this.trCreated, true);
		if (areaState == PuzzleMenu.AreaState.setOK)
		{
			// Snaps the part first, so the nearest slot is taken from the snapped position.
			Vector3 vector = this.pzObj.setFixedPosition(this.trCreated);
			this.trCreated.localPosition = new Vector3(vector.x, vector.y, vector.z);
			Debug.Log("セットしました");
			MotherBoardInfo2 motherBoard = this.pzObj.getMotherBoard().GetComponent<MotherBoardInfo2>();
			int nearPosition = motherBoard.getNearPosition(this.trCreated.localPosition);
			// Order: register on the fix area, mark the part as set, store its slot, refresh the
			// board info, then redraw.
			this.pzObj.setFixArea(this.trCreated);
			PartsStatusInfo partsStatus = this.trCreated.gameObject.GetComponent<PartsStatusInfo>();
			partsStatus.setPartsStatus(PartsStatusInfo.ptState.setting);
			partsStatus.setPartsIdx(nearPosition);
			motherBoard.setEcBoxInfo();
			partsStatus.changePartsStatusDisp();
			this.pzObj.setNowSelect(this.trCreated.gameObject);
			// Clearing trCreated makes OnDrag return early until the next drag sets it again.
			this.trCreated = null;
		}
		if (areaState == PuzzleMenu.AreaState.setNG)
		{
			// An invalid spot still snaps the part, but it is not registered and stays in
			// trCreated.
			Vector3 vector = this.pzObj.setFixedPosition(this.trCreated);
			this.trCreated.localPosition = new Vector3(vector.x, vector.y, vector.z);
			MotherBoardInfo2 motherBoard = this.pzObj.getMotherBoard().GetComponent<MotherBoardInfo2>();
			// Debug dump of the 25 board cells as five rows of five, indices i*5 to i*5+4.
			if (this.pzObj.isDB)
			{
				for (int i = 0; i < 5; i++)
				{
					Debug.Log(string.Concat(new object[]
					{
						"MB[",
						i * 5,
						"]:",
						motherBoard.getLayoutInfo(i * 5),
						" MB[",
						i * 5 + 1,
						"]:",
						motherBoard.getLayoutInfo(i * 5 + 1),
						" MB[",
						i * 5 + 2,
						"]:",
						motherBoard.getLayoutInfo(i * 5 + 2),
						" MB[",
						i * 5 + 3,
						"]:",
						motherBoard.getLayoutInfo(i * 5 + 3),
						" MB[",
						i * 5 + 4,
						"]:",
						motherBoard.getLayoutInfo(i * 5 + 4)
					}));
				}
			}
			this.pzObj.setNowSelect(this.trCreated.gameObject);
			Debug.Log("セット出来ません");
		}
		if (areaState == PuzzleMenu.AreaState.setDust)
		{
			// Uses the current selection to reach the node that created it; that node's isCreate
			// is cleared before the part is destroyed and deselected.
			GameObject nodeCtrl = this.pzObj.getNowSelect().GetComponent<PartsStatusInfo>().nodeCtrl;
			if (nodeCtrl != null)
			{
				NodeController nodeController = nodeCtrl.GetComponent<NodeController>();
				if (nodeController != null)
				{
					nodeController.isCreate = false;
					UnityEngine.Object.Destroy(this.pzObj.getNowSelect());
					this.pzObj.setNowSelect(null);
				}
			}
		}
	}

	public void OnPointerExit(PointerEventData eventData)
	{
	}

	/// <summary>
	/// Checks go itself, then walks up the parents until a T is found; returns null for a null
	/// object or when no T exists.
	/// </summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null)
		{
			return (T)((object)null);
		}
		T result = go.GetComponent<T>();
		if (result != null)
		{
			return result;
		}
		Transform transform = go.transform.parent;
		while (transform != null && result == null)
		{
			result = transform.gameObject.GetComponent<T>();
			transform = transform.parent;
		}
		return result;
	}
}
