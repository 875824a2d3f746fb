/*
 * Holds a player's abilities, loaded by id in Prepare, and fires them when game events happen.
 * Update and the public Check methods each pass a CheckTiming to CheckCommon. CheckCommon filters
 * the abilities by timing, use limit, edge-triggered conditions and a random roll, then calls
 * LaunchCommon to apply the effect. Conditions compare the value stored at the previous check with
 * the current one, so an ability fires only when a condition newly becomes true. ReduceDamage and
 * Critical are not applied here; they are collected in launchParam, which the list-returning Check
 * methods clear and hand back to their caller.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerAbility : PlayerComponentBase
{
	private PlayerStatus Status;				// ステータスコンポ

	/// <summary>
	/// Entries are null when IngameParam.GetAbilityParam returns null for an id; CheckCommon skips
	/// such slots.
	/// </summary>
	private SO_AbilityParam[] haveAbilityData;	// 所持アビリティ
	/// <summary>
	/// Launch count per slot, compared with NumberOfTimes in CheckCommon; it is raised only when
	/// LaunchCommon gets past its death filter.
	/// </summary>
	private int[] useCnt;						// 使用回数
	private bool startCheckEnd;					// スタート時チェック済み

	/// <summary>
	/// One row per ability slot and one value per condition setting, holding the operand seen at
	/// the last check. Prepare seeds it with GetOperandDefault, and the row stays null for a null
	/// slot.
	/// </summary>
	private float[][] oldConditionParam;		// 条件の前回値
	/// <summary>
	/// A single list is reused and returned by every list-returning Check method, so a caller
	/// holding it sees it emptied and refilled on the next such call.
	/// </summary>
	private List<SO_AbilityParam> launchParam;	// 発生時に得られたパラメータ

	/// <summary>
	/// 初期化
	/// </summary>
	public void Prepare(int[] ability, int hp = 1000)
	{
		launchParam = new List<SO_AbilityParam>();

		if (ability == null)
		{
			haveAbilityData = new SO_AbilityParam[0];
			return;
		}

		haveAbilityData = new SO_AbilityParam[ability.Length];
		useCnt = new int[ability.Length];
		oldConditionParam = new float[ability.Length][];

		for (int i = 0; i < ability.Length; ++i)
		{
			haveAbilityData[i] = IngameParam.GetAbilityParam(ability[i]);

			SO_AbilityParam param = haveAbilityData[i];

			if (param == null)
			{
				continue;
			}

			oldConditionParam[i] = new float[param.ConditionSettings.Length];
			for (int j = 0; j < param.ConditionSettings.Length; ++j)
			{
				// The seed decides whether the first real check counts as a crossing. For example,
				// with HPRate <= 0.5 the seed 1.0 fails, so a first check at rate 0.4 passes.
				oldConditionParam[i][j] = GetOperandDefault(param.ConditionSettings[j].Condition, hp);
			}
		}

		Status = Player.Status;
	}

	/// <summary>
	/// 発動共通
	/// </summary>
	private void LaunchCommon(int index, bool death)
	{
		SO_AbilityParam param = haveAbilityData[index];

		// On the death check only the HP-heal types go on; the others return before the popup and
		// before useCnt, so they use up no launches.
		if (death
		 && param.Type != IngameDefs.AbilityType.HealHPFixValue 
		 && param.Type != IngameDefs.AbilityType.HealHPRate)
		{
			return;
		}

		Player.Status.EnqueueAbilityPopupText(param.AbilityName);

		if (param.LaunchEffect)
		{
			IngameEffectManager.CreateEffectAttachActor(IngameDefs.IngameEffectNo.Ef_Ability, Defs.Attribute.None, Player);
		}

		// ボイス
		IngameVoiceManager.PlayVoice(Player, IngameVoiceManager.IngameVoiceReq.Ability);

		switch (param.Type)
		{
		case IngameDefs.AbilityType.ReinforceWrestle:
			Status.Ailments.SetStatusAilment(IngameDefs.StatusAilments.ReinforceStart, param.EffectTime, param.EffectValue);
			SoundManager.PlaySE(SeNo.se266, 0.0f, 1.0f);
			break;
		case IngameDefs.AbilityType.ReinforceShooting:
			Status.Ailments.SetStatusAilment(IngameDefs.StatusAilments.ReinforceShooting, param.EffectTime, param.EffectValue);
			SoundManager.PlaySE(SeNo.se266, 0.0f, 1.0f);
			break;
		case IngameDefs.AbilityType.ReinforceDefense:
			Status.Ailments.SetStatusAilment(IngameDefs.StatusAilments.ReinforceDefense, param.EffectTime, param.EffectValue);
			SoundManager.PlaySE(SeNo.se266, 0.0f, 1.0f);
			break;
		case IngameDefs.AbilityType.ReinforceMovingSpeed:
			Status.Ailments.SetStatusAilment(IngameDefs.StatusAilments.ReinforceMovingSpeed, param.EffectTime, param.EffectValue);
			SoundManager.PlaySE(SeNo.se266, 0.0f, 1.0f);
			break;
		case IngameDefs.AbilityType.ReinforceDodge:
			Status.Ailments.SetStatusAilment(IngameDefs.StatusAilments.ReinforceDodge, param.EffectTime, param.EffectValue);
			SoundManager.PlaySE(SeNo.se266, 0.0f, 1.0f);
			break;
		case IngameDefs.AbilityType.ReinforceBarrier:
			Status.Ailments.SetStatusAilment(IngameDefs.StatusAilments.ReinforceBarrier, param.EffectTime, param.EffectValue);
			SoundManager.PlaySE(SeNo.se266, 0.0f, 1.0f);
			break;
		case IngameDefs.AbilityType.ReinforceCounter:
			Status.Ailments.SetStatusAilment(IngameDefs.StatusAilments.ReinforceCounter, param.EffectTime, param.EffectValue);
			SoundManager.PlaySE(SeNo.se266, 0.0f, 1.0f);
			break;
		case IngameDefs.AbilityType.ReinforceAbility:
			Status.Ailments.SetStatusAilment(IngameDefs.StatusAilments.ReinforceAbility, param.EffectTime, param.EffectValue);
			SoundManager.PlaySE(SeNo.se266, 0.0f, 1.0f);
			break;
		case IngameDefs.AbilityType.ReinforceAll:
			Status.Ailments.SetStatusAilment(IngameDefs.StatusAilments.ReinforceAll, param.EffectTime, param.EffectValue);
			SoundManager.PlaySE(SeNo.se266, 0.0f, 1.0f);
			break;

		case IngameDefs.AbilityType.HealHPFixValue:
		{
			// The effect value is taken as a flat HP amount and truncated to int.
			int healHp = (int)param.EffectValue;
			Status.HealDamage(healHp);
			IngameEffectManager.CreateEffectAttachActor(IngameDefs.IngameEffectNo.Ef_Recovery, Defs.Attribute.None, Player);
			SoundManager.PlaySE(SeNo.se264, 0.0f, 1.0f);
			break;
		}
		case IngameDefs.AbilityType.HealHPRate:
		{
			// Heals a share of max HP: MaxHP 1200 with EffectValue 0.25 heals 300. The cast
			// truncates, so 1000 * 0.333 heals 333.
			int healHp = (int)((float)Status.MaxHP * param.EffectValue);
			Status.HealDamage(healHp);
			IngameEffectManager.CreateEffectAttachActor(IngameDefs.IngameEffectNo.Ef_Recovery, Defs.Attribute.None, Player);
			SoundManager.PlaySE(SeNo.se264, 0.0f, 1.0f);
			break;
		}
		case IngameDefs.AbilityType.HealHPCount:
			Status.Ailments.SetStatusAilment(IngameDefs.StatusAilments.ReduceCoolTimeEnd, param.EffectTime, param.EffectValue);
			SoundManager.PlaySE(SeNo.se264, 0.0f, 1.0f);
			break;

		case IngameDefs.AbilityType.ReduceShootingCoolTime:
			Status.Ailments.SetStatusAilment(IngameDefs.StatusAilments.ReduceShootingCoolTime, param.EffectTime, param.EffectValue);
			SoundManager.PlaySE(SeNo.se266, 0.0f, 1.0f);
			break;

		case IngameDefs.AbilityType.ReduceWrestleCoolTime:
			Status.Ailments.SetStatusAilment(IngameDefs.StatusAilments.ReduceWrestleCoolTime, param.EffectTime, param.EffectValue);
			SoundManager.PlaySE(SeNo.se266, 0.0f, 1.0f);
			break;
		case IngameDefs.AbilityType.ReduceDefenseCoolTime:
			Status.Ailments.SetStatusAilment(IngameDefs.StatusAilments.ReduceDefenseCoolTime, param.EffectTime, param.EffectValue);
			SoundManager.PlaySE(SeNo.se266, 0.0f, 1.0f);
			break;

		case IngameDefs.AbilityType.ResistHeat:
			Status.Ailments.SetStatusAilment(IngameDefs.StatusAilments.ResistStart, param.EffectTime, param.EffectValue);
			SoundManager.PlaySE(SeNo.se266, 0.0f, 1.0f);
			break;
		case IngameDefs.AbilityType.ResistPulse:
			Status.Ailments.SetStatusAilment(IngameDefs.StatusAilments.ResistPulse, param.EffectTime, param.EffectValue);
			SoundManager.PlaySE(SeNo.se266, 0.0f, 1.0f);
			break;
		case IngameDefs.AbilityType.ResistBlow:
			Status.Ailments.SetStatusAilment(IngameDefs.StatusAilments.ResistBlow, param.EffectTime, param.EffectValue);
			SoundManager.PlaySE(SeNo.se266, 0.0f, 1.0f);
			break;

		case IngameDefs.AbilityType.ReduceDamage:
		case IngameDefs.AbilityType.Critical:
			// These types have no immediate effect here. The param is handed to whoever called the
			// list-returning Check method.
			launchParam.Add(param);
			SoundManager.PlaySE(SeNo.se265, 0.0f, 1.0f);
			break;
		}

		useCnt[index]++;
	}

	/// <summary>
	/// 確率チェック
	/// </summary>
	private bool CheckProbability(int index)
	{
		SO_AbilityParam param = haveAbilityData[index];

		// The calculated probability is read as a percent and scaled to 0..1 for Random.value. A
		// result of 30 becomes 0.3 and fires on rolls below it; a result of 0 never fires.
		float calcProb = IngameParam.CalculateAbilityProbability(Status.AbilityPower, param.Probability, Status.Ailments.GetAbilityRate()) * 0.01f;
		return Random.value < calcProb;
	}

	/// <summary>
	/// 条件チェック
	/// </summary>
	private bool CheckCondition(int index)
	{
		SO_AbilityParam param = haveAbilityData[index];

		SO_AbilityParam.ConditionSetting[] sets = param.ConditionSettings;

		// An empty settings array returns true, leaving only the probability roll. The loop
		// returns on the first failing setting, so later settings keep their older stored value on
		// that call.
		for (int i = 0; i < sets.Length; ++i)
		{
			// 前回の左辺値
			float oldOperand = oldConditionParam[index][i];
			// 今回の左辺値
			float currOperand = GetOperand(sets[i].Condition);
			oldConditionParam[index][i] = currOperand;
			
			// 前回から合格していたら不合格とする
			if (Compare(oldOperand, sets[i].Operator, sets[i].Operand))
			{
				return false;
			}

			// 今回が不合格だったら不合格とする
			if (!Compare(currOperand, sets[i].Operator, sets[i].Operand))
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// 比較
	/// </summary>
	private bool Compare(float left, Operator ope, float right)
	{
		switch (ope)
		{
		case Operator.Less:			return left < right;
		case Operator.LessEqual:	return left <= right;
		// Exact float equality, so in practice it matches only whole-number operands such as Rank
		// or Block.
		case Operator.Equal:		return left == right;
		case Operator.GreaterEqual:	return left >= right;
		case Operator.Greater:		return left > right;
		}

		// An unlisted operator never passes.
		return false;
	}

	/// <summary>
	/// オペランド初期値
	/// </summary>
	private float GetOperandDefault(Condition cond, int hp)
	{
		switch (cond)
		{
		// Uses the hp passed to Prepare, 1000 by default.
		case Condition.HP:			return hp;
		case Condition.HPRate:		return 1.0f;
		case Condition.Progress:	return 0.0f;
		case Condition.Rank:		return 0;
		case Condition.Block:		return 0;
		}

		return 0.0f;
	}

	/// <summary>
	/// オペランド取得
	/// </summary>
	private float GetOperand(Condition cond)
	{
		switch (cond)
		{
		// Live values, read on every check and then stored in oldConditionParam by CheckCondition.
		case Condition.HP:			return Player.Status.CurrentHP;
		case Condition.HPRate:		return Player.Status.CurrentHPRate;
		case Condition.Progress:	return Player.Move.Progress;
		case Condition.Rank:		return Player.MyTeam.TeamRank;
		case Condition.Block:		return Player.Move.CurrentBlock;
		}

		return 0.0f;
	}



	/// <summary>
	/// Update
	/// </summary>
	protected override void Update()
	{
		// While paused or not playing, no checks run, so stored condition values are not updated
		// either.
		if (PauseManager.IsGamePause || PauseManager.IsPause)
		{
			return;
		}

		// ゲーム中じゃない
		if(!IngameSingletonBase<inGameController>.Instance.IsGamePlaying)
		{
			return;
		}

		CheckCommon(CheckTiming.Always);
	}

	/// <summary>
	/// チェック共通
	/// </summary>
	private void CheckCommon(CheckTiming timing, bool death = false)
	{
		// Dead players are skipped unless this is the death check.
		if (!Player.Status.IsAlive && !death)
		{
			return;
		}

		// アビリティ封印中
		if (Player.Status.Ailments.CheckStatusAilments(IngameDefs.StatusAilments.ForbidAbility))
		{
			return;
		}

		for (int i = 0; i < haveAbilityData.Length; ++i)
		{
			SO_AbilityParam param = haveAbilityData[i];

			if (param == null)
			{
				continue;
			}

			// タイミングが違う
			if (param.CheckTiming != timing)
			{
				continue;
			}

			// 回数してい有り＆回数超えてる
			if (0 < param.NumberOfTimes
			 && param.NumberOfTimes <= useCnt[i])
			{
				continue;
			}

			// 確率 & 条件リスト
			if (CheckCondition(i) && CheckProbability(i))
			{
				// 発動
				LaunchCommon(i, death);
			}
		}
	}


	/// <summary>
	/// 死亡時チェック
	/// </summary>
	public void CheckDeath()
	{
		// Uses the Always timing with the death flag, so only Always-timed heal abilities can fire
		// here.
		CheckCommon(CheckTiming.Always, true);
	}

	/// <summary>
	/// スタート時チェック
	/// </summary>
	public void CheckStart()
	{
		// The flag makes Start abilities check at most once, whether reached directly or through
		// CheckChangeRunner.
		if (!startCheckEnd)
		{
			CheckCommon(CheckTiming.Start);

			startCheckEnd = true;
		}
	}

	/// <summary>
	/// ブロック通過
	/// </summary>
	public void CheckPassBlock(bool oldCurve, bool newCurve)
	{
		CheckCommon(CheckTiming.PassBlock);

		// The curve transition checks run after the PassBlock check, and only when the curve state
		// changes.
		if (oldCurve && !newCurve)
		{
			CheckCommon(CheckTiming.EnterStraight);
		}

		if (!oldCurve && newCurve)
		{
			CheckCommon(CheckTiming.EnterCurve);
		}
	}

	/// <summary>
	/// 格闘ジャンプ
	/// </summary>
	public List<SO_AbilityParam> CheckWrestleAttack()
	{
		// Cleared first, so the list holds only what this event launched.
		launchParam.Clear();
		CheckCommon(CheckTiming.AttackWrestle);

		return launchParam;
	}

	/// <summary>
	/// 射撃ジャンプ
	/// </summary>
	public List<SO_AbilityParam> CheckShootingAttack()
	{
		launchParam.Clear();
		CheckCommon(CheckTiming.AttackShooting);

		return launchParam;
	}

	/// <summary>
	/// 防御ジャンプ成功
	/// </summary>
	public List<SO_AbilityParam> CheckDodge()
	{
		launchParam.Clear();
		CheckCommon(CheckTiming.Dodge);

		return launchParam;
	}

	/// <summary>
	/// バリアージャンプ成功
	/// </summary>
	public List<SO_AbilityParam> CheckBarrier()
	{
		launchParam.Clear();
		CheckCommon(CheckTiming.Barrier);

		return launchParam;
	}

	/// <summary>
	/// 防御ジャンプ失敗
	/// </summary>
	public List<SO_AbilityParam> CheckDodgeFail()
	{
		launchParam.Clear();
		CheckCommon(CheckTiming.DodgeFail);

		return launchParam;
	}

	/// <summary>
	/// バリアージャンプ失敗
	/// </summary>
	public List<SO_AbilityParam> CheckBarrierFail()
	{
		launchParam.Clear();
		CheckCommon(CheckTiming.BarrierFail);

		return launchParam;
	}

	/// <summary>
	/// 攻撃ヒット
	/// </summary>
	public List<SO_AbilityParam> CheckHitAttack(IngameDefs.AttackKind atkKind)
	{
		launchParam.Clear();

		// Psychic hits return the empty list without any check.
		if (atkKind == IngameDefs.AttackKind.Psychic)
		{
			return launchParam;
		}

		// The general HitAttack check runs first, then the kind-specific one, and both can add to
		// the list.
		CheckCommon(CheckTiming.HitAttack);

		switch(atkKind)
		{
		case IngameDefs.AttackKind.Wrestle:	CheckCommon(CheckTiming.HitWrestle);	break;
		case IngameDefs.AttackKind.Shooting:CheckCommon(CheckTiming.HitShooting);	break;
		}

		return  launchParam;
	}

	/// <summary>
	/// ダメージ
	/// </summary>
	public List<SO_AbilityParam> CheckDamage(IngameDefs.AttackKind atkKind, Defs.Attribute attribute)
	{
		launchParam.Clear();
		
		// One damage event can run up to three timings: the general one, the one for the attack
		// kind and the one for the attribute.
		CheckCommon(CheckTiming.Damage);

		switch(atkKind)
		{
		case IngameDefs.AttackKind.Wrestle:	CheckCommon(CheckTiming.WrestleDamage);	break;
		case IngameDefs.AttackKind.Shooting:CheckCommon(CheckTiming.ShootingDamage);break;
		}

		switch(attribute)
		{
		case Defs.Attribute.Heat:	CheckCommon(CheckTiming.HeatDamage);	break;
		case Defs.Attribute.Pulse:	CheckCommon(CheckTiming.PulseDamage);	break;
		case Defs.Attribute.Blow:	CheckCommon(CheckTiming.BlowDamage);	break;
		}

		return  launchParam;
	}

	/// <summary>
	///  先頭入れ替わり 
	/// </summary>
	public void CheckChangeRunner()
	{
		// The first runner change also runs the start check if it has not run yet.
		CheckStart();

		CheckCommon(CheckTiming.ChangeRunner);
	}

	/// <summary>
	/// チェックタイミング
	/// </summary>
	public enum CheckTiming
	{
		/// <summary>
		/// Each value is matched against SO_AbilityParam.CheckTiming. Always comes from Update and
		/// CheckDeath; each other value comes from its own public Check method.
		/// </summary>
		Always,			// 常時
		Start,			// 開始時

		PassBlock,		// ブロック通過
		EnterStraight,	// 直線に入った
		EnterCurve,		// 曲線に入った

		AttackWrestle,	// 格ジャン
		AttackShooting,	// 射ジャン

		Dodge,			// 防御成功
		Barrier,		// バリア成功

		DodgeFail,		// 防御失敗
		BarrierFail,	// バリア失敗

		HitAttack,		// 攻撃ヒット
		HitWrestle,		// 格闘ヒット
		HitShooting,	// 射撃ヒット

		Damage,			// ダメージ
		WrestleDamage,	// 格闘ダメージ
		ShootingDamage,	// 射撃ダメージ
		HeatDamage,		// ヒート属性ダメージ
		PulseDamage,	// パルス属性ダメージ
		BlowDamage,		// エネルギー属性ダメージ

		ChangeRunner,	// 先頭入れ替わり
	}

	/// <summary>
	/// 条件の左辺値
	/// </summary>
	public enum Condition
	{
		/// <summary>
		/// Selects the live value GetOperand reads, and the seed GetOperandDefault gives it.
		/// </summary>
		HP,
		HPRate,
		Rank,
		Progress,		// 進行度(残り距離 0f(ゴール) 〜 1f(ゴールから最大距離))
		Block,			// ブロック番号
	}

	/// <summary>
	/// 演算子
	/// </summary>
	public enum Operator
	{
		/// <summary>
		/// Applied as stored operand on the left, setting Operand on the right.
		/// </summary>
		Less,			// ＜
		LessEqual,		// ＜＝
		Equal,			// ＝＝
		GreaterEqual,	// ＞＝
		Greater,		// ＞
	}
}
