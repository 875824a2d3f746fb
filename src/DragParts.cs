/*
 * Lets a UI part be dragged on a puzzle board and then placed, returned or discarded when it is
 * released. OnBeginDrag finds the object named PuzzleMenu by name. It refuses to start during a
 * pinch or when an error is reported, and otherwise removes the part from the motherboard layout,
 * moves it into PuzzleMenu's temp folder and marks it selected. OnDrag moves the part by the
 * pointer's offset from the grab point and sets its status from PuzzleMenu.checkFixArea on each
 * event. OnEndDrag snaps the part to a fixed position, then sets it into the layout, recomputes
 * box info, or shows the delete button.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DragParts : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerExitHandler
{

    /// <summary>
    /// When true, the drag plane follows whichever RectTransform the pointer is over. When false,
    /// the enclosing canvas is used as the plane.
    /// </summary>
    public bool dragOnSurfaces = true;

    /// <summary>
    /// Set to the part itself once OnBeginDrag gets past its early checks, and cleared in
    /// OnEndDrag. OnDrag does nothing while it is null.
    /// </summary>
    private GameObject m_DraggingIcon;
    private RectTransform m_DraggingPlane;

    /// <summary>
    /// Part position and pointer world position captured at drag start. SetDraggedPosition adds the
    /// pointer's movement since then to stPos, so the part keeps its grab offset and is not centred
    /// under the pointer.
    /// </summary>
    private Vector3 stPos;
    private Vector3 gtPos;

    private GameObject m_PuzzleMenu;
    private Transform m_DraggedParts;


    // Use this for initialization
    void Start()
    {


    }

    // Update is called once per frame
    void Update()
    {
	
    }



    public void OnBeginDrag(PointerEventData eventData)
    {
        // The canvas is needed as the fallback drag plane; without one the drag never starts.
        var canvas = FindInParents<Canvas>(gameObject);
        if (canvas == null)
        {
            Debug.Log("canvas is null");
            return;
        }

        GameObject parent = GameObject.Find("PuzzleMenu");
        if (parent != null)
        {
            m_PuzzleMenu = parent;
            PuzzleMenu Gameparent = parent.GetComponent<PuzzleMenu>();

            // When PuzzleMenu reports an error for this part in its temp folder, the drag is not
            // started and no state is changed.
            if (Gameparent.getTempfolder_isError(this.gameObject))
            {
                return;

            }


        }



        // No drag begins while PuzzleMenu reports a pinch.
        if (m_PuzzleMenu.GetComponent<PuzzleMenu>().getIsPinch()) return;


        m_PuzzleMenu.GetComponent<PuzzleMenu>().setKariOki(false);



        m_DraggingIcon = gameObject;

        if (dragOnSurfaces)
            m_DraggingPlane = transform as RectTransform;
        else
            m_DraggingPlane = canvas.transform as RectTransform;

        Vector3 globalMousePos;
        // The pointer's screen position is projected onto the drag plane in world space, so that
        // later positions can be measured against it in the same space.
        RectTransformUtility.ScreenPointToWorldPointInRectangle(m_DraggingPlane, eventData.position, eventData.pressEventCamera, out globalMousePos);

        stPos = m_DraggingIcon.transform.position;
        gtPos = globalMousePos;

        // Both anchors are captured just before this call, so the first move is close to a zero
        // offset and the part does not jump.
        SetDraggedPosition(eventData);

        parent = m_PuzzleMenu;
        if (parent != null)
        {

            //SEバイブ
            SoundManager.PlaySE(SeNo.se022);





            //特定オブジェクト内にこのパーツが何もない場合は操作可能となる
            PuzzleMenu Gameparent = parent.GetComponent<PuzzleMenu>();
            // If any other child of the temp folder is in error status, the method returns here
            // after the sound has played. The part then stays where it is, keeps its layout entry
            // and is not marked selected.
            if (Gameparent.folder_temp.transform.childCount > 0)
            {
                for (int i = 0; i < Gameparent.folder_temp.transform.childCount; i++)
                {
                    Transform child = Gameparent.folder_temp.transform.GetChild(i);
                    if (child.gameObject != this.gameObject)
                    {
                        if (child.gameObject.GetComponent<PartsStatusInfo>().getPartsStatus() == PartsStatusInfo.ptState.error)
                        {
                        
                            return;
                        }
                    }


                }
            }


            MotherBoardInfo2 mb_Info = Gameparent.getMotherBoard().GetComponent<MotherBoardInfo2>();
            mb_Info.removeLayoutInfo(this.gameObject);


            // worldPositionStays is false, so the part's local position, rotation and scale are
            // kept relative to the temp folder.
            this.transform.SetParent(Gameparent.folder_temp.transform, false);


            PartsStatusInfo pts_info = this.gameObject.GetComponent<PartsStatusInfo>();

            pts_info.setPartsStatus(PartsStatusInfo.ptState.selected);
            pts_info.changePartsStatusDisp();

            Gameparent.setNowSelect(this.gameObject);
        }

    }

    public void OnDrag(PointerEventData data)
    {
        if (m_DraggingIcon != null)
        {



            // The error check runs again on every drag event, so a part in that state stops
            // following the pointer.
            GameObject parent = GameObject.Find("PuzzleMenu");
            if (parent != null)
            {
                PuzzleMenu Gameparent = parent.GetComponent<PuzzleMenu>();
                if (Gameparent.getTempfolder_isError(this.gameObject))
                {
                    return;

                }
            }

            float _addY = 0;

            SetDraggedPosition(data);

            PartsStatusInfo pts_info = this.gameObject.GetComponent<PartsStatusInfo>();

            // X rotation is forced to zero (_addY is always 0), Y is kept, and Z is taken from the
            // part's stored nRot on every event.
            transform.eulerAngles = new Vector3(_addY, transform.eulerAngles.y, pts_info.nRot);


            //エリアの外はアウト
            PuzzleMenu.AreaState area_ans = PuzzleMenu.AreaState.setNG;
            bool isOk = false;
     

            parent = GameObject.Find("PuzzleMenu");
            if (parent != null)
            {
                // Passes false during the drag; OnEndDrag passes true for its checks.
                area_ans = parent.GetComponent<PuzzleMenu>().checkFixArea(this.transform, false);
            }


            // Compares against the enum's zero value; whichever AreaState that is shows the part
            // as selected.
            if (area_ans == 0)
            {
                isOk = pts_info.setPartsStatus(PartsStatusInfo.ptState.selected);

            }


            if (area_ans == PuzzleMenu.AreaState.setNG)
            {
                isOk = pts_info.setPartsStatus(PartsStatusInfo.ptState.error);
            }

            
            if (area_ans == PuzzleMenu.AreaState.setDust)
            {
                isOk = pts_info.setPartsStatus(PartsStatusInfo.ptState.dust);
            }




            // The display is redrawn only when setPartsStatus returns true. For any other area
            // value isOk stays false and nothing is redrawn.
            if (isOk == true)
            {
                pts_info.changePartsStatusDisp();
            }


        }

    }


    /// <summary>
    /// ドラッグ中の固定位置
    /// </summary>
    /// <param name="data"></param>
    private void SetDraggedPosition(PointerEventData data)
    {

        // With surface dragging, the plane switches to the RectTransform currently under the
        // pointer before projecting.
        if (dragOnSurfaces && data.pointerEnter != null && data.pointerEnter.transform as RectTransform != null)
            m_DraggingPlane = data.pointerEnter.transform as RectTransform;

        var rt = m_DraggingIcon.GetComponent<RectTransform>();
        Vector3 globalMousePos;
        // If the projection fails, the part stays where it is for this event.
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(m_DraggingPlane, data.position, data.pressEventCamera, out globalMousePos))
        {
            // Example: the grab was at pointer (100, 50) with the part at (10, 20). The pointer is
            // now at (130, 40), so x = 30, y = -10 and the part moves to (40, 10). Z keeps the
            // part's current depth.
            float x = globalMousePos.x - gtPos.x;
            float y = globalMousePos.y - gtPos.y;



            rt.position = new Vector3(stPos.x + x, stPos.y + y, rt.position.z);



        }


    }

    /// <summary>
    /// ドラッグ終了した時の処理を行う
    /// </summary>
    /// <param name="eventData"></param>
    public void OnEndDrag(PointerEventData eventData)
    {
        // Cleared first so that OnDrag ignores further events until the next OnBeginDrag sets it
        // again.
        m_DraggingIcon = null;


        GameObject parent = GameObject.Find("PuzzleMenu");
        if (parent != null)
        {
            PuzzleMenu Gameparent = parent.GetComponent<PuzzleMenu>();
            MotherBoardInfo2 mb_Info = Gameparent.getMotherBoard().GetComponent<MotherBoardInfo2>();

            //枠外はもとに戻す
            PuzzleMenu.AreaState area_ans = PuzzleMenu.AreaState.setNG;
            area_ans = Gameparent.checkFixArea(this.transform, true);

            //SEハイド
            SoundManager.PlaySE(SeNo.se023);

            // An NG drop gets one retry: the part is snapped to the position returned by
            // setFixedPosition and the area is checked again, so a drop that snaps into a valid
            // spot is accepted.
            if (area_ans == PuzzleMenu.AreaState.setNG)
            {
                //調整してみる
                Vector3 prm = Gameparent.setFixedPosition(this.gameObject.transform);
                this.gameObject.transform.localPosition = new Vector3(prm.x, prm.y, prm.z);
                area_ans = Gameparent.checkFixArea(this.transform, true);
            }

            if(area_ans == PuzzleMenu.AreaState.OK_AREA)
            {
                // The nearest layout index is taken from the position before snapping. The part is
                // then snapped, its X rotation is zeroed, and its status is set to setting with
                // that index.
                int idx = mb_Info.getNearPosition(this.gameObject.transform.localPosition);
                Vector3 prm = Gameparent.setFixedPosition(this.gameObject.transform);
                this.gameObject.transform.localPosition = new Vector3(prm.x, prm.y, prm.z);
                this.transform.localEulerAngles = new Vector3(0, this.transform.localEulerAngles.y, this.transform.localEulerAngles.z);
                
                Gameparent.setFixArea(this.transform);

                PartsStatusInfo pts_info = this.gameObject.GetComponent<PartsStatusInfo>();
                pts_info.setPartsStatus(PartsStatusInfo.ptState.setting);
                pts_info.setPartsIdx(idx);
                pts_info.changePartsStatusDisp();

                Gameparent.setNowSelect(this.gameObject);
                // After placement, PuzzleMenu saves, refreshes the puzzle status and the parts and
                // doll panels, and runs effect processing for this part. m_DraggedParts holds the
                // transform passed to it.
                Gameparent.saveCompleteParts(false);

                Gameparent.update_puzzleStatus();

                Gameparent.setPartsPrefab_ShowParam();
                Gameparent.setDollPrefab_ShowParam(null);

                m_DraggedParts = this.transform;
                Gameparent.setEffectpartsData_Process(m_DraggedParts, pts_info);


            }


            // Still NG after the retry: the part is moved to the snapped position and the
            // motherboard's box info is recomputed.
            if (area_ans == PuzzleMenu.AreaState.setNG)
            {


                PartsStatusInfo pts_info = this.gameObject.GetComponent<PartsStatusInfo>();
                PartsStatusInfo.ptState ptStatus = pts_info.getPartsStatus();


                Vector3 prm = Gameparent.setFixedPosition(this.gameObject.transform);
                this.gameObject.transform.localPosition = new Vector3(prm.x, prm.y, prm.z);



                // With isDB set, the 25 layout entries at indices 0 to 24 are logged, five per
                // line.
                if (Gameparent.isDB == true)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        Debug.Log("MB[" + i * 5 + "]:" + mb_Info.getLayoutInfo(i * 5) + " MB[" + (i * 5 + 1) + "]:" + mb_Info.getLayoutInfo(i * 5 + 1) +
                            " MB[" + (i * 5 + 2) + "]:" + mb_Info.getLayoutInfo(i * 5 + 2) + " MB[" + (i * 5 + 3) + "]:" + mb_Info.getLayoutInfo(i * 5 + 3) +
                            " MB[" + (i * 5 + 4) + "]:" + mb_Info.getLayoutInfo(i * 5 + 4));

                    }
                }


                mb_Info.setEcBoxInfo();





            }


            //パーツ消し入れ
            if (area_ans == PuzzleMenu.AreaState.setDust)
            {

                // A drop in the discard area only shows the delete button; the part itself is not
                // removed here.
                Gameparent.setDeleteButton();
            }





        }
        else
        {
            Debug.Log("PuzzleMenu見つからない");
        }
    }


    public void OnPointerExit(PointerEventData eventData)
    {

    }



    /// <summary>
    /// Returns the first T on go or on its ancestors, walking up the transform chain. Returns null
    /// for a null go or when no ancestor has a T. Example: a part under Panel under Canvas returns
    /// the Canvas two levels up.
    /// </summary>
    static public T FindInParents<T>(GameObject go) where T : Component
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
