/*
 * Shows a floating damage number built from digit sprites. The number is tinted by side, or by
 * shield, and can carry critical, resist or weak badges. SetInfo must be called before Start runs,
 * because Start reads the stored flags once to lay out the badges and digits. Start then tweens
 * the popup upward; when that tween completes, the canvas group fades out and the object destroys
 * itself. Update pauses and resumes these tweens on the game's pause and unpause triggers.
 */
using UnityEngine;
using UnityEngine.UI;

public class IngameDamagePopup : MonoBehaviour
{
	private static readonly Color MyColor = Color.red;
	private static readonly Color EnemyColor = Color.white;
	private static readonly Color ShieldColor = new Color(35.0f / 255.0f, 235.0f / 255.0f, 255.0f / 255.0f, 1.0f);

	public bool IsEnemy { get; private set; }

	public bool IsShield { get; private set; }

	public bool IsWeak { get; private set; }

	public bool IsResist { get; private set; }

	public bool IsCritical { get; private set; }

	public int Damage { get; private set; }

	[SerializeField]
	private CanvasGroup _canvasGroup;

	[SerializeField]
	private GameObject _bg;

	[SerializeField]
	private GameObject _weak;

	[SerializeField]
	private GameObject _resist;

	[SerializeField]
	private GameObject _critical;

	[SerializeField]
	private Sprite[] numbers;

	[SerializeField]
	private Image[] damages;

	[SerializeField]
	private Transform _numberRoot;

	private RectTransform myRectTrans;

	private void Start()
	{
		myRectTrans = transform as RectTransform;

		Color damageColor = IsEnemy ? EnemyColor : MyColor;
		if (IsShield)
		{
			damageColor = ShieldColor;
		}

		// stateCount counts the visible badges. A critical hit with resist or weak reaches 2,
		// which lifts that badge 32 units above the critical badge and lifts the background 16
		// units.
		int stateCount = 0;
		if (IsCritical)
		{
			_critical.gameObject.SetActive(true);
			if (IsResist)
			{
				_resist.gameObject.SetActive(true);

				Vector3 pos = _resist.transform.localPosition;
				pos.y += 32.0f;
				_resist.transform.localPosition = pos;
				++stateCount;
			}
			else if (IsWeak)
			{
				_weak.gameObject.SetActive(true);

				Vector3 pos = _weak.transform.localPosition;
				pos.y += 32.0f;
				_weak.transform.localPosition = pos;
				++stateCount;
			}
			++stateCount;
		}
		else if (IsResist)
		{
			_resist.gameObject.SetActive(true);
			++stateCount;
		}
		else if (IsWeak)
		{
			_weak.gameObject.SetActive(true);
			++stateCount;
		}

		if (stateCount > 0)
		{
			_bg.SetActive(true);
			if (stateCount >= 2)
			{
				Vector3 pos = _bg.transform.localPosition;
				pos.y += 16.0f;
				_bg.transform.localPosition = pos;
			}
		}

		setDamageText(Damage.ToString(), damageColor);

		Vector3 n_pos = _numberRoot.localPosition;
		// Fewer digits shift the digit root further left. For example, 7 moves it 80 units, 42
		// moves it 60, 250 moves it 40, and 1000 or more moves it 10.
		if (Damage < 10)
		{
			n_pos.x -= 80.0f;
		}
		else if (Damage < 100)
		{
			n_pos.x -= 60.0f;
		}
		else if (Damage < 1000)
		{
			n_pos.x -= 40.0f;
		}
		else
		{
			n_pos.x -= 10.0f;
		}
		_numberRoot.localPosition = n_pos;

		Vector3 pos2 = myRectTrans.anchoredPosition3D;
		// The rise is 50 units scaled by the popup's own y scale, eased over 1 second.
		pos2.y += 50.0f * transform.localScale.y;
		iTweenUtil.ValueToVector3(gameObject, myRectTrans.anchoredPosition3D, pos2, 1.0f, iTween.EaseType.easeOutCirc, "UpdatePos", iTween.LoopType.none, "OnCompleteUpdatePos");
	}
	
	private void Update()
	{
		if (PauseManager.PauseTrig || PauseManager.GamePauseTrig)
		{
			iTween.Pause(gameObject);
		}
		else if (PauseManager.UnpauseTrig || PauseManager.GameUnpauseTrig)
		{
			iTween.Resume(gameObject);
		}
	}

	public void SetInfo(bool _isEnemy, int _damage, bool _isWeak, bool _isResist, bool _isCritical, bool _isShield = false)
	{
		IsEnemy = _isEnemy;
		Damage = _damage;
		IsWeak = _isWeak;
		IsResist = _isResist;
		IsCritical = _isCritical;
		IsShield = _isShield;
	}

	private void setDamageText(string damage, Color color)
	{
		// Digits fill the images from the last digit first. For "305", damages[0] shows 5,
		// damages[1] shows 0 and damages[2] shows 3. damages needs at least as many entries as
		// there are digits.
		for (int cnt = 0; cnt < damage.Length; ++cnt)
		{
			damages[cnt].gameObject.SetActive(true);
			damages[cnt].sprite = numbers[int.Parse(string.Empty + damage[damage.Length - cnt - 1])];
			damages[cnt].color = color;
		}
	}

	private void UpdatePos(Vector3 pos)
	{
		myRectTrans.anchoredPosition3D = pos;
	}

	private void OnCompleteUpdatePos()
	{
		// Fades from the current alpha to 0 over 0.25 seconds; completing the fade destroys the
		// popup.
		iTweenUtil.ValueToFloat(gameObject, _canvasGroup.alpha, 0.0f, 0.25f, iTween.EaseType.linear, "UpdateAlpha", iTween.LoopType.none, "OnCompleteUpdateAlpha");
	}

	private void UpdateAlpha(float alpha)
	{
		_canvasGroup.alpha = alpha;
	}

	private void OnCompleteUpdateAlpha()
	{
		Destroy(gameObject);
	}
}
