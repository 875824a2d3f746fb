/*
 * Turns the first touch on screen into a virtual pad and a flick detector. Update drives
 * UpdateTap, which moves a small state machine from Untapped through Tapped and Moving by calling
 * PadTapStart, PadTapContinue and PadTapEnd as the touch begins, persists and ends. Each touch
 * sample goes into a 30-slot ring buffer with its unscaled time, and DetectEvasion reads that
 * buffer to measure release speed. While the touch moves, AverageVector is rebuilt from the
 * finger's offset from where the touch began. A fast release sets IsFlick and FlickVector, and
 * every end or cancel returns to Untapped through ResetStates.
 */
using UnityEngine;
using System.Collections.Generic;

public class IngameInputManager : IngameSingletonBase<IngameInputManager>
{
    private float MoveStartThresholdInches = 0.27f;

    // ----------------------------------------
    // 定数定義
    // ----------------------------------------
    private const float FlickThresholdInch = 0.25f;            
    private const float PuniconDistanceInch = 0.15f;            
    private const int InputRingbufferLength = 30;   //メモリを食いすぎないよう

    // ----------------------------------------
    // メンバ変数
    // ----------------------------------------
    private float PuniConDistance;
    /// <summary>
    /// Screen position where the current touch began; AverageVector and OffsetFromVirtualPadBase
    /// are measured from it, and unlike TapStartPosition it is never shifted by CalcHudCenterDelta.
    /// </summary>
    private Vector3 virtualPadBasePos;

    private bool _IsFlick = false;

    Vector3 _AverageVector;
    public bool IsFlick
    {
        set { _IsFlick = value; }
        get { return _IsFlick; }
    }
    public Vector3 AverageVector
    {
        get { return _AverageVector; }
        private set { _AverageVector = value; }
    }

    Vector3 _OffsetFromVirtualPadBase;
    public Vector3 OffsetFromVirtualPadBase
    {
        get { return _OffsetFromVirtualPadBase; }
        private set { _OffsetFromVirtualPadBase = value; }
    }


    float _TapStartTime;            /// <summary> タップ開始時間 </summary>
    float TapStartTime
    {
        get { return _TapStartTime; }
        set { _TapStartTime = value; }
    }

    private float _MoveStartThresholdPixelsSqr = -0.3f;
    /// <summary> 移動開始条件 (pixel)^2 </summary>
    private float MoveStartThresholdPixelsSqr
    {
        get { _MoveStartThresholdPixelsSqr = MoveStartThresholdInches * MoveStartThresholdInches * Screen.dpi * Screen.dpi; return _MoveStartThresholdPixelsSqr; }
    }

    /// <summary> 判定に使うフリックの回避判定閾値 </summary>
    private float _EvasionDetectThresholdSeconds = 0.3f;                         
    public float EvasionDetectThresholdSeconds
    {
        get { return _EvasionDetectThresholdSeconds; }
    }

    /// <summary> 両サイドの無効にするラインの大きさ。0.1が10%のマージン </summary>
    private float _ScreenEdgeMargin;
    public float ScreenEdgeMargin
    {
        get { return _ScreenEdgeMargin; }
    }

    Vector2 _TapStartPosition;                          //タップ開始座標ピクセル
    Vector2 TapStartPosition
    {
        get { return _TapStartPosition; }
        set { _TapStartPosition = value; }
    }

    Vector4 _ScreenEdgeMarginPixels;
    Vector4 ScreenEdgeMarginPixels                                          //画面両サイドの無効領域のピクセル座標
    {
        // Returns x and y as the low and high limits along the longer screen side, and z and w as
        // the same limits along the shorter side, so the values do not change with orientation; at
        // 1920x1080 with a margin of 0.1 they are 192, 1728, 108 and 972.
        get
        {
            Vector2 screenRes;

            if (Screen.width > Screen.height)
            {
                screenRes.x = Screen.width;
                screenRes.y = Screen.height;
            }
            else
            {
                screenRes.x = Screen.height;
                screenRes.y = Screen.width;
            }


            _ScreenEdgeMarginPixels.x = (float)screenRes.x * ScreenEdgeMargin;
            _ScreenEdgeMarginPixels.y = screenRes.x - _ScreenEdgeMarginPixels.x;

            _ScreenEdgeMarginPixels.z = (float)screenRes.y * ScreenEdgeMargin;
            _ScreenEdgeMarginPixels.w = screenRes.y - _ScreenEdgeMarginPixels.z;
            return _ScreenEdgeMarginPixels;
        }
    }

