using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// プレイヤーステータス: HP, durability, psychic power, the battle parameters, cool times,
/// invincibility and the ailments of one racer. UpdateAlways is called every frame for every team
/// member, benched ones too.
/// </summary>
public class PlayerStatus : PlayerComponentBase
{
	/// <summary>
	/// 無敵の理由
	/// </summary>
	public enum InvincibleReason
	{
		Attacker,	// 攻撃中
		Damager,	// 被弾後
	}

	/// <summary>
	/// 当たり判定なしの理由
	/// </summary>
	public enum CollisionlessReason
	{
		Attacker,	// 攻撃中
		Death,		// 死亡
	}

	/// <summary>アビリティ名ポップアップの表示間隔(秒)</summary>
	private const float AbilityPopupInterval = 0.5f;

	private bool[] invincible = new bool[System.Enum.GetValues(typeof(InvincibleReason)).Length];
	private bool[] collisionless = new bool[System.Enum.GetValues(typeof(CollisionlessReason)).Length];

	// クールタイム(残り秒)
	private Dictionary<int, float> wrestleCoolTime = new Dictionary<int, float>();
	private Dictionary<int, float> shootingCoolTime = new Dictionary<int, float>();
	private float defenseCoolTime;
	private float dodgeCoolTime;
	private float skirmishCoolTime;

	private Queue<string> abilityPopupQueue = new Queue<string>();
	private float abilityPopupTimer;

	private StatusAilments ailments;
	private float currentPsychicPower;

	#region プロパティ

	/// <summary>状態異常</summary>
	public StatusAilments Ailments
	{
		get
		{
			if (ailments == null)
			{
				ailments = new StatusAilments(this);
			}
			return ailments;
		}
	}

	// HP
	public int MaxHP { get; private set; }
	public int CurrentHP { get; private set; }
	public float CurrentHPRate { get { return MaxHP > 0 ? (float)CurrentHP / MaxHP : 0.0f; } }
	public bool IsAlive { get { return CurrentHP > 0; } }
	/// <summary>Set once the death action has finished.</summary>
	public bool IsDead { get; set; }

	// 耐久値 (0 以下で吹き飛ぶ)
	public float MaxDurability { get; set; }
	public float CurrentDurability { get; set; }

	// 超念
	public float MaxPsychicPower
	{
		get { return (Player.Psychic != null && Player.Psychic.PsychicParam != null) ? Player.Psychic.PsychicParam.MaxPsychicPower : 0.0f; }
	}
	public float CurrentPsychicPower
	{
		get { return currentPsychicPower; }
		set { currentPsychicPower = Mathf.Clamp(value, 0.0f, MaxPsychicPower); }
	}
	public float CurrentPsychicPowerRate
	{
		get { return MaxPsychicPower > 0.0f ? Mathf.Clamp01(currentPsychicPower / MaxPsychicPower) : 0.0f; }
	}

	// パラメータ
	public float WrestlePower { get; private set; }
	public float ShootingPower { get; private set; }
	public float DefensePower { get; private set; }
	public float Speed { get; private set; }
	public float AbilityPower { get; private set; }
	/// <summary>The mean of the five battle parameters; psychic damage uses it as attack.</summary>
	public float AverageParam
	{
		get { return (WrestlePower + ShootingPower + DefensePower + Speed + AbilityPower) / 5.0f; }
	}
	public Defs.Attribute Attribute { get; private set; }
	public Defs.Personality Personality { get; private set; }

	/// <summary>攻撃中の加速倍率 (1 = 通常)</summary>
	public float BoostRate { get; set; }

	/// <summary>
	/// 横移動の速さ: the speed parameter through IngameParam.CalculateMoveSpeed with the moving
	/// speed ailments and BoostRate, as a factor of AdjustFlySpeed (about 1 for an average doll).
	/// </summary>
	public float CurrentMoveSpeed
	{
		get
		{
			float speed = IngameParam.CalculateMoveSpeed(Speed, Ailments.GetMovingSpeedRate() * BoostRate);
			return speed / Mathf.Max(1.0f, IngameParam.AdjustFlySpeed);
		}
	}

	/// <summary>フリック回避可能か</summary>
	public bool AvoidanceFlag { get; set; }
	/// <summary>AIの回避確率(0〜100)</summary>
	public float AvoidanceProbability { get; private set; }

	// 無敵・当たり判定
	public bool IsInvincible
	{
		get { return System.Array.IndexOf(invincible, true) >= 0 || Ailments.CheckStatusAilments(IngameDefs.StatusAilments.Invincible); }
	}
	public bool IsCollisionless
	{
		get { return System.Array.IndexOf(collisionless, true) >= 0; }
	}

	// クールタイム中か
	public bool IsDefenseCooling { get { return defenseCoolTime > 0.0f; } }
	public bool IsDodgeCooling { get { return dodgeCoolTime > 0.0f; } }
	public bool IsSkirmishCooling { get { return skirmishCoolTime > 0.0f; } }

	#endregion

	#region 初期化

	/// <summary>
	/// 設定から初期化. Psychic.Prepare has run before this, so the psychic parameter is known.
	/// </summary>
	public void SetStatus(SO_IngameSetting.PlayerSetting param)
	{
		MaxHP = param.MaxHP;
		CurrentHP = MaxHP;
		IsDead = false;

		MaxDurability = param.Durability;
		CurrentDurability = MaxDurability;

		WrestlePower = param.WrestlePower;
		ShootingPower = param.ShootingPower;
		DefensePower = param.DefensePower;
		Speed = param.Speed;
		AbilityPower = param.AbilityPower;
		Attribute = param.Attribute;
		Personality = param.Personality;
		AvoidanceProbability = param.Avoiding;
		AvoidanceFlag = false;
		BoostRate = 1.0f;

		CurrentPsychicPower = (Player.Psychic != null && Player.Psychic.PsychicParam != null) ? Player.Psychic.PsychicParam.InitialPsychicPower : 0.0f;

		ResetTransient();
		wrestleCoolTime.Clear();
		shootingCoolTime.Clear();
		defenseCoolTime = 0.0f;
		dodgeCoolTime = 0.0f;
		skirmishCoolTime = 0.0f;
		Ailments.ClearStatus();
	}

