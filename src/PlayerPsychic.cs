using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

/// <summary>
/// プレイヤーサイキック.
/// </summary>
public class PlayerPsychic : PlayerComponentBase
{
	/// <summary>
	/// The psychic ID.
	/// </summary>
	public int PsychicID { get; private set; }
	/// <summary>
	/// 使用可能か.
	/// </summary>
	new public bool CanUse
	{
		get
		{
			if (!this.Player.Status.IsAlive)
			{
				return false;
			}

			if (IngameTutorialManager.IsForbid(this.Player.MyTeam.TeamIndex, IngameDefs.TutorialActionFlag.ForbidPsychic))
			{
				return false;
			}

			if (this.PsychicParam == null)
			{
				return false;
			}

			if(this.Player.Status.CurrentPsychicPower < this.PsychicParam.MaxPsychicPower)
			{
				return false;
			}

			return true;
		}
	}

	/// <summary>
	/// Check of exist alive target
	/// </summary>
	public bool CheckAliveTarget()
	{
		// 敵がいない場合は失敗
		if (this.PsychicParam.EffectSettings != null &&
			this.PsychicParam.EffectSettings.Length > 0)
		{
			IngameDefs.PsychicTarget target = this.PsychicParam.EffectSettings[0].Target;
			if (target == IngameDefs.PsychicTarget.Enemy ||
				target == IngameDefs.PsychicTarget.EnemyTeam)
			{
				ActorPlayer mainPlayer = IngameSingletonBase<ActorManager>.Instance.GetActivePlayer(1 - this.Player.MyTeam.TeamIndex);
				if (mainPlayer == null || mainPlayer.Status.IsAlive == false)
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// The psychic parameter.
	/// </summary>
	public SO_PsychicParam PsychicParam { get; private set; }

	/// <summary>
	/// サイキックの拡張パラメータクラス.
	/// </summary>
	public class PsychicParamExtension
	{
		/// <summary>
		/// パラメータマスター.
		/// </summary>
		public SO_PsychicParam baseParam;

		/// <summary>
		/// 属性.
		/// </summary>
		public Defs.Attribute atr;
		/// <summary>
		/// サイキックの発生エフェクト番号.
		/// </summary>
		public IngameDefs.IngameEffectNo particleNo;
		/// <summary>
		/// サイキックのボイス種別.
		/// </summary>
		public IngameVoiceManager.IngameVoiceReq voiceType;
		/// <summary>
		/// サイキックの音番号.
		/// </summary>
		public SeNo seNo;
        /// <summary>
        /// サイキックの演出種別.
        /// </summary>
        public IngameDefs.PsychicDirectionType directionType;
	}
	public PlayerPsychic.PsychicParamExtension PsychicParamExt
	{
		get;
		private set;
	}

	public class PrecalcInfo
	{
		public ActorPlayer target;
		public int damage;
		public bool weak;
		public bool resist;
		public bool critical;

		public PrecalcInfo() {}
	}

	private PrecalcInfo[] precalcData = null;
	public PrecalcInfo[] PrecalcData
	{
		get
		{
			return this.precalcData;
		}
	}

	/// <summary>
	/// 準備.
	/// </summary>
	/// <param name="id">ID.</param>
	public void Prepare(int id, Defs.Attribute atr)
	{
		this.PsychicID = id;
		this.PsychicParam = IngameParam.GetPsychicParam(this.PsychicID);

		this.PsychicParamExt = new PlayerPsychic.PsychicParamExtension();
		this.PsychicParamExt.baseParam = this.PsychicParam;
		this.PsychicParamExt.atr = atr;
		this.PsychicParamExt.particleNo = IngameDefs.IngameEffectNo.None;
		this.PsychicParamExt.seNo = SeNo.None;

#if true	// サイキックパラメータ調整中使用
		if (this.PsychicParam != null &&
			this.PsychicParam.EffectSettings != null &&
			this.PsychicParam.EffectSettings.Length > 0)
		{
			SO_PsychicParam.PsychicEffectSetting mainEffect = this.PsychicParam.EffectSettings[ 0 ];
			switch (mainEffect.Type)
			{
                // ダメージHP.
                case IngameDefs.PsychicType.DamageHP:
                    {
                        this.PsychicParamExt.particleNo = mainEffect.ParticleNo;
                        this.PsychicParamExt.voiceType = IngameVoiceManager.IngameVoiceReq.PsychicDamage;
                        switch (atr)
                        {
                            case Defs.Attribute.Heat:
                                this.PsychicParamExt.seNo = SeNo.se267;
                                break;
                            case Defs.Attribute.Pulse:
                                this.PsychicParamExt.seNo = SeNo.se268;
                                break;
                            case Defs.Attribute.Blow:
                                this.PsychicParamExt.seNo = SeNo.se269;
                                break;
                        }
                        this.PsychicParamExt.directionType = IngameDefs.PsychicDirectionType.Attack;
                    }
                    break;

                // 回復HP.
                case IngameDefs.PsychicType.HealHP:
                    {
                        this.PsychicParamExt.particleNo = IngameDefs.IngameEffectNo.Ef_Recovery;
                        this.PsychicParamExt.voiceType = IngameVoiceManager.IngameVoiceReq.PsychicReinforce;
                        this.PsychicParamExt.seNo = SeNo.se274;
                        this.PsychicParamExt.directionType = IngameDefs.PsychicDirectionType.Heal;
                    }
                    break;

                // 回復HP割合.
                case IngameDefs.PsychicType.HealHPRate:
                    {
                        this.PsychicParamExt.particleNo = IngameDefs.IngameEffectNo.Ef_Recovery;
                        this.PsychicParamExt.voiceType = IngameVoiceManager.IngameVoiceReq.PsychicReinforce;
                        this.PsychicParamExt.seNo = SeNo.se274;
                        this.PsychicParamExt.directionType = IngameDefs.PsychicDirectionType.Heal;
                    }
                    break;

                // 回復HPカウント.
                case IngameDefs.PsychicType.HealHPCount:
                    {
                        this.PsychicParamExt.particleNo = IngameDefs.IngameEffectNo.Ef_Psychic_Buff;
                        this.PsychicParamExt.voiceType = IngameVoiceManager.IngameVoiceReq.PsychicReinforce;
                        this.PsychicParamExt.seNo = SeNo.se274;
                        this.PsychicParamExt.directionType = IngameDefs.PsychicDirectionType.Buff;
                    }
                    break;

                // 強化*.
                case IngameDefs.PsychicType.ReinforceWrestle:
				case IngameDefs.PsychicType.ReinforceShooting:
				case IngameDefs.PsychicType.ReinforceDefense:
				case IngameDefs.PsychicType.ReinforceMovingSpeed:
				case IngameDefs.PsychicType.ReinforceDodge:
				case IngameDefs.PsychicType.ReinforceBarrier:
				case IngameDefs.PsychicType.ReinforceCounter:
				case IngameDefs.PsychicType.ReinforceAbility:
				case IngameDefs.PsychicType.ReinforceAll:
				case IngameDefs.PsychicType.CancelDebuff:
					{
						this.PsychicParamExt.particleNo = IngameDefs.IngameEffectNo.Ef_Psychic_Buff;
						this.PsychicParamExt.voiceType = IngameVoiceManager.IngameVoiceReq.PsychicReinforce;
						this.PsychicParamExt.seNo = SeNo.se270;
                        this.PsychicParamExt.directionType = IngameDefs.PsychicDirectionType.Buff;
                    }
					break;

				// 弱体化*.
				case IngameDefs.PsychicType.WeakenWrestle:
				case IngameDefs.PsychicType.WeakenShooting:
				case IngameDefs.PsychicType.WeakenDefense:
				case IngameDefs.PsychicType.WeakenMovingSpeed:
				case IngameDefs.PsychicType.WeakenDodge:
				case IngameDefs.PsychicType.WeakenBarrier:
				case IngameDefs.PsychicType.WeakenCounter:
				case IngameDefs.PsychicType.WeakenAbility:
				case IngameDefs.PsychicType.WeakenAll:
				case IngameDefs.PsychicType.CancelBuff:
					{
						this.PsychicParamExt.particleNo = IngameDefs.IngameEffectNo.Ef_Weaken;
						this.PsychicParamExt.voiceType = IngameVoiceManager.IngameVoiceReq.PsychicWeaken;
						this.PsychicParamExt.seNo = SeNo.se271;
                        this.PsychicParamExt.directionType = IngameDefs.PsychicDirectionType.Debuff;
                    }
					break;

				// 禁止*.
				case IngameDefs.PsychicType.ForbidAttack:
				case IngameDefs.PsychicType.ForbidChange:
				case IngameDefs.PsychicType.ForbidAbility:
				case IngameDefs.PsychicType.ForbidDodge:
				case IngameDefs.PsychicType.ForbidBarrier:
				case IngameDefs.PsychicType.ForbidCounter:
					{
						this.PsychicParamExt.particleNo = IngameDefs.IngameEffectNo.Ef_Forbid;
						this.PsychicParamExt.voiceType = IngameVoiceManager.IngameVoiceReq.PsychicWeaken;
						this.PsychicParamExt.seNo = SeNo.se273;
                        this.PsychicParamExt.directionType = IngameDefs.PsychicDirectionType.Debuff;
                    }
					break;

				// 耐性*.
				case IngameDefs.PsychicType.ResistHeat:
				case IngameDefs.PsychicType.ResistPulse:
				case IngameDefs.PsychicType.ResistBlow:
					{
						this.PsychicParamExt.particleNo = IngameDefs.IngameEffectNo.Ef_Psychic_Buff;
						this.PsychicParamExt.voiceType = IngameVoiceManager.IngameVoiceReq.PsychicReinforce;
						this.PsychicParamExt.seNo = SeNo.se271;
                        this.PsychicParamExt.directionType = IngameDefs.PsychicDirectionType.Buff;
                    }
					break;

				// クールダウンタイム短縮*.
				case IngameDefs.PsychicType.ReduceWrestleCoolTime:
				case IngameDefs.PsychicType.ReduceShootingCoolTime:
				case IngameDefs.PsychicType.ReduceDefenseCoolTime:
					{
						this.PsychicParamExt.particleNo = IngameDefs.IngameEffectNo.Ef_Psychic_Buff;
						this.PsychicParamExt.voiceType = IngameVoiceManager.IngameVoiceReq.PsychicReinforce;
						this.PsychicParamExt.seNo = SeNo.se271;
                        this.PsychicParamExt.directionType = IngameDefs.PsychicDirectionType.Buff;
                    }
					break;

				// 無敵.
				case IngameDefs.PsychicType.Invincible:
					{
						this.PsychicParamExt.particleNo = IngameDefs.IngameEffectNo.Ef_Invincible;
						this.PsychicParamExt.voiceType = IngameVoiceManager.IngameVoiceReq.PsychicReinforce;
						this.PsychicParamExt.seNo = SeNo.se272;
                        this.PsychicParamExt.directionType = IngameDefs.PsychicDirectionType.Buff;
                    }
					break;
			}
		}
#endif
	}

	/// <summary>
	/// HPダメージ.
	/// </summary>
	void DamageHP(SO_PsychicParam.PsychicEffectSetting _setting, bool isMain)
	{
		switch (_setting.Target)
		{
			case IngameDefs.PsychicTarget.MySelf:
			case IngameDefs.PsychicTarget.Enemy:
				{
					ActorPlayer player = (_setting.Target == IngameDefs.PsychicTarget.MySelf) ? IngameSingletonBase<ActorManager>.Instance.GetActivePlayer(this.Player.MyTeam.TeamIndex) : IngameSingletonBase<ActorManager>.Instance.GetActivePlayer(1 - this.Player.MyTeam.TeamIndex);
					if(isMain == true)
					{
						player.Damager.AddPsychicDamage(this.Player, this.precalcData[0].damage);
					}
					else
					{
                        player.Damager.AddPsychicDamage(_setting, this.Player.Status.Attribute, this.Player);
					}
				}
				break;

			case IngameDefs.PsychicTarget.MyTeam:
			case IngameDefs.PsychicTarget.EnemyTeam:
				{
					List<ActorPlayer> members = (_setting.Target == IngameDefs.PsychicTarget.MyTeam) ? IngameSingletonBase<ActorManager>.Instance.GetMemberList(this.Player.MyTeam.TeamIndex) : IngameSingletonBase<ActorManager>.Instance.GetMemberList(1 - this.Player.MyTeam.TeamIndex);
					for(int i = 0 ; i < members.Count ; ++i)
					{
						ActorPlayer member = members[i];
						if (member.Status.IsAlive == true)
						{
							if(isMain == true)
							{
								member.Damager.AddPsychicDamage(this.Player, this.precalcData[i].damage);
							}
							else
							{
                                member.Damager.AddPsychicDamage(_setting, this.Player.Status.Attribute, this.Player);
							}
						}
					}
				}
				break;
		}
	}

	/// <summary>
	/// 状態異常だったものを設定.
	/// </summary>
	void SetStatusAilments(IngameDefs.StatusAilments _kind, SO_PsychicParam.PsychicEffectSetting _setting)
	{
		switch (_setting.Target)
		{
			case IngameDefs.PsychicTarget.MySelf:
				{
					this.Player.Status.Ailments.SetStatusAilment(_kind, _setting.EffectTime, _setting.EffectValue);
				}
				break;

			case IngameDefs.PsychicTarget.MyTeam:
				{
					List<ActorPlayer> members = IngameSingletonBase<ActorManager>.Instance.GetMemberList(this.Player.MyTeam.TeamIndex);
					foreach (var item in members)
					{
						if(item.Status.IsAlive)
						{
							item.Status.Ailments.SetStatusAilment(_kind, _setting.EffectTime, _setting.EffectValue);
						}
					}
				}
				break;

			case IngameDefs.PsychicTarget.Enemy:
				{
					ActorPlayer player = IngameSingletonBase<ActorManager>.Instance.GetActivePlayer(1 - this.Player.MyTeam.TeamIndex);
					player.Status.Ailments.SetStatusAilment(_kind, _setting.EffectTime, _setting.EffectValue);
				}
				break;

			case IngameDefs.PsychicTarget.EnemyTeam:
				{
					List<ActorPlayer> members = IngameSingletonBase<ActorManager>.Instance.GetMemberList(1 - this.Player.MyTeam.TeamIndex);
					foreach (var item in members)
					{
						if (item.Status.IsAlive)
						{
							item.Status.Ailments.SetStatusAilment(_kind, _setting.EffectTime, _setting.EffectValue);
						}
					}
				}
				break;
		}
	}

	/// <summary>
	/// 回復HP.
	/// </summary>
	void HealHP(bool _isRate, SO_PsychicParam.PsychicEffectSetting _setting)
	{
		switch (_setting.Target)
		{
			case IngameDefs.PsychicTarget.MySelf:
				{
					this.HealHPBase(_isRate, _setting.EffectValue);
				}
				break;

			case IngameDefs.PsychicTarget.MyTeam:
				{
					List<ActorPlayer> members = IngameSingletonBase<ActorManager>.Instance.GetMemberList(this.Player.MyTeam.TeamIndex);
					foreach (var item in members)
					{
						item.Psychic.HealHPBase(_isRate, _setting.EffectValue);
					}
				}
				break;

			case IngameDefs.PsychicTarget.Enemy:
				{
					ActorPlayer player = IngameSingletonBase<ActorManager>.Instance.GetActivePlayer(1 - this.Player.MyTeam.TeamIndex);
					player.Psychic.HealHPBase(_isRate, _setting.EffectValue);
				}
				break;

			case IngameDefs.PsychicTarget.EnemyTeam:
				{
					List<ActorPlayer> members = IngameSingletonBase<ActorManager>.Instance.GetMemberList(1 - this.Player.MyTeam.TeamIndex);
					foreach (var item in members)
					{
						item.Psychic.HealHPBase(_isRate, _setting.EffectValue);
					}
				}
				break;
		}
	}

	/// <summary>
	/// 回復HP(ベース処理).
	/// </summary>
	void HealHPBase(bool _isRate, float _effectValue)
	{
		if (this.Player.Status.IsAlive)
		{
			int healHP = (_isRate) ? (int)((float)this.Player.Status.MaxHP * _effectValue) : (int)_effectValue;
			this.Player.Status.HealDamage(healHP);

            if (Player.gameObject.activeSelf)
            {
                IngameEffectManager.CreateEffectAttachActor(IngameDefs.IngameEffectNo.Ef_Recovery, Defs.Attribute.None, Player, 0.0f);
            }
            else if (Player.MyTeam.TeamIndex == 0)
            {
                IngamePlayerTeamIconController playerTeamIconController = IngameSingletonBase<IngameUIManager>.Instance.GetPlayerTeamIconController();
                IngameEffectManager.CreateEffect(IngameDefs.IngameEffectNo.Ef_RecoveryUI, Defs.Attribute.None, playerTeamIconController.GetIconTransform(Player.MyIndex), Vector3.back, 0.0f);
            }
		}
	}

	/// <summary>
	/// サイキック使用の事前計算.
	/// </summary>
	public void Precalc()
	{
		if (this.PsychicParam.EffectSettings == null ||
			this.PsychicParam.EffectSettings.Length <= 0)
		{
			return;
		}

		this.Player.Status.CurrentPsychicPower = 0.0f; // サイキックゲージを消費

		SO_PsychicParam.PsychicEffectSetting mainEffect = this.PsychicParam.EffectSettings[ 0 ];
		IngameDefs.PsychicType type = mainEffect.Type;

		switch (type)
		{
			// ダメージHP.
			case IngameDefs.PsychicType.DamageHP:
				{
                    switch (mainEffect.Target)
					{
						case IngameDefs.PsychicTarget.MySelf:
						case IngameDefs.PsychicTarget.Enemy:
							{
								ActorPlayer player = (mainEffect.Target == IngameDefs.PsychicTarget.MySelf) ? IngameSingletonBase<ActorManager>.Instance.GetActivePlayer(this.Player.MyTeam.TeamIndex) : IngameSingletonBase<ActorManager>.Instance.GetActivePlayer(1 - this.Player.MyTeam.TeamIndex);
								if(this.precalcData == null)
								{
									this.precalcData = new PrecalcInfo[ 1 ];
									this.precalcData[ 0 ] = new PrecalcInfo();
								}
								this.precalcData[0].target = player;
								this.precalcData[0].damage = player.Damager.CalcPsychicDamage(mainEffect, this.Player.Status.Attribute, this.Player, out this.precalcData[0].weak, out this.precalcData[0].resist, out this.precalcData[0].critical);
							}
							break;
						case IngameDefs.PsychicTarget.MyTeam:
						case IngameDefs.PsychicTarget.EnemyTeam:
							{
								List<ActorPlayer> members = (mainEffect.Target == IngameDefs.PsychicTarget.MyTeam) ? IngameSingletonBase<ActorManager>.Instance.GetMemberList(this.Player.MyTeam.TeamIndex) : IngameSingletonBase<ActorManager>.Instance.GetMemberList(1 - this.Player.MyTeam.TeamIndex);
								if(this.precalcData == null)
								{
									this.precalcData = new PrecalcInfo[ members.Count ];
								}
								for(int i = 0 ; i < members.Count ; ++i)
								{
									ActorPlayer member = members[i];
									if (member.Status.IsAlive == true)
									{
										if(this.precalcData[i] == null)
										{
											this.precalcData[i] = new PrecalcInfo();
										}
										this.precalcData[i].target = member;
										this.precalcData[i].damage = member.Damager.CalcPsychicDamage(mainEffect, this.Player.Status.Attribute, this.Player, out this.precalcData[i].weak, out this.precalcData[i].resist, out this.precalcData[i].critical);
									}
								}
							}
							break;
					}
				}
				break;
		}
	}

	/// <summary>
	/// サイキック使用.
	/// </summary>
	public void UsePsychic()
	{
		for (int i = 0; i < this.PsychicParam.EffectSettings.Length; i++)
		{
			SO_PsychicParam.PsychicEffectSetting setting = this.PsychicParam.EffectSettings[i];

			switch (setting.Type)
			{
				// ダメージHP.
				case IngameDefs.PsychicType.DamageHP:
					{
						this.DamageHP(setting, i == 0);
					}
					break;

				// 回復HP.
				case IngameDefs.PsychicType.HealHP:
					{
						this.HealHP(false, setting);
					}
					break;

				// 回復HP割合.
				case IngameDefs.PsychicType.HealHPRate:
					{
						this.HealHP(true, setting);
					}
					break;

				// 回復HPカウント.
				case IngameDefs.PsychicType.HealHPCount:
					{
						this.SetStatusAilments(IngameDefs.StatusAilments.ReduceCoolTimeEnd, setting);
					}
					break;

				// 強化*.
				case IngameDefs.PsychicType.ReinforceWrestle:
					{
						this.SetStatusAilments(IngameDefs.StatusAilments.ReinforceStart, setting);
					}
					break;

				case IngameDefs.PsychicType.ReinforceShooting:
					{
						this.SetStatusAilments(IngameDefs.StatusAilments.ReinforceShooting, setting);
					}
					break;

				case IngameDefs.PsychicType.ReinforceDefense:
					{
						this.SetStatusAilments(IngameDefs.StatusAilments.ReinforceDefense, setting);
					}
					break;

				case IngameDefs.PsychicType.ReinforceMovingSpeed:
					{
						this.SetStatusAilments(IngameDefs.StatusAilments.ReinforceMovingSpeed, setting);
					}
					break;

				case IngameDefs.PsychicType.ReinforceDodge:
					{
						this.SetStatusAilments(IngameDefs.StatusAilments.ReinforceDodge, setting);
					}
					break;

				case IngameDefs.PsychicType.ReinforceBarrier:
					{
						this.SetStatusAilments(IngameDefs.StatusAilments.ReinforceBarrier, setting);
					}
					break;

				case IngameDefs.PsychicType.ReinforceCounter:
					{
						this.SetStatusAilments(IngameDefs.StatusAilments.ReinforceCounter, setting);
					}
					break;

				case IngameDefs.PsychicType.ReinforceAbility:
					{
						this.SetStatusAilments(IngameDefs.StatusAilments.ReinforceAbility, setting);
					}
					break;

				case IngameDefs.PsychicType.ReinforceAll:
					{
						this.SetStatusAilments(IngameDefs.StatusAilments.ReinforceAll, setting);
					}
					break;

				// 弱体化*.
				case IngameDefs.PsychicType.WeakenWrestle:
					{
						this.SetStatusAilments(IngameDefs.StatusAilments.ReinforceEnd, setting);
					}
					break;

				case IngameDefs.PsychicType.WeakenShooting:
					{
						this.SetStatusAilments(IngameDefs.StatusAilments.WeakenShooting, setting);
					}
					break;

				case IngameDefs.PsychicType.WeakenDefense:
					{
						this.SetStatusAilments(IngameDefs.StatusAilments.WeakenDefense, setting);
					}
					break;

				case IngameDefs.PsychicType.WeakenMovingSpeed:
					{
						this.SetStatusAilments(IngameDefs.StatusAilments.WeakenMovingSpeed, setting);
					}
					break;

				case IngameDefs.PsychicType.WeakenDodge:
					{
						this.SetStatusAilments(IngameDefs.StatusAilments.WeakenDodge, setting);
					}
					break;

				case IngameDefs.PsychicType.WeakenBarrier:
					{
						this.SetStatusAilments(IngameDefs.StatusAilments.WeakenBarrier, setting);
					}
					break;

				case IngameDefs.PsychicType.WeakenCounter:
					{
						this.SetStatusAilments(IngameDefs.StatusAilments.WeakenCounter, setting);
					}
					break;

				case IngameDefs.PsychicType.WeakenAbility:
					{
						this.SetStatusAilments(IngameDefs.StatusAilments.WeakenAbility, setting);
					}
					break;

				case IngameDefs.PsychicType.WeakenAll:
					{
						this.SetStatusAilments(IngameDefs.StatusAilments.WeakenAll, setting);
					}
					break;

				// 禁止*.
				case IngameDefs.PsychicType.ForbidAttack:
					{
						this.SetStatusAilments(IngameDefs.StatusAilments.WeakenEnd, setting);
					}
					break;

				case IngameDefs.PsychicType.ForbidChange:
					{
						this.SetStatusAilments(IngameDefs.StatusAilments.ForbidMemberChange, setting);
					}
					break;

				case IngameDefs.PsychicType.ForbidDodge:
					{
						this.SetStatusAilments(IngameDefs.StatusAilments.ForbidDodge, setting);
					}
					break;

				case IngameDefs.PsychicType.ForbidBarrier:
					{
						this.SetStatusAilments(IngameDefs.StatusAilments.ForbidBarrier, setting);
					}
					break;

				case IngameDefs.PsychicType.ForbidCounter:
					{
						this.SetStatusAilments(IngameDefs.StatusAilments.ForbidCounter, setting);
					}
					break;

				case IngameDefs.PsychicType.ForbidAbility:
					{
						this.SetStatusAilments(IngameDefs.StatusAilments.ForbidAbility, setting);
					}
					break;

				// 耐性*.
				case IngameDefs.PsychicType.ResistHeat:
					{
						this.SetStatusAilments(IngameDefs.StatusAilments.ResistStart, setting);
					}
					break;

				case IngameDefs.PsychicType.ResistPulse:
					{
						this.SetStatusAilments(IngameDefs.StatusAilments.ResistPulse, setting);
					}
					break;

				case IngameDefs.PsychicType.ResistBlow:
					{
						this.SetStatusAilments(IngameDefs.StatusAilments.ResistBlow, setting);
					}
					break;

				// クールダウンタイム短縮*.
				case IngameDefs.PsychicType.ReduceWrestleCoolTime:
					{
						this.SetStatusAilments(IngameDefs.StatusAilments.ReduceWrestleCoolTime, setting);
					}
					break;

				case IngameDefs.PsychicType.ReduceShootingCoolTime:
					{
						this.SetStatusAilments(IngameDefs.StatusAilments.ResistEnd, setting);
					}
					break;

				case IngameDefs.PsychicType.ReduceDefenseCoolTime:
					{
						this.SetStatusAilments(IngameDefs.StatusAilments.ReduceDefenseCoolTime, setting);
					}
					break;

				// 無敵.
				case IngameDefs.PsychicType.Invincible:
					{
						this.SetStatusAilments(IngameDefs.StatusAilments.ForbidEnd, setting);
					}
					break;

				// 状態異常解除（デバフ）
				case IngameDefs.PsychicType.CancelDebuff:
					{
						this.SetStatusAilments(IngameDefs.StatusAilments.CancelPlayerDebaff, setting);
					}
					break;

				// 状態異常解除（バフ）
				case IngameDefs.PsychicType.CancelBuff:
					{
						this.SetStatusAilments(IngameDefs.StatusAilments.CancelBaffStart, setting);
					}
					break;
			}
		}
	}
}