    public class InputBuffer
    {
        /// <summary> タップされた場所 </summary>
        public Vector2 TappedPosition;

        /// <summary> いつの時点かを記録する </summary>
        public float UnScaledTime;
    }

    public enum States
    {
        Untapped,
        Tapped,
        Moving,
        Flicked
    }

    private States _CurrentState;
    public States CurrentState
    {
        get { return IngameSingletonBase<IngameInputManager>.Instance._CurrentState; }
        set { IngameSingletonBase<IngameInputManager>.Instance._CurrentState = value; }
    }

    List<InputBuffer> _InputRingBuffer;
    List<InputBuffer> InputRingBuffer
    {
        get { return _InputRingBuffer; }
        set { _InputRingBuffer = value; }
    }

    int _InputRingBufferPointer;
    public static int InputRIngBufferPointer
    {
        get
        {
            return IngameSingletonBase<IngameInputManager>.Instance._InputRingBufferPointer;
        }
        private set
        {
            IngameSingletonBase<IngameInputManager>.Instance._InputRingBufferPointer = value;

            // Wraps the pointer back into 0–29, so writing 30 stores 0 and RegistBuffer keeps
            // cycling over the same 30 records.
            if (IngameSingletonBase<IngameInputManager>.Instance._InputRingBufferPointer >= IngameInputManager.InputRingbufferLength)
            {
                IngameSingletonBase<IngameInputManager>.Instance._InputRingBufferPointer = IngameSingletonBase<IngameInputManager>.Instance._InputRingBufferPointer % IngameInputManager.InputRingbufferLength;
            }
        }
    }

    /// <summary>
    /// Zeroes each record's time instead of removing records, so old samples fall before any
    /// positive cutoff in GetOldestAfterTimeBuffer; the next RegistBuffer writes slot 1.
    /// </summary>
    private void ClearRingBuffer()
    {
        InputRIngBufferPointer = 0;
        for (int i = 0; i < InputRingbufferLength; i++)
        {
            InputRingBuffer[i].UnScaledTime = 0.0f;
        }
    }

    // 指定時間以降のデータの内、一番古いインプットデータを参照
    private InputBuffer GetOldestAfterTimeBuffer(float _time)
    {
        // Starts from the newest record and replaces it with any record in slots 1 to 29 that is
        // stamped at or after _time and is older, which gives the earliest sample inside the
        // window; if no record qualifies, the newest one is returned.
        InputBuffer _gl_recur = InputRingBuffer[InputRIngBufferPointer];

        for (int i = 1; i < InputRingbufferLength; i++)
        {
            InputBuffer _gl = InputRingBuffer[i];

            // 記録時間が指定時間未満
            if (_gl.UnScaledTime < _time)
                continue;

            // より古いレコードを探し参照
            if (_gl.UnScaledTime < _gl_recur.UnScaledTime)
                _gl_recur = _gl;
        }

        return _gl_recur;
    }

    void Start() // 初期化
    {
        CurrentState = States.Untapped;

        // Fills all 30 slots up front, because RegistBuffer and ClearRingBuffer only index into
        // the list and never add to it.
        InputRingBuffer = new List<InputBuffer>(InputRingbufferLength);
        for (int i = 0; i < InputRingbufferLength; i++)
        {
            InputBuffer _gl_recur = new InputBuffer();
            InputRingBuffer.Add(_gl_recur);
        }


        // Drag length that maps to the full vector: 0.15 inch in pixels at the current dpi, or at
        // 100 dpi where the density is unknown and Screen.dpi is 0.
        PuniConDistance = PuniconDistanceInch * (Screen.dpi > 0 ? Screen.dpi : 100f);
    }

