/*
 * Handles touches on one parts-list entry that also carries a pzN2_SoloController. Presses are
 * passed on to the list's scroll controller, and a release near the press point counts as a click
 * on the entry. In drag-challenge mode, Update classifies a held press, and a rightward swipe
 * wider than 7.5% of the screen creates a part object through OnLongTapItemButton and sets
 * isOnLongAxis. The drag callbacks then move that part and mark it ok, error or dust each frame.
 * On release they attach it to the motherboard, snap it back or pass it to the delete button.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class pzLongTapAxisControl : LongPressButton, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    [Tooltip("パーツ一覧表示部分のスクロールバー")]
    [SerializeField]
    public Scrollbar sliderBar;

    [Header("横にドラッグした時にパーツを作成するかどうか")]
    [Tooltip("横にドラッグした時のパーツ作成処理")]
    [SerializeField]
    private bool IsXDrag = true;
    [Header("縦にドラッグした時にスクロールさせるかどうか")]
    [Tooltip("縦にドラッグした時のスクロール処理")]
    [SerializeField]
    private bool IsYDrag = true;

    // ゲームオブジェクト関連
    private GameObject m_DraggingIcon;
    /// <summary>
    /// Rect used to turn screen points into world points; SetDraggedPosition swaps in the hovered
    /// rect when dragOnSurfaces is set.
    /// </summary>
    private RectTransform m_DraggingPlane;
    private Transform m_DraggedParts;
    /// <summary>
    /// Part object created by OnLongTapItemButton and dragged around; OnEndDrag clears it.
    /// </summary>
    private GameObject m_PartsItem;
    private GameObject m_PuzzleMenu;

    /// <summary>
    /// Press point and reference point in world space; OnBeginDrag sets both to the same value.
    /// </summary>
    private Vector3 stPos;
    private Vector3 gtPos;
    public bool dragOnSurfaces = true;

    private Text dbText;

    /// <summary>
    /// True between OnPointerDown and OnPointerUp; only then does Update run the swipe check.
    /// </summary>
    private bool OnPointer;         //タッチダウンが行われているかどうか
    private Vector2 BeginTouch;
    /// <summary>
    /// Press start point, set by OnPointerDown and set again on the first Update frame the button
    /// is held.
    /// </summary>
    private Vector3 BeginTouchAngle;
    private bool _IsTouch;          //タッチが行われているかどうか
    private bool isRotating;

    private float m_previous_pinch_distance;

    private float rotate_param = 10.0f;
    private float pos_param = 0.0075f;
    /// <summary>
    /// Set once the swipe has produced a part; every drag callback does nothing while it is false,
    /// and OnEndDrag clears it.
    /// </summary>
    public bool isOnLongAxis;
    private bool isStart;

    // Y移動時の判定
    private PointerScrollStates _PointerScrollState;    // ポインタースクロールの状態
    [SerializeField]
    private float PointerMoveThresholdInches = 0.1f;    // 縦移動または横移動と判定するための移動距離（インチ単位）

    private GeneralDialog infoDialog;

    /// <summary>
    /// Stays null when no object named PuzzleMenu exists; OnBeginDrag and OnDrag test for that
    /// before using it.
    /// </summary>
    private PuzzleMenu PuzzleMenuComponent
    {
        get;
        set;
    }

    private pzN2_SoloController SoloControllerComponent
    {
        get;
        set;
    }

    private float yScr_base_param = 1.0f;

    // ポインタースクロールの状態
    public enum PointerScrollStates
    {
        /// <summary>
        /// There is no None member, so Began is also the default state before any press.
        /// </summary>
        Began,      // タッチ開始
        Vertical,   // タッチ中（縦移動）
        Horizontal, // タッチ中（横移動）
    }

    private bool IsTouch
    {
        get
        {
            return _IsTouch;
        }
        set
        {
            if (value != _IsTouch) {
                _IsTouch = value;

            }
        }
    }

    void Awake()
    {
        // Looked up by name; the solo controller is only fetched when the menu is found.
        GameObject puzzleMenu = GameObject.Find("PuzzleMenu");

        if (puzzleMenu != null) {
            m_PuzzleMenu = puzzleMenu;
            PuzzleMenuComponent = m_PuzzleMenu.GetComponent<PuzzleMenu>();
            SoloControllerComponent = gameObject.GetComponent<pzN2_SoloController>();
        }
    }

    void Start()
    {
        if (!IsXDrag) {
            ScrollRect scrollRect = gameObject.GetComponent<ScrollRect>();
            if (scrollRect != null) {
                scrollRect.vertical = false;
                scrollRect.movementType = ScrollRect.MovementType.Clamped;
            }
        }
        isStart = true;
    }

    public void OnPointerDown()
    {
        OnPointer = true;
        BeginTouchAngle = Input.mousePosition;
        // Lets the list scroll while this entry is pressed; the OnTapUp call in OnPointerUp
        // returns the scroll controller to its idle state and starts inertia.
        PuzzleMenuComponent.ItemListScrollController.OnTapDown();
    }

    public void OnPointerUp()
    {
        OnPointer = false;
        PuzzleMenuComponent.ItemListScrollController.OnTapUp();

        if (SoloControllerComponent != null) {
            // A tap: the pointer moved less than PointerMoveThresholdInches since the press, e.g.
            // 0.1 in at 300 dpi is 30 px.
            if ((Input.mousePosition - BeginTouchAngle).sqrMagnitude < PointerMoveThresholdPixels * PointerMoveThresholdPixels) {
                SoloControllerComponent.OnClickItemButton();
            }
        }
    }

    void Update()
    {
        // ドラッグチャレンジモード以外の場合にはこの処理を行わない
        if (!GlobalUtility.isDragChallenge()) {
            return;
        }

        Touch[] touchs = Input.touches;
        // The first frame the button is held restarts classification from Began with a fresh start
        // point; releasing clears IsTouch, so the next press does the same.
        if (Input.GetButton("Fire1")) {
            if (!IsTouch) {
                BeginTouchAngle = Input.mousePosition;
                PointerScrollState = PointerScrollStates.Began;
                IsTouch = true;
            }
        } else {
            IsTouch = false;
        }

        if (OnPointer) {
            OnPointerScrollExec();
        }

        if (Input.GetButtonUp("Fire1"))
        {
            IsTouch = false;
            isRotating = false;
        }
    }

    private PointerScrollStates PointerScrollState
    {
        get { return _PointerScrollState; }
        set { _PointerScrollState = value; }
    }

    private void OnPointerScrollExec()
    {
        // Nothing further happens until the pointer passes the threshold and a direction is
        // chosen.
        if (PointerScrollState == PointerScrollStates.Began) {
            // 移動距離を見て縦移動か横移動かを判定する
            if (!UpdatePointerScrollStateMachine()) { return; }
        }
        if (IsYDrag && (PointerScrollState == PointerScrollStates.Vertical) && !isOnLongAxis) {
        }

        if (IsXDrag && (PointerScrollState == PointerScrollStates.Horizontal)) {
            // Horizontal travel must exceed 7.5% of screen width in either direction, e.g. 81 px
            // on a 1080 px wide screen.
            if ((Input.mousePosition.x - BeginTouchAngle.x) / Screen.width > 0.075f ||
    			(Input.mousePosition.x - BeginTouchAngle.x) / Screen.width < -0.075f) {
                // Only one part per press, only while the button is held, and not once the menu
                // records a sideways drag or a vertical list scroll.
                if (!isOnLongAxis && IsTouch && !PuzzleMenuComponent.IsXScroll && !PuzzleMenuComponent.IsYScroll) {
                    // Leftward swipes do nothing; only a rightward one creates a part.
                    if ((Input.mousePosition.x - BeginTouchAngle.x) < 0) {
                    } else {
                        // 長押しでパーツを作る
                        isOnLongAxis = true;
                        // The flag is set first and dropped again if the part can't be created.
                        if (!OnLongTapItemButton()) {
                            isOnLongAxis = false;
                        }
                        m_DraggingIcon = m_PartsItem;
                        // Without a part object there is nothing to drag, so the drag callbacks
                        // stay idle.
                        if (m_PartsItem == null) {
                            isOnLongAxis = false;
                            return;
                        }
                        // Stops the list controller from moving the content or running inertia
                        // while the part is dragged.
                        PuzzleMenuComponent.IsXScroll = true;
                        m_DraggingPlane = m_PartsItem.transform as RectTransform;
                    }
                }
            }
        }
    }

    // 画面の解像度の取得。0だった場合は100にする
    private float ScreenDpiSafe { get { return Mathf.Max(Screen.dpi, 100f); } }

    // 縦移動または横移動でチェックしてよいと判定するための移動距離の閾値
    private float PointerMoveThresholdPixels { get { return PointerMoveThresholdInches * ScreenDpiSafe; } }

    // 縦移動か横移動かを判定する
    private bool UpdatePointerScrollStateMachine()
    {

        // Offset from the press start, compared with the same threshold used for taps.
        Vector3 previousTouch = Input.mousePosition - BeginTouchAngle;

        // 単純に移動量で判定
        if (previousTouch.sqrMagnitude < PointerMoveThresholdPixels * PointerMoveThresholdPixels) {
            return false;
        }

        // スワイプを検出
        if (Mathf.Abs(previousTouch.x) > Mathf.Abs(previousTouch.y)) {
            // 横移動
            PointerScrollState = PointerScrollStates.Horizontal;
        } else {
            // 縦移動
            PointerScrollState = PointerScrollStates.Vertical;
        }

        return true;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Acts only after the swipe has created a part; the swipe code sets the icon and plane as
        // well, so OnDrag can still move the part when this call came first and returned.
        if (!isOnLongAxis) { return; }

        m_DraggingIcon = m_PartsItem;
        if (m_PartsItem == null) {
            return;
        }

        m_DraggingPlane = m_PartsItem.transform as RectTransform;

        // 選択ボタンの押下開始位置を保存
        Vector3 stScr;
        // Converts the press point into world space on the part's own rect.
        RectTransformUtility.ScreenPointToWorldPointInRectangle(m_DraggingPlane, eventData.position, eventData.pressEventCamera, out stScr);
        stPos = stScr;
        gtPos = stScr;

        SetDraggedPosition(eventData);

        if (PuzzleMenuComponent != null) {

            SoundManager.PlaySE(SeNo.se022);

            // If any other part already waiting in folder_temp is in the error state, setup stops
            // here, before this part is taken off the board.
            if (PuzzleMenuComponent.folder_temp.transform.childCount > 0) {
                for (int i = 0; i < PuzzleMenuComponent.folder_temp.transform.childCount; i++) {
                    Transform temp_t = PuzzleMenuComponent.folder_temp.transform.GetChild(i);
                    if (temp_t.gameObject != m_PartsItem) {
                        if (temp_t.gameObject.GetComponent<PartsStatusInfo>().getPartsStatus() == PartsStatusInfo.ptState.error) {
                            Debug.Log("folder_temp ERROR?");
                            return;
                        }
                    }
                }
            }
            MotherBoardInfo2 mbInfo2 = PuzzleMenuComponent.getMotherBoard().GetComponent<MotherBoardInfo2>();
            // Removes the part from the board's layout and moves it into folder_temp, keeping its
            // local values rather than its world position.
            mbInfo2.removeLayoutInfo(m_PartsItem);
            m_PartsItem.transform.SetParent(PuzzleMenuComponent.folder_temp.transform, false);

            PartsStatusInfo psInfo = m_PartsItem.GetComponent<PartsStatusInfo>();
            // Marks the part selected and makes it the menu's current selection.
            psInfo.setPartsStatus(PartsStatusInfo.ptState.selected);
            psInfo.changePartsStatusDisp();
            PuzzleMenuComponent.setNowSelect(m_PartsItem);
        }
    }

    public void OnDrag(PointerEventData data)
    {
        if (!isOnLongAxis) { return; }

        if (m_DraggingIcon != null) {
            if (PuzzleMenuComponent != null) {
                // While the menu reports this part in error inside folder_temp, the part is not
                // moved.
                if (PuzzleMenuComponent.getTempfolder_isError(m_PartsItem)) {
                    return;
                }
            }

            float disp_rota = 0.0f;

            SetDraggedPosition(data);

            PartsStatusInfo psInfo = m_PartsItem.GetComponent<PartsStatusInfo>();
            // Without a menu the area stays setNG, so the part shows the error state.
            PuzzleMenu.AreaState nArea = PuzzleMenu.AreaState.setNG;
            bool bStateChange = false;
            if (PuzzleMenuComponent != null) {
                nArea = PuzzleMenuComponent.checkFixArea(m_PartsItem.transform);
            }
            if (nArea == PuzzleMenu.AreaState.setOK) {
                // The display is refreshed only when setPartsStatus returns true.
                bStateChange = psInfo.setPartsStatus(PartsStatusInfo.ptState.selected);
            }
            if (nArea == PuzzleMenu.AreaState.setNG) {
                bStateChange = psInfo.setPartsStatus(PartsStatusInfo.ptState.error);
            }
            if (nArea == PuzzleMenu.AreaState.setDust) {
                bStateChange = psInfo.setPartsStatus(PartsStatusInfo.ptState.dust);
            }

            if (bStateChange) {
                psInfo.changePartsStatusDisp();
            }
        }
    }

    private void SetDraggedPosition(PointerEventData data)
    {
        // With dragOnSurfaces, the plane becomes whatever UI rect is under the pointer.
        if (dragOnSurfaces && data.pointerEnter != null && data.pointerEnter.transform as RectTransform != null) {
            m_DraggingPlane = data.pointerEnter.transform as RectTransform;
        }

        RectTransform rt = m_DraggingIcon.GetComponent<RectTransform>();
        Vector3 globalMousePos;
        // The icon moves by the pointer's travel since gtPos, added to stPos; both start equal, so
        // stPos = gtPos = (2, 3) and a pointer at (5, 1) give (5, 1).
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(m_DraggingPlane, data.position, data.pressEventCamera, out globalMousePos)) {
            float difX = globalMousePos.x - gtPos.x;
            float difY = globalMousePos.y - gtPos.y;
            rt.position = new Vector3(stPos.x + difX, stPos.y + difY, rt.position.z);
        }

        Vector3 ptMP = PuzzleMenuComponent.setMousePosToTemp(m_PartsItem.transform);
        // m_DraggingIcon and m_PartsItem are set to the same object, so this last assignment
        // decides where the part is this frame, z included.
        m_PartsItem.transform.position = globalMousePos;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!isOnLongAxis) { return; }

        // Cleared first, so every later return still leaves drag mode.
        isOnLongAxis = false;
        if (m_PartsItem == null) {
            return;
        }

        MotherBoardInfo2 mbInfo2 = PuzzleMenuComponent.getMotherBoard().GetComponent<MotherBoardInfo2>();

        PuzzleMenu.AreaState nArea = PuzzleMenu.AreaState.setNG;
        nArea = PuzzleMenuComponent.checkFixArea(m_PartsItem.transform, true);

        SoundManager.PlaySE(SeNo.se023);

        // A position off the board is snapped through setFixedPosition and checked again, which
        // can turn it into setOK.
        if (nArea == PuzzleMenu.AreaState.setNG) {
            //取り付け済み表示エリアにセットできない場合は戻す処理
            Vector3 ptI = PuzzleMenuComponent.setFixedPosition(m_PartsItem.transform);
            m_PartsItem.transform.localPosition = new Vector3(ptI.x, ptI.y, ptI.z);

            nArea = PuzzleMenuComponent.checkFixArea(m_PartsItem.transform, true);
        }

        if (nArea == PuzzleMenu.AreaState.setOK) {
            // Board slot nearest the current local position, taken before the snap below and
            // stored as the part's index.
            int nPos999 = mbInfo2.getNearPosition(m_PartsItem.transform.localPosition);

            Vector3 ptI = PuzzleMenuComponent.setFixedPosition(m_PartsItem.transform);
            m_PartsItem.transform.localPosition = new Vector3(ptI.x, ptI.y, ptI.z);
            // Zeroes the x rotation and keeps y and z.
            m_PartsItem.transform.localEulerAngles = new Vector3(0.0f, m_PartsItem.transform.localEulerAngles.y, m_PartsItem.transform.localEulerAngles.z);

            PuzzleMenuComponent.setFixArea(m_PartsItem.transform);

            PartsStatusInfo psInfo = m_PartsItem.GetComponent<PartsStatusInfo>();
            psInfo.setPartsStatus(PartsStatusInfo.ptState.setting);
            psInfo.setPartsIdx(nPos999);
            psInfo.changePartsStatusDisp();
            PuzzleMenuComponent.setNowSelect(m_PartsItem);

            PuzzleMenuComponent.saveCompleteParts(false);
            PuzzleMenuComponent.update_puzzleStatus();

            PuzzleMenuComponent.setPartsPrefab_ShowParam();
            PuzzleMenuComponent.setDollPrefab_ShowParam(null);

            m_DraggedParts = m_PartsItem.transform;

            PuzzleMenuComponent.setEffectpartsData_Process(m_DraggedParts, psInfo);
        }

        // Still off the board after the snap: the part is put back at the setFixedPosition result
        // and the box info is refreshed.
        if (nArea == PuzzleMenu.AreaState.setNG) {
            PartsStatusInfo psInfo = m_PartsItem.GetComponent<PartsStatusInfo>();
            PartsStatusInfo.ptState nPartsStatus = psInfo.getPartsStatus();
            //取り付け済み表示エリアにセットできない場合は戻す処理
            Vector3 ptI = PuzzleMenuComponent.setFixedPosition(m_PartsItem.transform);
            m_PartsItem.transform.localPosition = new Vector3(ptI.x, ptI.y, ptI.z);
            if (PuzzleMenuComponent.isDB) {
                // Debug dump of 25 layout slots, five per line; the third line lists slots 10 to
                // 14.
                for (int i = 0; i < 5; i++) {
                    Debug.Log("MB[" + i * 5 + "]:" + mbInfo2.getLayoutInfo(i * 5)
                                + " MB[" + (i * 5 + 1) + "]:" + mbInfo2.getLayoutInfo(i * 5 + 1)
                                + " MB[" + (i * 5 + 2) + "]:" + mbInfo2.getLayoutInfo(i * 5 + 2)
                                + " MB[" + (i * 5 + 3) + "]:" + mbInfo2.getLayoutInfo(i * 5 + 3)
                                + " MB[" + (i * 5 + 4) + "]:" + mbInfo2.getLayoutInfo(i * 5 + 4));
                }
            }

            mbInfo2.setEcBoxInfo();
        }
        if (nArea == PuzzleMenu.AreaState.setDust) {
            // A drop in the dust area is handed to the menu's setDeleteButton.
            PuzzleMenuComponent.setDeleteButton();
        }

        // Cleared after every completed drag, so the next swipe must create a new part.
        m_PartsItem = null;
    }

    /// <summary>
    /// Returns false, leaving m_PartsItem as it was, when the part can't be taken out; otherwise
    /// m_PartsItem holds a new part object.
    /// </summary>
    public bool OnLongTapItemButton()
    {
        GameObject mainCanvas = GameObject.Find("PuzzleMenu");
        SO_PartsBaseParam so_partsParam = gameObject.GetComponent<pzN2_SoloController>().so_partsParam;
        int i_index = gameObject.GetComponent<pzN2_SoloController>().i_index;

        SO_DollBoardParams so_dollboardParam = GlobalGameData.getNowSelectDoll();

        // Refused unless forced placement is on, when the part's i_usedID is positive and differs
        // from the selected doll's id; both dialog buttons only close the dialog.
        if (!GlobalUtility.isForcePartsSet() &&
            so_partsParam.i_usedID > 0 &&
            so_dollboardParam.i_id != so_partsParam.i_usedID) {

            infoDialog = mainCanvas.GetComponent<PartsDataLists>().m_Dialog.GetComponent<GeneralDialog>();
            UnityEngine.Events.UnityAction okAction = delegate
            {
                infoDialog.Close();
                return;
            };
            UnityEngine.Events.UnityAction cancelAction = delegate
            {
                infoDialog.Close();
                return;
            };
            infoDialog.ShowOkButton();
            infoDialog.Set("パーツ組み立て", "他で使用されています。",
                            TextAnchor.MiddleCenter,
                            string.Empty,
                            string.Empty,
                            okAction,
                            cancelAction);
            infoDialog.Open();
            return false;
        }

        // A part whose node isn't created yet just gets a new object.
        if (!mainCanvas.GetComponent<PuzzleMenu>().getNode(so_partsParam.id, i_index).isCreated) {
            m_PartsItem = mainCanvas.GetComponent<PuzzleMenu>().createGameObjectNewParts(i_index);
            Vector3 vpos;
            vpos = Input.mousePosition;
            vpos.z = 0;
            m_PartsItem.transform.position = gameObject.transform.position;
        } else {
            //tempに同じパーツがないか確認
            PuzzleMenu pzComp = mainCanvas.GetComponent<PuzzleMenu>();
            // Otherwise creation is refused if a part with the same id already sits in folder_temp
            // or folder_comp.
            if (pzComp.folder_temp.transform.childCount > 0) {
                for (int i = 0; i < pzComp.folder_temp.transform.childCount; ++i) {
                    Transform tempChild = pzComp.folder_temp.transform.GetChild(i);
                    if (tempChild != null) {
                        if (tempChild.gameObject.GetComponent<PartsStatusInfo>().so_PartsParam.id == so_partsParam.id) {
                            Debug.Log("folder_tempに同じのあり！？");
                            return false;
                        }
                    }
                }
            }
            //完成パーツに同じパーツがないか確認
            if (pzComp.folder_comp.transform.childCount > 0) {
                for (int i = 0; i < pzComp.folder_comp.transform.childCount; ++i) {
                    Transform compChild = pzComp.folder_comp.transform.GetChild(i);
                    if (compChild != null) {
                        if (compChild.gameObject.GetComponent<PartsStatusInfo>().so_PartsParam.id == so_partsParam.id) {
                            Debug.Log("folder_compに同じのあり！？");
                            return false;
                        }
                    }
                }
            }

            mainCanvas.GetComponent<PuzzleMenu>().getNode(so_partsParam.id, i_index).isCreated = false;
            m_PartsItem = mainCanvas.GetComponent<PuzzleMenu>().createGameObjectNewParts(i_index);
            Vector3 vpos;
            vpos = Input.mousePosition;
            vpos.z = 0;
            m_PartsItem.transform.position = gameObject.transform.position;
        }

        Vector3 vp;
        vp = Input.mousePosition;
        vp.z = 0;
        // Whichever branch ran, the part ends up at the mouse screen position with z 0, replacing
        // the entry position set above.
        m_PartsItem.transform.position = vp;

        // Refreshes the scroll view, the board's box info and the puzzle status after the new part
        // exists.
        mainCanvas.GetComponent<PuzzleMenu>().dispScrollViewStatus();

        MotherBoardInfo2 mbInfo2 = mainCanvas.GetComponent<PuzzleMenu>().getMotherBoard().GetComponent<MotherBoardInfo2>();
        mbInfo2.setEcBoxInfo();
        mainCanvas.GetComponent<PuzzleMenu>().update_puzzleStatus();

        return true;
    }

    /// <summary>
    /// Walks from go up through its parents and returns the first T found, or null for a null go or
    /// when none of them has one.
    /// </summary>
    public static T FindInParents<T>(GameObject go) where T : Component
    {
        if (go == null) { return null; }

        var comp = go.GetComponent<T>();

        if (comp != null) {
            return comp;
        }

        Transform t = go.transform.parent;
        while (t != null && comp == null) {
            comp = t.gameObject.GetComponent<T>();
            t = t.parent;
        }
        return comp;
    }

    /// <summary>
    /// Reads the value straight from the menu found in Awake.
    /// </summary>
    public float getScrollValueParam()
    {
        return PuzzleMenuComponent.getScrollValueParam();
    }
}