	/// <summary>
	/// 選手交代: the incoming member starts with no invincibility, boost or pending popups left
	/// from its last run; HP, cool times and ailments are its own.
	/// </summary>
	public void MemberChange(PlayerStatus oldStatus)
	{
		ResetTransient();
	}

	private void ResetTransient()
	{
		for (int i = 0; i < invincible.Length; ++i) invincible[i] = false;
		for (int i = 0; i < collisionless.Length; ++i) collisionless[i] = false;
		BoostRate = 1.0f;
		abilityPopupQueue.Clear();
		abilityPopupTimer = 0.0f;
	}

	#endregion

	#region 更新

	/// <summary>
	/// 常時更新: cool times, durability recovery (faster when resting), ailments and the ability
	/// popups of the active member.
	/// </summary>
	public void UpdateAlways(bool active)
	{
		float dt = Time.deltaTime;

		TickCoolTimes(wrestleCoolTime, dt * Ailments.GetCoolTimeSpeed(IngameDefs.StatusAilments.ReduceWrestleCoolTime));
		TickCoolTimes(shootingCoolTime, dt * Ailments.GetCoolTimeSpeed(IngameDefs.StatusAilments.ReduceShootingCoolTime));
		defenseCoolTime = Mathf.Max(0.0f, defenseCoolTime - dt * Ailments.GetCoolTimeSpeed(IngameDefs.StatusAilments.ReduceDefenseCoolTime));
		dodgeCoolTime = Mathf.Max(0.0f, dodgeCoolTime - dt);
		skirmishCoolTime = Mathf.Max(0.0f, skirmishCoolTime - dt);

		// 耐久値回復
		if (IsAlive && CurrentDurability < MaxDurability)
		{
			float heal = active ? IngameParam.CalculateParam.DurabilityHealSpeed : IngameParam.CalculateParam.DurabilityHealSpeedRest;
			CurrentDurability = Mathf.Min(MaxDurability, CurrentDurability + heal * dt);
		}

		Ailments.Update();

		// アビリティ名表示
		abilityPopupTimer -= dt;
		if (active && abilityPopupQueue.Count > 0 && abilityPopupTimer <= 0.0f)
		{
			string text = abilityPopupQueue.Dequeue();
			if (IngameSingletonBase<IngameUIManager>.Loaded)
			{
				IngameSingletonBase<IngameUIManager>.Instance.DispPopupAbilityText(transform.localPosition, Player.MyTeam.TeamIndex != 0, text);
			}
			abilityPopupTimer = AbilityPopupInterval;
		}
	}

	private static void TickCoolTimes(Dictionary<int, float> coolTimes, float dt)
	{
		List<int> keys = new List<int>(coolTimes.Keys);
		foreach (int key in keys)
		{
			coolTimes[key] = Mathf.Max(0.0f, coolTimes[key] - dt);
		}
	}

	#endregion

	#region HP

	/// <summary>
	/// 被ダメージ. The attacker is null for obstacles.
	/// </summary>
	public void AddDamage(int damage, ActorPlayer attacker)
	{
		CurrentHP = Mathf.Clamp(CurrentHP - damage, 0, MaxHP);
	}

	/// <summary>
	/// 回復. A heal on a downed racer (the death-time heal abilities) revives it.
	/// </summary>
	public void HealDamage(int heal)
	{
		CurrentHP = Mathf.Clamp(CurrentHP + heal, 0, MaxHP);
	}

	#endregion

	#region 無敵・当たり判定

	public void SetInvincible(InvincibleReason reason, bool sw)
	{
		invincible[(int)reason] = sw;
	}

	public bool GetInvincible(InvincibleReason reason)
	{
		return invincible[(int)reason];
	}

	public void SetCollisionless(CollisionlessReason reason, bool sw)
	{
		collisionless[(int)reason] = sw;
	}

	#endregion

	#region クールタイム

	public void SetWrestleCoolTime(int index, float time)		{ wrestleCoolTime[index] = time; }
	public void SetShootingCoolTime(int index, float time)		{ shootingCoolTime[index] = time; }
	public void SetDefenseCoolTime(float time)					{ defenseCoolTime = time; }
	public void SetDodgeCoolTime(float time)					{ dodgeCoolTime = time; }
	public void SetSkirmishCoolTime(float time)					{ skirmishCoolTime = time; }

	public float GetWrestleCoolTime(int index)
	{
		float time;
		return wrestleCoolTime.TryGetValue(index, out time) ? time : 0.0f;
	}

	public float GetShootingCoolTime(int index)
	{
		float time;
		return shootingCoolTime.TryGetValue(index, out time) ? time : 0.0f;
	}

	public float GetDodgeCoolTime()
	{
		return dodgeCoolTime;
	}

	public bool IsWrestleCooling(int index)		{ return GetWrestleCoolTime(index) > 0.0f; }
	public bool IsShootingCooling(int index)	{ return GetShootingCoolTime(index) > 0.0f; }

	#endregion

	/// <summary>
	/// アビリティ名を表示待ちに積む (shown one by one above the racer)
	/// </summary>
	public void EnqueueAbilityPopupText(string text)
	{
		abilityPopupQueue.Enqueue(text);
	}
}