    void Update()
    {
        UpdateTap();
    }

    void UpdateTap()
    {
        // シングルタッチ変更

        if ( CurrentState == States.Untapped
            && Input.touchCount > 0 )
        {
            // Only the first touch is tracked. On the frame a touch begins, both blocks run:
            // PadTapStart sets Tapped, then the Began phase falls through to PadTapContinue, which
            // moves straight to Moving.
            Touch _touch = Input.touches[0];

            // タッチ開始
            PadTapStart(_touch.position);
        }

        // デフォルト状態でない
        if ( CurrentState != States.Untapped
            && Input.touchCount > 0 )
        {
            Touch _touch = Input.touches[0];
            // Ended goes through flick detection and Canceled resets without it. Any other phase
            // counts as continuing contact.
            if (_touch.phase == TouchPhase.Ended)
            {
                // タッチ終了
                PadTapEnd(_touch.position);
            }
            else if (_touch.phase == TouchPhase.Canceled)
            {
                ResetStates();
            }
            else
            {
                // タッチ継続
                PadTapContinue(_touch.position);
            }
        }
    }

    bool DetectWithinMargin(Vector2 _position)
    {
        // 横方向判定
        if (ScreenEdgeMarginPixels.x > _position.x || ScreenEdgeMarginPixels.y < _position.x)
        {
            return false;
        }
        // 縦方向判定
        if (ScreenEdgeMarginPixels.x > _position.y || ScreenEdgeMarginPixels.w < _position.y)
        {
            return false;
        }

        return true;
    }

    void PadTapStart( Vector2 _position )
    {
        // A touch that starts inside the edge margins is ignored and the state stays Untapped, so
        // the same touch is tested again on the next frame.
        if (!DetectWithinMargin(_position))
        {
            return;
        }

        TapStartPosition = _position;
        TapStartTime = Time.unscaledTime;
        CurrentState = States.Tapped;

        virtualPadBasePos = _position;

        // データ更新
        RegistBuffer(_position);
    }

    void PadTapContinue( Vector2 _position )
    {
        // 座標更新
        RegistBuffer(_position);

        // 移動ベクトルを計算
        Vector2 _padMoveVector = GetDeltaMove(_position);

        _padMoveVector = CalcHudCenterDelta(_padMoveVector);

        switch (CurrentState)
        {
            case States.Tapped:
                // タップはされた時点では判定しない
                CurrentState = States.Moving;
                break;
        }

        switch (CurrentState)
        {
            case States.Moving:
                UpdateAverateVector();
                break;
            case States.Tapped:
                break;
        }
    }

    public Vector2 FlickVector { get; private set; }

    void PadTapEnd( Vector2 _position )
    {
        if (CurrentState == States.Untapped)
            return;

        // DetectEvasion resets the state itself on a fast release, so Flicked is set only briefly
        // before the final ResetStates returns to Untapped.
        if (CurrentState != States.Flicked && DetectEvasion(_position))
        {
            CurrentState = States.Flicked;
            // フリックの移動方向
            Vector3 distance = _position - TapStartPosition;
            float distanceMagnitude = distance.magnitude;
            // The release must also lie at least 0.25 inch from TapStartPosition, which is 100
            // pixels at 400 dpi. FlickVector is the unit direction from start to release, and
            // within this class IsFlick is only ever set to true.
            if (distanceMagnitude >= (Screen.dpi * FlickThresholdInch))
            {
                IsFlick = true;
                FlickVector = distance / distanceMagnitude;
            }
            ResetStates();
        }
        else
        {
            ResetStates();
            return;
        }
    }

