/*
 * Shows a floating label over a racer and then destroys it. Each SetInfo overload chooses the text
 * and colour for one kind of label: an ailment, a defence, or an ability name by side. Start runs
 * an iTween that raises the label for one second, and its completion callback fades the
 * CanvasGroup alpha to zero over 0.25 seconds. The fade's completion callback then destroys the
 * object. Update pauses and resumes these tweens on the pause triggers, and iTween finds the
 * callbacks by their string names, so renaming them breaks the chain.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// 文字ポップアップ: the name of an ailment, a defence or an ability, shown over a racer. It rises,
/// fades out and destroys itself, as IngameDamagePopup does.
/// </summary>
public class IngameTextPopup : MonoBehaviour
{
	/// <summary>
	/// MyColor and EnemyColor are used for ability names; BuffColor and DebuffColor are used for
	/// ailment and defence labels.
	/// </summary>
	private static readonly Color MyColor = Color.white;
	private static readonly Color EnemyColor = new Color(1.0f, 0.55f, 0.55f, 1.0f);
	private static readonly Color BuffColor = new Color(35.0f / 255.0f, 235.0f / 255.0f, 255.0f / 255.0f, 1.0f);
	private static readonly Color DebuffColor = new Color(200.0f / 255.0f, 120.0f / 255.0f, 255.0f / 255.0f, 1.0f);

	// 状態異常の表示文字 (kinds without an entry show nothing)
	private static readonly Dictionary<IngameDefs.StatusAilments, string> AilmentTexts = new Dictionary<IngameDefs.StatusAilments, string>()
	{
		{ IngameDefs.StatusAilments.ReinforceWrestle,		"格闘強化" },
		{ IngameDefs.StatusAilments.ReinforceShooting,		"射撃強化" },
		{ IngameDefs.StatusAilments.ReinforceDefense,		"防御強化" },
		{ IngameDefs.StatusAilments.ReinforceMovingSpeed,	"移動力強化" },
		{ IngameDefs.StatusAilments.ReinforceDodge,			"回避強化" },
		{ IngameDefs.StatusAilments.ReinforceBarrier,		"バリア強化" },
		{ IngameDefs.StatusAilments.ReinforceCounter,		"カウンター強化" },
		{ IngameDefs.StatusAilments.ReinforceAbility,		"アビリティ強化" },
		{ IngameDefs.StatusAilments.ReinforceAll,			"気合" },
		{ IngameDefs.StatusAilments.WeakenWrestle,			"格闘弱体化" },
		{ IngameDefs.StatusAilments.WeakenShooting,			"射撃弱体化" },
		{ IngameDefs.StatusAilments.WeakenDefense,			"防御弱体化" },
		{ IngameDefs.StatusAilments.WeakenMovingSpeed,		"移動力弱体化" },
		{ IngameDefs.StatusAilments.WeakenDodge,			"回避弱体化" },
		{ IngameDefs.StatusAilments.WeakenBarrier,			"バリア弱体化" },
		{ IngameDefs.StatusAilments.WeakenCounter,			"カウンター弱体化" },
		{ IngameDefs.StatusAilments.WeakenAbility,			"アビリティ弱体化" },
		{ IngameDefs.StatusAilments.WeakenAll,				"グロッキー" },
		{ IngameDefs.StatusAilments.ForbidAttack,			"通常行動封印" },
		{ IngameDefs.StatusAilments.ForbidMemberChange,		"交代封印" },
		{ IngameDefs.StatusAilments.ForbidAbility,			"アビリティ封印" },
		{ IngameDefs.StatusAilments.ForbidDodge,			"回避封印" },
		{ IngameDefs.StatusAilments.ForbidBarrier,			"バリア封印" },
		{ IngameDefs.StatusAilments.ForbidCounter,			"カウンター封印" },
		{ IngameDefs.StatusAilments.ForbidMove,				"移動封印" },
		{ IngameDefs.StatusAilments.Invincible,				"無敵" },
		{ IngameDefs.StatusAilments.ResistHeat,				"烈火耐性" },
		{ IngameDefs.StatusAilments.ResistPulse,			"水脈耐性" },
		{ IngameDefs.StatusAilments.ResistBlow,				"疾風耐性" },
		{ IngameDefs.StatusAilments.ReduceShootingCoolTime,	"射撃CTダウン" },
		{ IngameDefs.StatusAilments.ReduceWrestleCoolTime,	"格闘CTダウン" },
		{ IngameDefs.StatusAilments.ReduceDefenseCoolTime,	"防御CTダウン" },
		{ IngameDefs.StatusAilments.Regenerate,				"HP回復" },
		{ IngameDefs.StatusAilments.CancelEnemyBaff,		"バフ解除" },
		{ IngameDefs.StatusAilments.CancelPlayerDebaff,		"デバフ解除" },
		{ IngameDefs.StatusAilments.Shiled,					"シールド展開" },
	};

	// 防御の表示文字
	private static readonly Dictionary<IngameDefs.DefenseKind, string> DefenseTexts = new Dictionary<IngameDefs.DefenseKind, string>()
	{
		{ IngameDefs.DefenseKind.Dodge,		"回避" },
		{ IngameDefs.DefenseKind.Barrier,	"バリア" },
		{ IngameDefs.DefenseKind.Counter,	"カウンター" },
	};

	[SerializeField]
	private CanvasGroup _canvasGroup;

	[SerializeField]
	private Text _text;

	private RectTransform myRectTrans;

	/// <summary>表示する文字があるか</summary>
	public static bool IsExistText(IngameDefs.StatusAilments type)
	{
		// Callers can use this check to skip a popup whose text would be empty.
		return AilmentTexts.ContainsKey(type);
	}

	public static bool IsExistText(IngameDefs.DefenseKind type)
	{
		return DefenseTexts.ContainsKey(type);
	}

	/// <summary>
	/// Must be called before Start runs, as with IngameDamagePopup.
	/// </summary>
	public void SetInfo(IngameDefs.StatusAilments type)
	{
		string text;
		// An ailment with no entry leaves text null, and SetText turns that into an empty string.
		AilmentTexts.TryGetValue(type, out text);
		// Any ailment from WeakenStart up to, but not including, ForbidEnd gets the debuff colour;
		// every other ailment gets the buff colour.
		bool debuff = type >= IngameDefs.StatusAilments.WeakenStart && type < IngameDefs.StatusAilments.ForbidEnd;
		SetText(text, debuff ? DebuffColor : BuffColor);
	}

	public void SetInfo(IngameDefs.DefenseKind type)
	{
		string text;
		DefenseTexts.TryGetValue(type, out text);
		// All defence labels use the buff colour.
		SetText(text, BuffColor);
	}

	public void SetInfo(bool isEnemy, string ability)
	{
		// The ability text is shown as given, coloured by the side it belongs to.
		SetText(ability, isEnemy ? EnemyColor : MyColor);
	}

	private void SetText(string text, Color color)
	{
		_text.text = text ?? string.Empty;
		_text.color = color;
	}

	private void Start()
	{
		myRectTrans = transform as RectTransform;

		// Rises 40 units over one second, then fades out and destroys itself.
		Vector3 pos = myRectTrans.anchoredPosition3D;
		// The rise is scaled by the local y scale, so a label at scale 0.5 rises 20 units.
		pos.y += 40.0f * transform.localScale.y;
		// UpdatePos receives each step of the rise, and OnCompleteUpdatePos starts the fade when
		// the rise ends.
		iTweenUtil.ValueToVector3(gameObject, myRectTrans.anchoredPosition3D, pos, 1.0f, iTween.EaseType.easeOutCirc, "UpdatePos", iTween.LoopType.none, "OnCompleteUpdatePos");
	}

	private void Update()
	{
		if (PauseManager.PauseTrig || PauseManager.GamePauseTrig)
		{
			// Pausing the tweens freezes both the rise and the fade, so the label stays until the
			// game resumes.
			iTween.Pause(gameObject);
		}
		else if (PauseManager.UnpauseTrig || PauseManager.GameUnpauseTrig)
		{
			iTween.Resume(gameObject);
		}
	}

	private void UpdatePos(Vector3 pos)
	{
		myRectTrans.anchoredPosition3D = pos;
	}

	private void OnCompleteUpdatePos()
	{
		// The fade starts from the current alpha rather than 1, then calls OnCompleteUpdateAlpha
		// at zero.
		iTweenUtil.ValueToFloat(gameObject, _canvasGroup.alpha, 0.0f, 0.25f, iTween.EaseType.linear, "UpdateAlpha", iTween.LoopType.none, "OnCompleteUpdateAlpha");
	}

	private void UpdateAlpha(float alpha)
	{
		_canvasGroup.alpha = alpha;
	}

	private void OnCompleteUpdateAlpha()
	{
		// The destroy step only runs after the fade finishes, so the label removes itself without
		// help from outside.
		Destroy(gameObject);
	}
}
