/*
 * Classifies single-finger touch input each frame into tap, flick and slide, publishes the result
 * through read-only properties, and calls the matching Action delegates. Update clears every
 * per-frame flag first, then tracks one finger from the frame it appears, updating SlideVector and
 * OffsetFromStart. Only on the first frame with no touches after such tracking do FlickCheck and
 * TapCheck judge the gesture, both from the last position seen. Two or more fingers end tracking,
 * so a gesture with them is never judged; tracking begins again when one finger is left. Flags and
 * callbacks hold for the single frame in which the gesture is detected.
 */
using UnityEngine;
using System;

//プレイヤーの操作を扱うクラス
public class DollInputManager : MonoBehaviour {

    //------------------- 定数 ---------------------
    //フリックの時間制限
    const float FlickTime = 0.3f;
    //フリックとして認識される距離[インチ]
    const float FlickThresholdInch = 0.25f;
    //フリック方向の検出閾値
    const float FlickDirectionThreshold = 30f;

    //タップとして認識する時間[秒]
    const float TapThresholdTime = 0.3f;
    //タップとして認識する距離[インチ]
    const float TapThresholdInch = 0.1f;

    //ロングタップとして認識するまでの時間
    const float LongTapThresholdTime = 0.3f;

    //------------------- プロパティ -----------------

    //タップしたかどうか
    public bool IsTap { get; private set; }

    //ロングタップしたかどうか
    public bool IsLongTap { get; private set; }

    //ロングタップ時間に使うタイマー
    public float LongTapTime { get; private set; }

    //フリックしたかどうか
    public bool IsFlick { get; private set; }

    //フリック方向の取得
    public bool IsUpFlick { get { return isFlickDir[(int)IngameDefs.Direction.Up]; } }
    public bool IsDownFlick { get { return isFlickDir[(int)IngameDefs.Direction.Down]; } }
    public bool IsLeftFlick { get { return isFlickDir[(int)IngameDefs.Direction.Left]; } }
    public bool IsRightFlick { get { return isFlickDir[(int)IngameDefs.Direction.Right]; } }
    public bool IsUpLeftFlick { get { return isFlickDir[(int)IngameDefs.Direction.UpLeft]; } }
    public bool IsUpRightFlick { get { return isFlickDir[(int)IngameDefs.Direction.UpRight]; } }
    public bool IsDownLeftFlick { get { return isFlickDir[(int)IngameDefs.Direction.DownLeft]; } }
    public bool IsDownRightFlick { get { return isFlickDir[(int)IngameDefs.Direction.DownRight]; } }

    //指定方向のフリックを受け取る
    public bool IsFlickDir(IngameDefs.Direction dir)
    {
        // dir must be below IngameDefs.Direction.Max, since it indexes isFlickDir directly.
        return isFlickDir[(int)dir];
    }

    //8方向へのフリックをベクトルで受け取る
    public Vector2 FlickVector { get; private set; }

    //ドラッグしているかどうか
    public bool IsTouching { get; private set; }

    //タッチ中に何フレームかける間にどれだけ移動したか
    public Vector3 SlideVector { get; private set; }

    //タッチ開始からの移動距離
    public Vector3 OffsetFromStart { get; private set; }

    //タッチ開始時の位置
    public Vector3 TouchStartPos { get; private set; }

    //タップ、フリック判定に使う変数
    private Vector3 touchLastPos;   //前フレームでのタッチ位置
    /// <summary>
    /// Starts at 0 on the first frame a finger is seen and grows by Time.deltaTime on each later
    /// touched frame, so it measures the time from the first to the last frame with the finger
    /// down.
    /// </summary>
    private float touchTimer;       //タッチ開始からのタイマー
    /// <summary>
    /// Indexed by IngameDefs.Direction, so the array needs Max entries.
    /// </summary>
    private bool[] isFlickDir = new bool[(int)IngameDefs.Direction.Max];  //フリックの方向ごとの状態を記録

    //フリック判定に使う変数
    //UIを貫通して反応してしまうので注意
    private void FlickCheck(Vector3 currentPos)
    {
        // Called only on the release frame, so the offset runs from the first touched position to
        // the last touched one, and motion during the release frame itself is not included.
        Vector3 offsetPos = currentPos - TouchStartPos;

        //フリック時間を満たし移動量が閾値を超えたらフリックと判断
        if ((touchTimer <= FlickTime) && offsetPos.magnitude >= Screen.dpi * FlickThresholdInch)
        {
            // At 160 dpi the distance test needs at least 40 pixels (0.25 inch) within 0.3
            // seconds; where Screen.dpi reports 0 the threshold is 0 and any movement passes it.
            IsFlick = true;

            //上を0度として右回りでどっち方向にフリックしたか計算
            for (int i = (int)IngameDefs.Direction.Up; i < (int)IngameDefs.Direction.Max; i++)
            {
                // Directions are tried in enum order from Up, and the loop stops at the first one
                // within 30 degrees of the offset, so at most one direction flag is set; IsFlick
                // can still be true with no direction set.
                if (Vector2.Angle(offsetPos, IngameDefs.Vec2Dir[i]) < FlickDirectionThreshold)
                {
                    isFlickDir[i] = true;
                    break;
                }
            }
        }
    }

