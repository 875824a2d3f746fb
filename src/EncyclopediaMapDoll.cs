/*
 * Drives one character icon on the relation map: its entry and floating motion, its press
 * animation and its click. SetDollData or SetIconVisible restarts the motion, and Update advances
 * it each frame. The icon eases from a fixed center point to its basic position, then drifts
 * around that position one random leg at a time. Pointer handling starts after the first arrival:
 * pressing turns the frame and enlarges the face, releasing turns it back and then turns the dots,
 * and a click waits for that before firing the Button's onClick. The GameObject must also carry a
 * Button and an OnClickSound.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using NORVIRIX;

/// <summary>
/// 図鑑地図画面ドールクラス
/// </summary>
public class EncyclopediaMapDoll : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
    /// <summary>
    /// クリックサウンド
    /// </summary>
    [SerializeField]
    private OnClickSound OnClickSound;

    /// <summary>
    /// キャラクター顔アイコン
    /// </summary>
    [Header("キャラクター顔アイコン")]
    [SerializeField]
    private Image FaceImage;

    /// <summary>
    /// 相関図遷移時アイコン移動スピード
    /// </summary>
    [Header("相関図遷移時アイコン移動スピード")]
    [SerializeField]
    private float ToMapPositionSpeed;

    /// <summary>
    /// ふよふよアイコン移動スピード
    /// </summary>
    [SerializeField]
    [Header("ふよふよアイコン移動スピード")]
    private float ToRandomPositionSpeed;

    /// <summary>
    /// アニメーション用回転Gameobject
    /// </summary>
    [Header("アニメーション用")]
    [SerializeField]
    private Transform Move2;

    /// <summary>
    /// アニメーション用回転Gameobject
    /// </summary>
    [SerializeField]
    private Transform Move3;

    /// <summary>
    /// アニメーション用回転Gameobject
    /// </summary>
    [SerializeField]
    private Transform Move4;

    /// <summary>
    /// アニメーション用キャラクター拡大
    /// </summary>
    [SerializeField]
    private Transform CharaIcon;

    /// <summary>
    /// フレームアニメーション速度
    /// </summary>
    [SerializeField]
    private float FrameAnimationSpeed;

    /// <summary>
    /// ドットアニメーション速度
    /// </summary>
    [SerializeField]
    private float DotAnimationSpeed;

    /// <summary>
    /// 相関図中央位置
    /// </summary>
    private readonly Vector2 RelationPositionCenter = new Vector2(120, 10);

    /// <summary>
    /// 固定移動位置
    /// </summary>
    private Vector2 TargetPosition = Vector2.zero;

    /// <summary>
    /// 浮遊移動位置
    /// </summary>
    private Vector2 RandomPosition = Vector2.zero;

    /// <summary>
    /// 移動開始位置。フローティングモードで、次の移動先が決定したときに入る。
    /// </summary>
    private Vector2 MoveStartPosition;

    /// <summary>
    /// 基本位置
    /// </summary>
    private Vector2 BasicPosition;

    /// <summary>
    /// 移動するとき回転度。
    /// </summary>
    private float MoveRotateZ = 5.0f;

    /// <summary>
    /// 移動フレーム回転度最大値。
    /// </summary>
    private float MoveFrameRotateMax = 120f;

    /// <summary>
    /// 移動ドット回転度最大値。
    /// </summary>
    private float MoveDotRotateMax = 90f;

    /// <summary>
    /// ドール定義
    /// </summary>
    public DollRelationMap.DollDefine Define { get; private set; }

    /// <summary>
    /// ドール相関定義
    /// </summary>
    public DollRelationMap.DollRelationDefine _DollRelationDefine { get; private set; }

    /// <summary>
    /// 顔アイコンの位置。指定された自分のCharacterIdと合致していればほかの相関図へ遷移する。
    /// </summary>
    public int BasicId { get; set; }

    /// <summary>
    /// 自分自身のページ数
    /// </summary>
    public int Page { get; private set; }

    /// <summary>
    /// 入手済みかどうか
    /// </summary>
    public bool IsHave { get; private set; }

    /// <summary>
    /// 相関図のアニメーションを行っているかどうか
    /// </summary>
    public bool IsAnimation { get; set; }

    /// <summary>
    /// キャラクター移動状態
    /// </summary>
    public FloatingStates FloatingState { get; set; }

    /// <summary>
    /// 浮遊モード経過時間
    /// </summary>
    private float FloatingStateTime;
    /// <summary>
    /// Length in seconds of the current motion phase, compared against FloatingStateTime: 0.5 to
    /// 0.8 for the entry move and 3 to 5 for each floating leg.
    /// </summary>
    private float NextFloatingMoveTime;

    /// <summary>
    /// ページ移動前のドールステート
    /// </summary>
    private FloatingStates oldFloatingState = FloatingStates.None;

    /// <summary>
    /// クリック済みか
    /// </summary>
    private bool isMoveNextScene;

    /// <summary>
    /// 遷移コルーチン実行中か
    /// </summary>
    private bool isClickRunning;

    /// <summary>
    /// 移動時次フレーム回転角度
    /// </summary>
    private float nextrotateZ;
    /// <summary>
    /// 移動時前フレーム回転角度
    /// </summary>
    private float backrotateZ;
    /// <summary>
    /// 押しているかどうか
    /// </summary>
    private bool isPush;

    /// <summary>
    /// 移動中かどうか
    /// </summary>
    private bool isMove;

    /// <summary>
    /// フレーム回転角度
    /// </summary>
    private float moveFrameRotateZ = 0.0f;

    /// <summary>
    /// ドット回転角度
    /// </summary>
    private float moveDotRotateZ = 0.0f;

    /// <summary>
    /// キャラクター移動状態
    /// </summary>
    public enum FloatingStates
    {
        /// <summary>
        /// None stops UpdateDollPosition from moving the icon; OnPointerDown uses it to hold the
        /// icon still while pressed.
        /// </summary>
        StartMoveToFixedPosition = 0,
        RandomMoving,
        None,
    }

    private void Awake()
    {
        // Init disables the Button and OnClickSound, so they stay off until MoveNextScene enables
        // them briefly.
        Init();

        IsAnimation = true;
    }

    /// <summary>
    /// 初期化
    /// </summary>
    private void Init()
    {
        // These are world rotations. Move3 starts at 270 so that MoveBack can add the same dot
        // angle to both dot transforms and keep the offset.
        Move2.rotation = Quaternion.Euler(0, 0, 0);
        Move3.rotation = Quaternion.Euler(0, 0, 270);
        Move4.rotation = Quaternion.Euler(0, 0, 0);
        CharaIcon.localScale = Vector3.one;

        nextrotateZ = 0;
        backrotateZ = 0;
        isPush = false;
        isMove = false;
        moveFrameRotateZ = 0;
        moveDotRotateZ = 0;

        //ボタンを押下不可にしておく
        this.gameObject.GetComponent<Button>().enabled = false;
        this.gameObject.GetComponent<OnClickSound>().enabled = false;
        // Pointer handlers and the press animation stay off until UpdateDollMoveToFixedPosition
        // sets this flag at the end of the entry move.
        isMoveNextScene = false;
    }

    private void Update()
    {
        UpdateDollPosition();

        if (isMoveNextScene == false)
        {
            return;
        }

        // There is nothing to animate when the icon is not pressed and MoveBack has already
        // cleared isMove.
        if (isMove == false && isPush == false)
        {
            return;
        }

        // The frame turns a fixed step per frame, not scaled by frame time, until it reaches
        // MoveFrameRotateMax.
        if (isPush == true && nextrotateZ < MoveFrameRotateMax)
        {
            //移動アニメーション
            MoveNext();
        }

        if (isPush == false)
        {
            //元に戻るアニメーション
            MoveBack();
        }
    }

    #region イベントトリガー
    public void OnPointerDown(PointerEventData eventData)
    {
        if (isMoveNextScene == false)
        {
            return;
        }

        // The floating state is saved and set to None so the icon holds still under the pointer,
        // and OnPointerUp restores it. This happens even when IsAnimation is false.
        oldFloatingState = FloatingState;
        FloatingState = FloatingStates.None;

        if (!IsAnimation)
        {
            return;
        }

        isPush = true;
        isMove = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (isMoveNextScene == false)
        {
            return;
        }

        FloatingState = oldFloatingState;
        oldFloatingState = FloatingStates.None;

        if (!IsAnimation)
        {
            return;
        }

        isPush = false;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (isMoveNextScene == false)
        {
            return;
        }

        if (!IsAnimation)
        {
            return;
        }

        // Blocks a second coroutine while one is running. The flag is cleared by
        // InitDollRandomMove and at the end of MoveNextScene.
        if (isClickRunning)
        {
            return;
        }

        isClickRunning = true;
        StartCoroutine(MoveNextScene());
    }

    private IEnumerator MoveNextScene()
    {
        // Waits one frame per pass while the icon is released but the return animation is still
        // running, so onClick fires only after the frame and dots settle.
        while (isMove == true && isPush == false)
        {
            yield return null;
        }

        //次へ遷移できるようにする
        this.gameObject.GetComponent<Button>().enabled = true;
        this.gameObject.GetComponent<OnClickSound>().enabled = true;

        // The Button and OnClickSound are enabled only around this call and are disabled right
        // after it.
        this.gameObject.GetComponent<Button>().onClick.Invoke();

        this.gameObject.GetComponent<Button>().enabled = false;
        this.gameObject.GetComponent<OnClickSound>().enabled = false;
        isClickRunning = false;
    }
    #endregion

    #region アニメーション
    /// <summary>
    /// 移動アニメーション
    /// </summary>
    public void MoveNext()
    {
        //フレーム回転角度
        nextrotateZ += MoveRotateZ * FrameAnimationSpeed;

        //移動回転最大値を超えている場合はその値を代入する
        if (nextrotateZ > MoveFrameRotateMax)
        {
            // Example: MoveRotateZ 5 and FrameAnimationSpeed 2 add 10 per frame, so the frame
            // reaches the 120 cap after 12 pressed frames.
            nextrotateZ = MoveFrameRotateMax;
        }

        moveFrameRotateZ = nextrotateZ;

        Move4.rotation = Quaternion.Euler(0, 0, -moveFrameRotateZ);
        CharaIcon.localScale = new Vector3(1.05f, 1.05f, 1.05f);
        // The dot angle is zeroed here, but Move2 and Move3 are rotated only in MoveBack. The dots
        // keep their last pose until MoveBack reaches its dot phase and turns them from 0.
        moveDotRotateZ = 0;
    }

    /// <summary>
    /// 元へ戻るアニメーション
    /// </summary>
    public void MoveBack()
    {
        // isEnd becomes true once the frame angle is back at 0, and it stays true on each later
        // call while the step is positive.
        bool isEnd = false;
        //前フレーム回転角度
        backrotateZ = MoveRotateZ * FrameAnimationSpeed;

        // The frame steps back by the amount MoveNext added and is clamped at 0. nextrotateZ is
        // also reset so the next press starts from 0.
        if (moveFrameRotateZ - backrotateZ <= 0)
        {
            moveFrameRotateZ = 0;
            nextrotateZ = 0;
            isEnd = true;
        }
        else
        {
            moveFrameRotateZ -= backrotateZ;
        }

        Move4.rotation = Quaternion.Euler(0, 0, -moveFrameRotateZ);
        CharaIcon.localScale = Vector3.one;

        // The dots turn only after the frame has fully returned.
        if (moveFrameRotateZ > 0)
        {
            return;
        }

        //ドット回転角度
        if ((moveDotRotateZ + MoveRotateZ * DotAnimationSpeed) > MoveDotRotateMax)
        {
            // Dots advance by MoveRotateZ × DotAnimationSpeed per frame up to 90. With a step of
            // 15 they go 15, 30 … 90, and the next call clamps to 90 and clears isMove, which ends
            // the animation and releases MoveNextScene.
            moveDotRotateZ = MoveDotRotateMax;

            if (isEnd)
            {
                isMove = false;
            }
        }
        else
        {
            moveDotRotateZ += MoveRotateZ * DotAnimationSpeed;
        }

        Move2.rotation = Quaternion.Euler(0, 0, 0 + moveDotRotateZ);
        Move3.rotation = Quaternion.Euler(0, 0, 270 + moveDotRotateZ);
    }
    #endregion
    #region Public

    /// <summary>
    /// ドールデータをセットする
    /// </summary>
    public void SetDollData(DollRelationMap.DollDefine _define, int _page, Vector2 _position, bool _isHave)
    {
        Define = _define;
        Page = _page;
        IsHave = _isHave;
        oldFloatingState = FloatingStates.None;

        // A missing sprite hides the face image instead of showing an empty one.
        if (_define.FaceSprite != null)
        {
            FaceImage.gameObject.SetActive(true);
            FaceImage.sprite = _define.FaceSprite;
        }
        else
        {
            FaceImage.gameObject.SetActive(false);
        }

        SetDollBasicPosition(_position);

        // Owned dolls get the default material and full alpha. For unowned dolls, the image's
        // material and color are left as they are.
        if (IsHave == true)
        {
            FaceImage.material = null;
            FaceImage.color = new Color(FaceImage.color.r, FaceImage.color.g, FaceImage.color.b, 1f);
        }

    }

    /// <summary>
    /// ドールの基本位置をセットする
    /// </summary>
    public void SetDollBasicPosition(Vector2 _position)
    {
        BasicPosition = _position;
        InitDollRandomMove();
    }

    /// <summary>
    /// ドールの移動・浮遊状態を初期化
    /// </summary>
    public void InitDollRandomMove()
    {
        // The icon jumps to the fixed center point and eases toward BasicPosition again.
        // isMoveNextScene is not cleared, so after the first arrival pointer events stay live
        // during later entry moves.
        transform.localPosition = RelationPositionCenter;
        isClickRunning = false;
        MoveStartPosition = RelationPositionCenter;
        TargetPosition = BasicPosition;
        FloatingState = FloatingStates.StartMoveToFixedPosition;
        FloatingStateTime = 0;
        NextFloatingMoveTime = Random.Range(0.5f, 0.8f);
    }

    private void UpdateDollPosition()
    {
        switch (FloatingState)
        {
            case FloatingStates.StartMoveToFixedPosition:
                UpdateDollMoveToFixedPosition();
                break;
            case FloatingStates.RandomMoving:
                UpdateDollRandomMove();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// ドールの中心から固定位置に移動。
    /// </summary>
    private void UpdateDollMoveToFixedPosition()
    {
        // Unscaled time keeps the motion going when Time.timeScale is changed or is 0.
        FloatingStateTime += Time.unscaledDeltaTime;

        // FloatingStateTime is not reset here. On the first RandomMoving frame it already exceeds
        // NextFloatingMoveTime, so SetNextRandomDestination picks the first floating leg at once.
        if (FloatingStateTime > NextFloatingMoveTime)
        {
            FloatingState = FloatingStates.RandomMoving;
            isMoveNextScene = true;
            return;
        }

        // This is the fraction of the entry duration elapsed; for example, 0.3 s of 0.6 s gives
        // 0.5.
        float persent = FloatingStateTime / NextFloatingMoveTime;
        // 移動基準点が中心から指定固定位置へ。
        transform.localPosition = Fade.Lerp(RelationPositionCenter, TargetPosition, persent, Easing.QuadOut);
    }

    /// <summary>
    /// ドールのランダム移動（浮遊モード遷移）。
    /// </summary>
    private void UpdateDollRandomMove()
    {
        FloatingStateTime += Time.unscaledDeltaTime;

        if (FloatingStateTime > NextFloatingMoveTime)
        {
            SetNextRandomDestination();
        }

        float persent = FloatingStateTime / NextFloatingMoveTime;
        // Each leg targets an offset around TargetPosition, the basic position, rather than around
        // the previous target, so the icon drifts but stays near its basic position.
        transform.localPosition = Fade.Lerp(MoveStartPosition, TargetPosition + RandomPosition, persent, Easing.SinInOut);
    }

    /// <summary>
    /// 次のランダムな移動先を決める。
    /// </summary>
    private void SetNextRandomDestination()
    {
        // The new leg starts where the icon is now, so switching legs causes no jump.
        MoveStartPosition = transform.localPosition;
        FloatingStateTime = 0;
        NextFloatingMoveTime = Random.Range(3f, 5f);

        //ランダム移動変数。今は約20ピクセルの範囲内で移動するようにしてある。
        RandomPosition = Random.insideUnitCircle * 20;
    }

    /// <summary>
    /// 図鑑アイコンの表示可否
    /// </summary>
    /// <param name="_page">現在のページ</param>
    /// <param name="_basicId">中心となるキャラID</param>
    public void SetIconVisible(int _page, int _basicId)
    {
        // 中心にいる人物の場合、表示しない
        if (_basicId == BasicId)
            return;

        // Showing an icon on the current page restarts its entry move. The center doll returned
        // above without any change to its active state.
        if (_page == Page)
            InitDollRandomMove();

        this.gameObject.SetActive(_page == Page);
    }
    #endregion
}
