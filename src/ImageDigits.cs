/*
 * Draws an integer with one Image per decimal digit, plus an optional arrow showing whether the
 * value is above or below the first value it was given. SetValue draws the first value at once and
 * records it as the baseline. Later calls go to SetValueGradually, which stores a start and a
 * target that Update animates each frame through UpdateValueLerp when lerping is enabled. Every
 * redraw passes through the CurrentDisplayingValue setter.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using NORVIRIX;

public class ImageDigits : MonoBehaviour
{
    [SerializeField] private bool _LerpDigitEnabled;
    [SerializeField] private Easing _LerpEasingMode;
    [SerializeField] private float _LerpSeconds;
    [SerializeField] private float _LerpDelaySeconds;
    /// <summary>
    /// Indexed by digit value, so element 0 must be the sprite for 0 and element 9 the sprite for
    /// 9.
    /// </summary>
    [SerializeField] private List<Sprite> _DigitSprites;

    /// <summary>
    /// Ordered from the ones place upward; the count caps how many digits can show.
    /// </summary>
    [SerializeField] private List<Image> _DigitImages;
    [SerializeField] private Image _UpDownImage; // 上下の画像
    [SerializeField] private Sprite _UpSprite;
    [SerializeField] private Sprite _DownSprite;

    /// <summary>
    /// -1 marks that nothing has been shown yet; the first shown value becomes the arrow's
    /// baseline.
    /// </summary>
    private int _InitialValue = -1;
    private int _CurrentDisplayingValue;

    // Lerp
    private int lerpStartValue;
    /// <summary>
    /// Seconds since the animation began, delay included; a decrease starts it already at the
    /// delay.
    /// </summary>
    private float lerpElapsedSeconds;
    private float lerpTargetSeconds;

    // DelaySeconds
    bool IsWaitingDelay;

    /////////////////////////////////////////////////////
    // properties
    /////////////////////////////////////////////////////
    public bool LerpDigitEnabled
    {
        get { return _LerpDigitEnabled; }
    }

    public Easing LerpEasingMode
    {
        get { return _LerpEasingMode; }
    }

    public float LerpSeconds
    {
        get { return _LerpSeconds; }
    }

    public float LerpDelaySeconds
    {
        get { return _LerpDelaySeconds; }
    }

    public List<Sprite> DigitSprites
    {
        get { return _DigitSprites; }
    }

    public List<Image> DigitImages
    {
        get { return _DigitImages; }
    }

    public Image UpDownImage // 上下の画像
    {
        get { return _UpDownImage; }
    }

    public Sprite UpSprite
    {
        get { return _UpSprite; }
    }

    public Sprite DownSprite
    {
        get { return _DownSprite; }
    }

    private int InitialValue
    {
        get { return _InitialValue; }
        set { _InitialValue = value; }
    }

    private int CurrentDisplayingValue
    {
        get
        {
            return _CurrentDisplayingValue;
        }
        // Before initialization, the first assignment always redraws, even when it equals the
        // default 0.
        set
        {
            // 変化がない時は無視
            if (value == _CurrentDisplayingValue && InitialValue != -1)
            {
                return;
            }

            // 現在表示している値を更新
            _CurrentDisplayingValue = value;

            // 数値表示更新
            UpdateCurrentDispValue();
        }
    }

    /////////////////////////////////////////////////////
    // functions
    /////////////////////////////////////////////////////
    private static int Power(int _base, int _power)
    {
        // Negative exponents give 0; for example, Power(10, 3) multiplies 1 by 10 three times to
        // reach 1000.
        if (_power < 0) { return 0; }

        int result = 1;
        for(int i=0; i<_power; ++i)
        {
            result *= _base;
        }

        return result;
    }

    private static int GetTotalDigitNumIn10(int _num)
    {
        int digit = 0; // 総桁数
        // Divides by 10 until nothing remains, so 1234 takes four steps; 0 takes none and is
        // raised to one digit below.
        for(int work=_num; work!=0; work/=10)
        {
            ++digit;
        }

        // もし総桁数が0なら1に
        if (digit == 0) { digit = 1; }

        return digit;
    }

    // 数値表示更新
    private void UpdateCurrentDispValue()
    {
        // 初期値設定
        if (InitialValue == -1)
        {
            InitialValue = CurrentDisplayingValue;
        }

        // 初期化
        foreach (var digitImage in DigitImages)
        {
            // Hiding every image first keeps positions above the highest digit off, so no leading
            // zeros show.
            digitImage.enabled = false;
        }

        // 総桁数
        int total_digit = GetTotalDigitNumIn10(CurrentDisplayingValue);

        // 表示する値
        // _DigitImages.Countより桁数が大きければ
        // _DigitImages.Countで扱える最大の値表示とする
        int workValue = CurrentDisplayingValue;
        if (DigitImages.Count < total_digit)
        {
            // With three images, 12345 becomes 10^3 - 1 = 999 across all three.
            workValue = Power(10, DigitImages.Count) - 1;
            total_digit = DigitImages.Count;
        }

        // Fills from the ones place: 407 sets images 0, 1 and 2 to 7, 0 and 4.
        for(int i=0; i<total_digit; ++i)
        {
            // 桁の値を取る
            int digit_value = workValue % 10;

            // 00x表示はさせたくないので上位の桁はソースにおいてenabled=falseにしておく
            // ただし、0のみの表示は一桁だけあるのでそれは省く
            DigitImages[i].enabled = true;
            DigitImages[i].sprite = DigitSprites[digit_value];

            // 桁を1つ下げる
            workValue /= 10;
        }

		// 初期値より大きい時は上矢印、小さい時は下矢印を表示
		if (UpDownImage != null)
		{
			// Compared with the first value shown, not the previous one, so a value that rises and
			// comes back hides the arrow.
			if (CurrentDisplayingValue > InitialValue)
			{
				UpDownImage.enabled = true;
				UpDownImage.sprite = UpSprite;
			}
			else if (CurrentDisplayingValue < InitialValue)
			{
				UpDownImage.enabled = true;
				UpDownImage.sprite = DownSprite;
			}
			else
			{
				UpDownImage.enabled = false;
			}
		}
    }

    public void SetValueDirect(int _value)
    {
        CurrentDisplayingValue = _value;
    }

    public void SetValue(int _value)
    {
        // 初期化済みか否か
        bool alreadyInitialized = (InitialValue != -1);

        if (!alreadyInitialized)
        {
            // 初期値なのでダイレクトに値を設定
            SetValueDirect(_value);
        }
        else
        {
            SetValueGradually(_value);
        }
    }

    /// <summary>
    /// Without lerping, a target set by SetValueGradually is never displayed.
    /// </summary>
    void Update()
    {
        if (LerpDigitEnabled)
        {
            UpdateValueLerp();
        }
    }

    /// <summary>
    /// An increase waits LerpDelaySeconds, then animates over LerpSeconds. A decrease, or no
    /// change, sets elapsed to the delay and the duration to 0, so the next lerp step finds the end
    /// condition met and jumps straight to the target.
    /// </summary>
    public void SetValueGradually(int _targetValue)
    {
        lerpStartValue = CurrentDisplayingValue;
        CurrentTargetValue = _targetValue;

        IsWaitingDelay = true;

        // 数値が大きくなる(正)
        if(CurrentTargetValue > lerpStartValue)
        {
            lerpElapsedSeconds = 0;
            lerpTargetSeconds = LerpSeconds;
        }
        else
        {
            lerpElapsedSeconds = LerpDelaySeconds;
            lerpTargetSeconds = 0;

            // 数値が小さくなる(負)
            if(CurrentTargetValue < lerpStartValue)
            {
                // The drop particle plays here at once; the rise particle plays later, when its
                // delay ends.
                PartsBulletManager.PlayTotalParameterChangedParticle(false);
            }
            // targetValue == lerpStartValueでの処理は特になし
        }
    }

    private int CurrentTargetValue { get; set; }
    void UpdateValueLerp()
    {
        if (CurrentTargetValue == CurrentDisplayingValue)
        {
            return;
        }

        if (InitialValue == -1)
        {
            return;
        }

        // 指定秒数がたったら終了
        if (lerpTargetSeconds + LerpDelaySeconds <= lerpElapsedSeconds)
        {
            // This check runs before time advances, so the exact target is set on the frame after
            // the duration passes, whatever the easing returned.
            SetValueDirect(CurrentTargetValue);
            return;
        }

        // Unscaled time keeps the count running while Time.timeScale is 0.
        lerpElapsedSeconds += Time.unscaledDeltaTime;

        // delaySeconds経過してなかったらreturn
        if (lerpElapsedSeconds < LerpDelaySeconds)
        {
            SetValueDirect(lerpStartValue);
            return;
        }

        // Delay中かつ指定秒数経過 + 現在値 < ターゲット値
        if (IsWaitingDelay && lerpStartValue < CurrentTargetValue)
        {
            // Cleared so the rising particle plays once per SetValueGradually call.
            IsWaitingDelay = false;
            PartsBulletManager.PlayTotalParameterChangedParticle(true);
        }

		// For example, a delay of 0.5, a duration of 2 and elapsed 1.5 give (1.5 - 0.5) / 2 = 0.5.
		float timeRate = (lerpElapsedSeconds - LerpDelaySeconds) / lerpTargetSeconds;

		float rate = Fade.Lerp(
			(float)lerpStartValue, 
			(float)CurrentTargetValue, 
			timeRate, 
			LerpEasingMode
			);

		// The cast truncates the eased value toward zero.
		SetValueDirect((int)rate);
    }
}