    //タップ判定に使う変数
    private void TapCheck(Vector3 currentPos)
    {
        // At 320 dpi a tap allows at most 32 pixels (0.1 inch) of travel and must last less than
        // 0.3 seconds.
        Vector3 offsetPos = currentPos - TouchStartPos;
        if (touchTimer < TapThresholdTime && offsetPos.magnitude <= Screen.dpi * TapThresholdInch)
        {
            IsTap = true;
        }
    }

	//--------------------------Updateメソッド-------------------------------

    //イベントアクション
    [HideInInspector]
    public Action IsTapAction;
    [HideInInspector]
    public Action IsLongTapAction;

    [HideInInspector]
    public Action IsUpFlickAction;
    [HideInInspector]
    public Action IsDownFlickAction;
    [HideInInspector]
    public Action IsLeftFlickAction;
    [HideInInspector]
    public Action IsRightFlickAction;
    [HideInInspector]
    public Action IsUpLeftFlickAction;
    [HideInInspector]
    public Action IsUpRightFlickAction;
    [HideInInspector]
    public Action IsDownLeftFlickAction;
    [HideInInspector]
    public Action IsDownRightFlickAction;

    /// <summary>
    /// Flags are cleared before input is read, so a gesture found on the release frame reads true
    /// only until the next Update.
    /// </summary>
    void Update()
    {
        //----------------各状態の初期化--------
        IsTap = false;
        IsFlick = false;
        IsLongTap = false;
        for (int i = 0; i < (int)IngameDefs.Direction.Max; i++) { isFlickDir[i] = false; }

        SlideVector = Vector3.zero;
        OffsetFromStart = Vector3.zero;

        //-------タッチ入力があった場合-------
        if (Input.touchCount == 1)
        {
            //最初のタッチを取得
            //※１つ目1つ目のタッチが離れられたらこれを参照してしまうので要注意
            Touch touch = Input.touches[0];
            
            //タッチの開始をとったら変数を初期化
            if (!IsTouching)
            {
                IsTouching = true;
                // touch.position is a Vector2 and is stored with z = 0, so every offset computed
                // from these positions stays in the screen plane.
                TouchStartPos = touch.position;
                touchLastPos = touch.position;
                touchTimer = 0f;

            } else if (IsTouching)
            {
                //タッチ中であればタイマー更新
                touchTimer += Time.deltaTime;
            }

            //タッチ位置差分と最初のタッチからの変位を取得
            Vector3 currentPos = touch.position;
            // SlideVector is the movement since the last frame, and is zero on the frame the touch
            // starts because touchLastPos was just set to the same point.
            SlideVector = currentPos - touchLastPos;
            OffsetFromStart = currentPos - TouchStartPos;

            //前フレームの位置情報更新-------
            touchLastPos = touch.position;

        }else if (Input.touchCount > 1)
        {
            //2本以上の指を認識して状態を解除する。

            IsTouching = false;

        }else
        {
            //タッチ入力が存在しない場合フリック判定実行
            //SlideVectorが毎フレーム更新される値なので補正して一定値で処理を実行

            if (IsTouching)
            {
                //タッチが離された瞬間
                //タッチの存在を検出するフラグがなくなるのでタップ、フリック判定を行います。
                FlickCheck(touchLastPos);
                // Both checks run on the same frame: with a nonzero dpi their distance ranges
                // cannot overlap, so a release is at most one of the two.
                TapCheck(touchLastPos);
            }

            // Cleared on every frame without touches, so the checks above run once per release.
            IsTouching = false;  //タッチフラグ更新

        }

        //--------------各アクション！-----------
        if (IsTap && IsTapAction != null) IsTapAction();
        if (IsLongTap && IsLongTapAction != null) IsLongTapAction();

        // Each delegate is called only on the frame its flag is set, and unassigned delegates are
        // skipped.
        if (IsUpFlick && IsUpFlickAction != null) IsUpFlickAction();
        if (IsDownFlick && IsDownFlickAction != null) IsDownFlickAction();
        if (IsLeftFlick && IsLeftFlickAction != null) IsLeftFlickAction();
        if (IsRightFlick && IsRightFlickAction != null) IsRightFlickAction();
        if (IsUpLeftFlick && IsUpLeftFlickAction != null) IsUpLeftFlickAction();
        if (IsUpRightFlick && IsUpRightFlickAction != null) IsUpRightFlickAction();
        if (IsDownLeftFlick && IsDownLeftFlickAction != null) IsDownLeftFlickAction();
        if (IsDownRightFlick && IsDownRightFlickAction != null) IsDownRightFlickAction();
    }


}
