/*
 * Shows a base doll and an animated preview of that doll after composition, covering name, type
 * icon, rarity, lock, stat lines and a limit-over gauge. SetBaseDollData fixes the starting gauge
 * position. SetAfterDollData queues a target that takes effect once any running animation ends,
 * and Update then moves the gauge one segment per step until it reaches that target, but only
 * while IsInitialized is set. Positions are in bar units, limit_over_gauge divided by
 * Defs.LIMIT_OVER_GAUGE, so the whole part counts full bars and the fraction is the fill. Bar
 * steps call SetAfterDollParameter to refresh the preview stats.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DollCompositionPreview : MonoBehaviour
{
	[Header("【ドール名枠】")]
	[SerializeField]
	private Text _name;

	[SerializeField]
	private Image _type;

	[SerializeField]
	private GameObject _rarity;

	[SerializeField]
	private GameObject _lock;

	[Header("【限界突破ゲージ】")]
	[SerializeField]
	private Image _limitOverGauge;

	[SerializeField]
	private Image _limitOverAfterGauge;

	/// <summary>
	/// Target position in bar units, taken from the after doll; the animation ends when
	/// _limitOverGaugeLine reaches it.
	/// </summary>
	private float _moveAfterGauge;

	[SerializeField]
	private Text _limitOverNextPoint;

	[SerializeField]
	private Text _limitOverCount;

	private int _limitOverCountNum;

	[SerializeField]
	private GameObject _limitOverCountArrow;

	[SerializeField]
	private Text _limitOverAfterCount;

	private int _limitOverAfterCountNum;

	private int _limitOverGaugeValue;

	private int _limitOverGaugeCurrentValue;

	private int _limitOverGaugeAfterValue;

	private int _limitOverMovingValue;

	/// <summary>
	/// Starting position of the base doll, kept so the base bar can be hidden once the preview
	/// passes its whole bars.
	/// </summary>
	private float _limitOverBeforeGaugeLine;

	/// <summary>
	/// Position the animation has reached; it jumps by whole bars while the fill image lerps within
	/// a bar.
	/// </summary>
	private float _limitOverGaugeLine;

	private int _limitOverMaxCount;

	/// <summary>
	/// Length in seconds of one lerp segment; _animationTimer maps _timer onto 0..1 over it, and
	/// Mathf.Lerp clamps values past 1.
	/// </summary>
	private float _animationSecond = 0.3f;

	private float _timer;

	private int _prevValue;

	private float _prevFillAmout;

	/// <summary>
	/// True when no gauge animation is running. Update steps the gauge only while it is false, and
	/// queued targets wait for it to become true.
	/// </summary>
	private bool _isLoopGaugeFinished = true;

	public bool IsInitialized;

	private UserDataModel.DollParam _afterDoll;

	[SerializeField]
	[Header("【ドールパラメータ】")]
	private GameObject _dollParams;

	[SerializeField]
	private DollCompositionParam _sp;

	[SerializeField]
	private DollCompositionParam _at;

	[SerializeField]
	private DollCompositionParam _sh;

	[SerializeField]
	private DollCompositionParam _df;

	[SerializeField]
	[Header("【ドール属性のアイコン】")]
	private Sprite[] _typeIcons = new Sprite[4];

	public int LimitOverCount
	{
		get
		{
			return _limitOverCountNum;
		}
		set
		{
			_limitOverCountNum = value;
			_limitOverCount.text = _limitOverCountNum.ToString();
		}
	}

	public int LimitOverAfterCount
	{
		get
		{
			return _limitOverAfterCountNum;
		}
		set
		{
			_limitOverAfterCountNum = value;
			_limitOverAfterCount.text = _limitOverAfterCountNum.ToString();
			if (_limitOverCountNum != _limitOverAfterCountNum)
			{
				_limitOverAfterCount.color = _afterColor;
			}
			else
			{
				_limitOverAfterCount.color = _beforeColor;
			}
		}
	}

	private float _animationTimer
	{
		get
		{
			return _timer / _animationSecond;
		}
	}

	private Color _beforeColor
	{
		get
		{
			return new Color(29f / 255f, 172f / 255f, 58f / 255f);
		}
	}

	private Color _afterColor
	{
		get
		{
			return new Color(1f, 148f / 255f, 0f);
		}
	}

	private void Awake()
	{
		_limitOverAfterGauge.fillAmount = 0f;
		_limitOverNextPoint.text = "あと" + Defs.LIMIT_OVER_GAUGE;
	}

	private void Update()
	{
		if (IsInitialized && !_isLoopGaugeFinished)
		{
			_limitOverGaugeAnimation();
		}
	}

	private void _limitOverGaugeAnimation()
	{
		// Distance left to the target, rounded to four places so float error cannot keep the loop
		// from ending. Its sign picks the rising or falling branch.
		float remaining = (float)System.Math.Round(_moveAfterGauge - _limitOverGaugeLine, 4);
		// The animation is done when no distance is left and the fill shows the target's fraction,
		// or when the line sits at the max bar count with a full fill.
		if (remaining == 0f && (_limitOverAfterGauge.fillAmount == _moveAfterGauge % 1f || (_limitOverGaugeLine == (float)_limitOverMaxCount && _limitOverAfterGauge.fillAmount == 1f)))
		{
			_timer = 0f;
			_isLoopGaugeFinished = true;
			return;
		}
		bool crossesBar = false;
		// Tells whether the remaining move crosses a bar boundary: rising compares floors, falling
		// compares ceilings. Rising from 0.4 to 1.2 gives floors 0 and 1, and falling from 1.2 to
		// 0.4 gives ceilings 2 and 1, so both cross.
		crossesBar = ((!(remaining > 0f)) ? (Mathf.Abs(Mathf.Ceil(_moveAfterGauge) - Mathf.Ceil(_limitOverGaugeLine)) >= 1f) : (Mathf.Abs(Mathf.Floor(_moveAfterGauge) - Mathf.Floor(_limitOverGaugeLine)) >= 1f));
		bool showBaseGauge = false;
		if (remaining > 0f)
		{
			// Rising to a whole-number target: fill the current bar to full, then jump the line to
			// the target.
			if (_moveAfterGauge % 1f == 0f)
			{
				if (_limitOverAfterGauge.fillAmount >= 1f)
				{
					// These two steps leave the line at the floor of the target; from 1.3 toward 3
					// the line becomes ceil 2, then 2 + (3 - 2) = 3. The fill stays full at the
					// max bar count and is reset to empty otherwise.
					_limitOverGaugeLine = Mathf.Ceil(_limitOverGaugeLine);
					_limitOverGaugeLine += Mathf.Floor(_moveAfterGauge) - _limitOverGaugeLine;
					if (_limitOverGaugeLine == _moveAfterGauge)
					{
						_isLoopGaugeFinished = true;
					}
					if (_limitOverGaugeLine != (float)_limitOverMaxCount)
					{
						_limitOverAfterGauge.fillAmount = 0f;
					}
					_timer = Time.deltaTime;
					_prevFillAmout = _limitOverAfterGauge.fillAmount;
					_prevValue = 0;
					SetAfterDollParameter(_afterDoll);
				}
				else
				{
					_limitOverAfterGauge.fillAmount = Mathf.Lerp(_prevFillAmout, 1f, _animationTimer);
					_limitOverGaugeCurrentValue = Mathf.FloorToInt(Mathf.Lerp(_prevValue, Defs.LIMIT_OVER_GAUGE, _animationTimer));
				}
				// showBaseGauge keeps the base bar shown only while the animation has not passed the base
				// doll's whole break.
				showBaseGauge = Mathf.Floor(_limitOverGaugeLine) <= Mathf.Floor(_limitOverBeforeGaugeLine) || _limitOverGaugeLine - _limitOverBeforeGaugeLine < 1f;
			}
			else if (crossesBar)
			{
				// Rising past a boundary to a fractional target: fill the current bar, then jump
				// the line to the target's whole bars with an empty fill. From 0.4 toward 2.3 the
				// line becomes 2, and later frames fill up to 0.3.
				if (_limitOverAfterGauge.fillAmount < 1f)
				{
					_limitOverAfterGauge.fillAmount = Mathf.Lerp(_prevFillAmout, 1f, _animationTimer);
					_limitOverGaugeCurrentValue = Mathf.FloorToInt(Mathf.Lerp(_prevValue, Defs.LIMIT_OVER_GAUGE, _animationTimer));
				}
				else
				{
					_limitOverGaugeLine = Mathf.Ceil(_limitOverGaugeLine);
					_limitOverGaugeLine += Mathf.Floor(_moveAfterGauge) - _limitOverGaugeLine;
					_timer = Time.deltaTime;
					_limitOverAfterGauge.fillAmount = 0f;
					_prevFillAmout = 0f;
					_prevValue = 0;
					SetAfterDollParameter(_afterDoll);
					if (_limitOverGaugeLine == _moveAfterGauge)
					{
						_isLoopGaugeFinished = true;
					}
				}
				showBaseGauge = Mathf.Floor(_limitOverGaugeLine) <= Mathf.Floor(_limitOverBeforeGaugeLine);
			}
			else
			{
				// Within the target's bar: lerp the fill up to the target's fraction, then snap to
				// it exactly once reached or passed, which ends the animation.
				if (_limitOverAfterGauge.fillAmount >= _moveAfterGauge % 1f)
				{
					_limitOverAfterGauge.fillAmount = _moveAfterGauge % 1f;
					_limitOverGaugeCurrentValue = _limitOverMovingValue % Defs.LIMIT_OVER_GAUGE;
					_limitOverGaugeLine = _moveAfterGauge;
					_prevFillAmout = _limitOverAfterGauge.fillAmount;
					_prevValue = _limitOverGaugeCurrentValue;
					SetAfterDollParameter(_afterDoll);
					_isLoopGaugeFinished = true;
				}
				else
				{
					_limitOverAfterGauge.fillAmount = Mathf.Lerp(_prevFillAmout, _moveAfterGauge % 1f, _animationTimer);
					_limitOverGaugeCurrentValue = Mathf.FloorToInt(Mathf.Lerp(_prevValue, _limitOverMovingValue % Defs.LIMIT_OVER_GAUGE, _animationTimer));
				}
				showBaseGauge = Mathf.Floor(_moveAfterGauge) <= Mathf.Floor(_limitOverBeforeGaugeLine);
			}
		}
		else
		{
			// When falling from an empty bar while at least one bar remains, the lower bar is
			// shown full so it can drain.
			if (_prevFillAmout == 0f && _limitOverAfterGauge.fillAmount == 0f && _limitOverGaugeLine >= 1f)
			{
				_timer = Time.deltaTime;
				_limitOverAfterGauge.fillAmount = 1f;
				_prevFillAmout = 1f;
				_prevValue = Defs.LIMIT_OVER_GAUGE;
				SetAfterDollParameter(_afterDoll);
			}
			// At the max bar count with a full bar, restart the segment timer and refresh the
			// preview stats.
			if (_prevFillAmout == 1f && _limitOverAfterGauge.fillAmount == 1f && _limitOverGaugeLine == (float)_limitOverMaxCount)
			{
				_timer = Time.deltaTime;
				SetAfterDollParameter(_afterDoll);
			}
			// Falling to a whole-number target: drain the bar to empty, then set the line to the
			// target.
			if (_moveAfterGauge % 1f == 0f)
			{
				if (_limitOverAfterGauge.fillAmount <= 0f)
				{
					_limitOverGaugeLine = Mathf.Floor(_limitOverGaugeLine);
					_limitOverGaugeLine -= _limitOverGaugeLine - Mathf.Ceil(_moveAfterGauge);
					_timer = Time.deltaTime;
					_prevFillAmout = _limitOverAfterGauge.fillAmount;
					_prevValue = 0;
					SetAfterDollParameter(_afterDoll);
				}
				else
				{
					_limitOverAfterGauge.fillAmount = Mathf.Lerp(_prevFillAmout, 0f, _animationTimer);
					_limitOverGaugeCurrentValue = Mathf.CeilToInt(Mathf.Lerp(_prevValue, 0f, _animationTimer));
				}
				showBaseGauge = Mathf.Floor(_limitOverGaugeLine) <= Mathf.Floor(_limitOverBeforeGaugeLine);
			}
			else if (crossesBar)
			{
				if (_limitOverAfterGauge.fillAmount > 0f)
				{
					_limitOverAfterGauge.fillAmount = Mathf.Lerp(_prevFillAmout, 0f, _animationTimer);
					_limitOverGaugeCurrentValue = Mathf.CeilToInt(Mathf.Lerp(_prevValue, 0f, _animationTimer));
				}
				else
				{
					// Falling past a boundary: the line becomes the ceiling of the target and the
					// fill becomes full. From 2.6 toward 0.4 the line becomes floor 2, then 2 - (2
					// - 1) = 1, and later frames drain from 1 to 0.4.
					_limitOverGaugeLine = Mathf.Floor(_limitOverGaugeLine);
					_limitOverGaugeLine -= _limitOverGaugeLine - Mathf.Ceil(_moveAfterGauge);
					_timer = Time.deltaTime;
					_limitOverAfterGauge.fillAmount = 1f;
					_prevFillAmout = _limitOverAfterGauge.fillAmount;
					_prevValue = Defs.LIMIT_OVER_GAUGE;
					SetAfterDollParameter(_afterDoll);
				}
				showBaseGauge = Mathf.Floor(_limitOverGaugeLine) <= Mathf.Floor(_limitOverBeforeGaugeLine);
			}
			else
			{
				// Within the target's bar: drain to the target's fraction and snap to it when
				// reached, which ends the animation. The falling branches round the point count up
				// while it drops.
				if (_limitOverAfterGauge.fillAmount <= _moveAfterGauge % 1f)
				{
					_limitOverAfterGauge.fillAmount = _moveAfterGauge % 1f;
					_prevFillAmout = _limitOverAfterGauge.fillAmount;
					_prevValue = _limitOverMovingValue % Defs.LIMIT_OVER_GAUGE;
					_limitOverGaugeLine = _moveAfterGauge;
					_limitOverGaugeCurrentValue = _limitOverMovingValue % Defs.LIMIT_OVER_GAUGE;
					_isLoopGaugeFinished = true;
				}
				else
				{
					_limitOverAfterGauge.fillAmount = Mathf.Lerp(_prevFillAmout, _moveAfterGauge % 1f, _animationTimer);
					_limitOverGaugeCurrentValue = Mathf.CeilToInt(Mathf.Lerp(_prevValue, _limitOverMovingValue % Defs.LIMIT_OVER_GAUGE, _animationTimer));
				}
				showBaseGauge = Mathf.Floor(_moveAfterGauge) <= Mathf.Floor(_limitOverBeforeGaugeLine);
			}
		}
		// MAX shows only when the point count sits on a bar boundary and the target equals
		// LIMIT_OVER_GAUGE times the max count. Otherwise the text shows the points left to the
		// next bar.
		if (_limitOverGaugeCurrentValue % Defs.LIMIT_OVER_GAUGE == 0 && _limitOverGaugeAfterValue == Defs.LIMIT_OVER_GAUGE * _limitOverMaxCount)
		{
			_limitOverNextPoint.color = _afterColor;
			_limitOverNextPoint.text = "MAX";
		}
		else
		{
			_limitOverNextPoint.color = Color.white;
			_limitOverNextPoint.text = "あと" + (Defs.LIMIT_OVER_GAUGE - _limitOverGaugeCurrentValue % Defs.LIMIT_OVER_GAUGE);
		}
		// The base bar stays visible only while the preview has not moved past the base doll's
		// whole bars.
		_limitOverGauge.gameObject.SetActive(showBaseGauge);
		_timer += Time.deltaTime;
	}

	public void SetBaseDollData(UserDataModel.DollParam doll)
	{
		_name.text = doll.name;
		_type.sprite = _typeIcons[doll.type];
		_lock.SetActive(doll.lock_flag == 1);
		// Turns on the child named after the rarity number; if no such child exists, nothing
		// changes.
		Transform transform = _rarity.transform.FindChild(doll.rarity.ToString());
		if (transform != null)
		{
			transform.gameObject.SetActive(true);
		}
		LimitOverCount = doll.limit_over_count;
		_limitOverMaxCount = ModelManager.MasterDataModel.GetLimitOverLimit(doll.rarity);
		_limitOverGaugeLine = (float)doll.limit_over_gauge / Defs.LIMIT_OVER_GAUGE;
		_limitOverBeforeGaugeLine = _limitOverGaugeLine;
		_limitOverGauge.fillAmount = _limitOverGaugeLine % 1f;
		_sp.Param = doll.speed + "/" + doll.max_speed;
		_at.Param = doll.melee + "/" + doll.max_melee;
		_sh.Param = doll.shot + "/" + doll.max_shot;
		_df.Param = doll.defence + "/" + doll.max_defence;
		// Seeds the lerp start values from the base doll so the first segment starts from its
		// gauge.
		_limitOverGaugeCurrentValue = doll.limit_over_gauge;
		_limitOverGaugeValue = doll.limit_over_gauge;
		_prevValue = _limitOverGaugeCurrentValue;
		_prevFillAmout = _limitOverGauge.fillAmount;
	}

	public void SetAfterDollData(UserDataModel.DollParam afterDoll)
	{
		StartCoroutine(_setAfterDollData(afterDoll));
	}

	/// <summary>
	/// Waits for any running animation to finish. When several calls are waiting, the first one to
	/// resume stops every other coroutine on this component, so only its doll becomes the target.
	/// </summary>
	private IEnumerator _setAfterDollData(UserDataModel.DollParam afterDoll)
	{
		while (!_isLoopGaugeFinished)
		{
			yield return null;
		}
		StopAllCoroutines();
		_timer = 0f;
		_isLoopGaugeFinished = false;
		_afterDoll = afterDoll;
		// With a bar size of 100 and an after gauge of 250, the target line is 2.5 and the moving
		// value is 50 + 100 = 150. Its remainder, 50, drives the point count.
		_moveAfterGauge = (float)afterDoll.limit_over_gauge / Defs.LIMIT_OVER_GAUGE;
		_limitOverGaugeAfterValue = afterDoll.limit_over_gauge;
		_limitOverMovingValue = _limitOverGaugeAfterValue % Defs.LIMIT_OVER_GAUGE;
		if (_limitOverGaugeAfterValue / Defs.LIMIT_OVER_GAUGE >= 1)
		{
			_limitOverMovingValue += Defs.LIMIT_OVER_GAUGE;
		}
	}

	/// <summary>
	/// Fills the preview count and stat lines; with isFinish it also sets the final gauge state
	/// directly instead of by animation.
	/// </summary>
	public void SetAfterDollParameter(UserDataModel.DollParam afterDoll, bool isFinish = false)
	{
		LimitOverAfterCount = afterDoll.limit_over_count;
		_sp.PreviewParam = afterDoll.speed + "/" + afterDoll.max_speed;
		_at.PreviewParam = afterDoll.melee + "/" + afterDoll.max_melee;
		_sh.PreviewParam = afterDoll.shot + "/" + afterDoll.max_shot;
		_df.PreviewParam = afterDoll.defence + "/" + afterDoll.max_defence;
		if (isFinish)
		{
			// At the full gauge, the base bar is filled if the base count is already at max,
			// otherwise the preview bar is filled.
			if (afterDoll.limit_over_gauge == Defs.LIMIT_OVER_GAUGE * _limitOverMaxCount)
			{
				if (LimitOverCount == _limitOverMaxCount)
				{
					_limitOverGauge.fillAmount = 1f;
				}
				else
				{
					_limitOverAfterGauge.fillAmount = 1f;
				}
				_limitOverNextPoint.color = _afterColor;
				_limitOverNextPoint.text = "MAX";
				return;
			}
			// The base bar stays only if the preview has no more whole bars than the base doll.
			float afterLine = Mathf.Floor((float)afterDoll.limit_over_gauge / Defs.LIMIT_OVER_GAUGE);
			float beforeLine = Mathf.Floor(_limitOverBeforeGaugeLine);
			_limitOverGauge.gameObject.SetActive(afterLine <= beforeLine);
			_limitOverAfterGauge.fillAmount = (float)afterDoll.limit_over_gauge / Defs.LIMIT_OVER_GAUGE % 1f;
			_limitOverNextPoint.color = Color.white;
			_limitOverNextPoint.text = "あと" + (Defs.LIMIT_OVER_GAUGE - afterDoll.limit_over_gauge % Defs.LIMIT_OVER_GAUGE);
		}
	}
}