    /// <summary>
    /// 移動速度が実際よりも早くなるのを防ぐ
    /// </summary>
    /// <param name="_delta"></param>
    /// <returns></returns>
    Vector2 CalcHudCenterDelta(Vector2 _delta)
    {
        Vector2 _retVal = _delta;

        float maxBorder = Screen.height * 0.1f;         // HUD設定　中心からの最大距離　です
        // maxBorder is 10% of screen height, 108 px at 1080. A delta of (0, 200) is clamped to (0,
        // 108) and TapStartPosition moves by (0, -92), so the start point trails the finger at no
        // more than 108 px.
        if (_delta.sqrMagnitude >= (maxBorder * maxBorder))
        {
            // 最大距離よりはみ出した
            _retVal = _delta.normalized * maxBorder;

            // ズレをTapStartPositionの補正値として取得
            TapStartPosition = TapStartPosition - _delta + _retVal;
        }

        return _retVal;
    }

    Vector2 GetDeltaMove(Vector2 currentPosition)
    {
        Vector2 _retVal;

        _retVal = TapStartPosition - currentPosition;
        return _retVal;
    }

    void UpdateAverateVector()
    {
        Vector2 _AverageInputTouchPosition;
        Vector3 _nowVector;

        _AverageInputTouchPosition = Input.touches[0].position;

        OffsetFromVirtualPadBase = (Vector3)_AverageInputTouchPosition - virtualPadBasePos;

        // Scales the offset so that 0.8 × PuniConDistance maps to 5.1, then caps the length at
        // 5.1. At 200 dpi PuniConDistance is 30 px, so a 12 px offset gives 2.55, and a 48 px
        // offset gives 10.2, which is clamped to 5.1.
        _nowVector         = OffsetFromVirtualPadBase / (PuniConDistance * 0.8f) * 5.1f;

        if (_nowVector.magnitude > 5.1f)
        {
            _nowVector = _nowVector.normalized;
            _nowVector = _nowVector * 5.1f;
        }

        AverageVector = Vector3.zero;
        for (int i = 0; i < 1; i++)
        {
            AverageVector += _nowVector;
        }
        AverageVector /= 1;
    }

    //行った移動が、Toとは言い難い場合はTrueになる。
    bool DetectEvasion( Vector2 _position)
    {
        // Speed is the straight-line distance from the oldest sample in the last 0.3 s to the
        // release point, divided by the time since that sample.
        InputBuffer _compareBufData = GetOldestAfterTimeBuffer(Time.unscaledTime - EvasionDetectThresholdSeconds);

        Vector2 _distance = _position - _compareBufData.TappedPosition;
        float _speed = _distance.magnitude / (Time.unscaledTime - _compareBufData.UnScaledTime);

        // The threshold is 0.3 × dpi pixels per second, which is 90 px/s at 300 dpi; moving 60 px
        // in the final 0.2 s (300 px/s) counts as a flick.
        if (EvasionDetectThresholdSeconds * Screen.dpi < _speed)
        {
            ResetStates();
            return true;
        }

        return false;
    }

    // 状態をリセットする。
    private void ResetStates()
    {
        // Clears the samples and the pad output so the next touch starts fresh. This method reads
        // the first touch, and every caller only reaches it while a touch exists.
        ClearRingBuffer();
        CurrentState = States.Untapped;

        Vector3 _AverageInputTouchPosition;
        _AverageInputTouchPosition = Input.touches[0].position;

        OffsetFromVirtualPadBase = (Vector3)_AverageInputTouchPosition - virtualPadBasePos;

        AverageVector = Vector3.zero;
    }

    //Ring Buffer
    private void RegistBuffer(Vector2 _pos)
    {
        // Advances the pointer before writing, so it always indexes the newest sample, which
        // GetOldestAfterTimeBuffer uses as its starting candidate.
        InputRIngBufferPointer++;
        InputRingBuffer[InputRIngBufferPointer].TappedPosition = _pos;
        InputRingBuffer[InputRIngBufferPointer].UnScaledTime = Time.unscaledTime;

    }
}
