using UnityEngine;

/// <summary>
/// 状態異常 (one racer's buffs, debuffs, forbids, resistances and the like), keyed by
/// IngameDefs.StatusAilments. Each kind keeps its own timer and effect value; a kind is in effect
/// while its timer is above zero, and setting it again replaces both.
/// </summary>
public class StatusAilments
{
	/// <summary>
	/// 状態異常一つ分の状態
	/// </summary>
	public class Status
	{
		public float LeftTimer;		// 残り時間(秒)
		public float EffectRate;	// 効果値
	}

	private readonly PlayerStatus owner;
	private readonly Status[] statusList;
	private bool isPause;
	private float regenerateTimer;		// リジェネの回復間隔

	public StatusAilments(PlayerStatus _owner)
	{
		owner = _owner;
		statusList = new Status[(int)IngameDefs.StatusAilments.Max];
		for (int i = 0; i < statusList.Length; ++i)
		{
			statusList[i] = new Status();
		}
	}

	/// <summary>
	/// 状態異常中か
	/// </summary>
	public bool CheckStatusAilments(IngameDefs.StatusAilments kind)
	{
		return Get(kind).LeftTimer > 0.0f;
	}

	/// <summary>
	/// 状態異常を設定. The two cancel kinds act at once and are not kept.
	/// </summary>
	public void SetStatusAilment(IngameDefs.StatusAilments kind, float time, float value)
	{
		switch (kind)
		{
		case IngameDefs.StatusAilments.CancelEnemyBaff:
			// 相手の強化を解除
			ClearRange(IngameDefs.StatusAilments.ReinforceStart, IngameDefs.StatusAilments.ReinforceEnd);
			ClearRange(IngameDefs.StatusAilments.Invincible, IngameDefs.StatusAilments.CancelBaffStart);
			break;
		case IngameDefs.StatusAilments.CancelPlayerDebaff:
			// 自分の弱体・封印を解除
			ClearRange(IngameDefs.StatusAilments.WeakenStart, IngameDefs.StatusAilments.ForbidEnd);
			break;
		default:
			Status st = Get(kind);
			st.LeftTimer = time;
			st.EffectRate = value;
			if (kind == IngameDefs.StatusAilments.Regenerate)
			{
				regenerateTimer = 0.0f;
			}
			break;
		}

		// 表示
		if (owner != null && owner.gameObject.activeInHierarchy && IngameSingletonBase<IngameUIManager>.Loaded)
		{
			IngameSingletonBase<IngameUIManager>.Instance.DispPopupText(owner.transform.localPosition, kind);
		}
	}

	/// <summary>
	/// 全解除
	/// </summary>
	public void ClearStatus()
	{
		for (int i = 0; i < statusList.Length; ++i)
		{
			statusList[i].LeftTimer = 0.0f;
			statusList[i].EffectRate = 0.0f;
		}
		regenerateTimer = 0.0f;
	}

	/// <summary>
	/// 一時停止
	/// </summary>
	public void Pause(bool sw)
	{
		isPause = sw;
	}

	/// <summary>
	/// 時間経過. Regenerate heals its value once a second while it lasts.
	/// </summary>
	public void Update()
	{
		if (isPause)
		{
			return;
		}

		float dt = Time.deltaTime;

		Status regen = Get(IngameDefs.StatusAilments.Regenerate);
		if (regen.LeftTimer > 0.0f && owner != null && owner.IsAlive)
		{
			regenerateTimer += Mathf.Min(dt, regen.LeftTimer);
			while (regenerateTimer >= 1.0f)
			{
				regenerateTimer -= 1.0f;
				owner.HealDamage((int)regen.EffectRate);
			}
		}

		for (int i = 0; i < statusList.Length; ++i)
		{
			if (statusList[i].LeftTimer > 0.0f)
			{
				statusList[i].LeftTimer = Mathf.Max(0.0f, statusList[i].LeftTimer - dt);
			}
		}
	}

	/// <summary>
	/// 強制移動の状態
	/// </summary>
	public Status GetForceMoveStatus()
	{
		return Get(IngameDefs.StatusAilments.ForceMove);
	}

	#region 補正値

	// 加算補正 (0 = 補正なし)
	public float GetWrestleRate()		{ return GetBuff(IngameDefs.StatusAilments.ReinforceWrestle, IngameDefs.StatusAilments.WeakenWrestle); }
	public float GetShootingRate()		{ return GetBuff(IngameDefs.StatusAilments.ReinforceShooting, IngameDefs.StatusAilments.WeakenShooting); }
	public float GetDefenseRate()		{ return GetBuff(IngameDefs.StatusAilments.ReinforceDefense, IngameDefs.StatusAilments.WeakenDefense); }

	// 乗算補正 (1 = 補正なし)
	public float GetMovingSpeedRate()	{ return GetMultiplier(IngameDefs.StatusAilments.ReinforceMovingSpeed, IngameDefs.StatusAilments.WeakenMovingSpeed); }
	public float GetDodgeRate()			{ return GetMultiplier(IngameDefs.StatusAilments.ReinforceDodge, IngameDefs.StatusAilments.WeakenDodge); }
	public float GetBarrierRate()		{ return GetMultiplier(IngameDefs.StatusAilments.ReinforceBarrier, IngameDefs.StatusAilments.WeakenBarrier); }
	public float GetCounterRate()		{ return GetMultiplier(IngameDefs.StatusAilments.ReinforceCounter, IngameDefs.StatusAilments.WeakenCounter); }
	public float GetAbilityRate()		{ return GetMultiplier(IngameDefs.StatusAilments.ReinforceAbility, IngameDefs.StatusAilments.WeakenAbility); }

	// 被ダメージ倍率 (耐性で減る)
	public float GetHeatDamageRate()	{ return GetResist(IngameDefs.StatusAilments.ResistHeat); }
	public float GetPulseDamageRate()	{ return GetResist(IngameDefs.StatusAilments.ResistPulse); }
	public float GetBlowDamageRate()	{ return GetResist(IngameDefs.StatusAilments.ResistBlow); }

	/// <summary>
	/// クールタイムの進む速さ (1 = 通常, ReduceCoolTime で速くなる)
	/// </summary>
	public float GetCoolTimeSpeed(IngameDefs.StatusAilments reduceKind)
	{
		return 1.0f + GetValue(reduceKind);
	}

	#endregion

	private Status Get(IngameDefs.StatusAilments kind)
	{
		return statusList[(int)kind];
	}

	/// <summary>
	/// 効果中なら効果値, そうでなければ0
	/// </summary>
	private float GetValue(IngameDefs.StatusAilments kind)
	{
		Status st = Get(kind);
		return st.LeftTimer > 0.0f ? st.EffectRate : 0.0f;
	}

	/// <summary>
	/// 強化(個別+気合) - 弱体(個別+グロッキー)
	/// </summary>
	private float GetBuff(IngameDefs.StatusAilments reinforce, IngameDefs.StatusAilments weaken)
	{
		return GetValue(reinforce) + GetValue(IngameDefs.StatusAilments.ReinforceAll)
			- GetValue(weaken) - GetValue(IngameDefs.StatusAilments.WeakenAll);
	}

	private float GetMultiplier(IngameDefs.StatusAilments reinforce, IngameDefs.StatusAilments weaken)
	{
		return Mathf.Max(0.0f, 1.0f + GetBuff(reinforce, weaken));
	}

	private float GetResist(IngameDefs.StatusAilments resist)
	{
		return Mathf.Max(0.0f, 1.0f - GetValue(resist));
	}

	/// <summary>
	/// [start, end) の範囲を解除
	/// </summary>
	private void ClearRange(IngameDefs.StatusAilments start, IngameDefs.StatusAilments end)
	{
		for (int i = (int)start; i < (int)end; ++i)
		{
			statusList[i].LeftTimer = 0.0f;
			statusList[i].EffectRate = 0.0f;
		}
	}
}
