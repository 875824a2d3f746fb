/*
 * Drives either the ParticleSystem on this object or, when there is none, every ParticleSystem
 * beneath it. Each frame a start delay holds the systems paused, a PauseManager pause freezes and
 * later resumes them, and an auto-destroy countdown hands the effect to IngameEffectManager.
 * Unscaled mode steps them by real time instead. Initialize or SetParam set the timers and flags
 * before use, and Attach or DetachSelf keep the link to an ActorPlayer.
 */
using UnityEngine;

public class ParticleEffect : MonoBehaviour
{
	//----------------y-----------
	//変数
	//----------------------------

	//エフェクトされたキャラは60番以降
	const int CharacterNum = 60;


	ParticleSystem		Particle;
	ParticleSystem[]	ChildParticles;

	//エフェクト名(後でエフェクトの管理に使う)
	public IngameDefs.IngameEffectNo EffectNo { get; private set; }

	//エフェクトに対しての属性
	public Defs.Attribute EffectAttribute { get; private set; }

	//自動削除
	bool autoDestroy;

	//発出
	float lifeTime;

	//遅延発出
	float delayTimer;

	//エフェクト時間
	public float Duration { get; private set; }

	//プール管理されているか
	public bool IsPooling { get; private set; }

	//-------------------------------------------------
	//エフェクト作のbase処理
	//-------------------------------------------------
	bool isPause = false;
	private bool pauseEnable = true;

	//固定値
	readonly Vector3 BasePos = new Vector3(0,1,0);

	//アタッチしていたら～
	public bool IsAttachedActor { get; private set; }
	private ActorPlayer attachedActor;

	// パーティクルが１つか？複数あるか？
	bool IsSingleParticle { get; set; }

	void Start()
	{
		IsSingleParticle = true;
		// Start and Initialize both choose this mode, and only the multi-system case fills
		// ChildParticles. Every later call branches on IsSingleParticle.
		Particle = GetComponent<ParticleSystem>();

		if (Particle == null)
		{
			ChildParticles = GetComponentsInChildren<ParticleSystem>();
			IsSingleParticle = false;
		}
	}

	//設定フラグ
	public bool WorksUnscaledTime { get; set; }

	void Update()
	{
		//遅延更新してからのみの場合
		if (delayTimer > 0)
		{
			if (WorksUnscaledTime)delayTimer -= Time.unscaledDeltaTime;
			else
			{
				// With pausing enabled the delay freezes during a game pause, so a 0.5 s delay
				// still needs 0.5 s of unpaused play.
				if(!pauseEnable || (!PauseManager.IsGamePause && !PauseManager.IsPause)) delayTimer -= Time.deltaTime;
			}

			//0秒経過の時点でフラグの状態が反映されるのでフラグの初期化はここで動くようにする
			if (delayTimer > 0)
			{
				if (IsSingleParticle) Particle.Pause();
				else
				{
					foreach (var particle in ChildParticles)
					{
						particle.Pause();
					}
				}

				return;
			}
			else
			{
				// Once the delay runs out the systems start, and this same frame goes on into the
				// pause and lifetime checks below.
				if (IsSingleParticle) Particle.Play();
				else
				{
					foreach (var particle in ChildParticles)
					{
						particle.Play();
					}
				}
			}
		}

		//ポーズ対応
		if (!WorksUnscaledTime && pauseEnable)
		{
			//ポーズ処理
			if (PauseManager.IsGamePause || PauseManager.IsPause)
			{
				// isPause makes Pause and Play fire once per change rather than every frame. It
				// also holds the lifetime countdown below.
				if (!isPause)
				{
					if (IsSingleParticle) Particle.Pause();
					else
					{
						foreach (var particle in ChildParticles)
						{
							particle.Pause();
						}
					}

					isPause = true;
				}
			}

			//ポーズが終わったので
			else
			{
				if (isPause)
				{
					if (IsSingleParticle) Particle.Play();
					else
					{
						foreach (var particle in ChildParticles)
						{
							particle.Play();
						}
					}

					isPause = false;
				}
			}
		}

		//自動削除
		if (!isPause && autoDestroy)
		{
			// Counts down scaled time even in unscaled mode, starting from the Duration that
			// SetParam copied.
			lifeTime -= Time.deltaTime;

			if (lifeTime <= 0)
			{
				IngameEffectManager.DestroyEffect(this);
			}
		}

		// Steps the root system, or each child system when the root has none, by real time.
		if(WorksUnscaledTime)
		{
			if (IsSingleParticle) Particle.Simulate(Time.unscaledDeltaTime, true, false);
			else
			{
				foreach (var particle in ChildParticles)
				{
					// Children are stepped without their own children because
					// GetComponentsInChildren already lists the nested systems.
					particle.Simulate(Time.unscaledDeltaTime, false, false);
				}
			}
		}
	}

	//------使いまわすしかないから1度でも使われたエフェクトは破棄無しとやんなきゃだめとかめんどい

	//使う前の初期化メソッド
	public void Initialize(bool _autoDestroy, bool _pauseEnable, float _duration)
	{
		IsSingleParticle = true;
		Particle = GetComponent<ParticleSystem>();

		if (Particle == null)
		{
			ChildParticles = GetComponentsInChildren<ParticleSystem>();
			IsSingleParticle = false;
		}

		Duration = _duration;
		// Duration is set first because SetParam copies it into lifeTime when auto-destroy is on.
		// No start delay is used here.
		SetParam(_autoDestroy, _pauseEnable, 0);
	}

	//ほとんど初期化メソッドと同じだけどこれひどい気がするんだよなあ
	public void SetParam(bool _autoDestroy, bool _pauseEnable, float _delay = 0)
	{
		autoDestroy = _autoDestroy;

		pauseEnable = _pauseEnable;

		if (autoDestroy)
		{
			lifeTime = Duration;
		}

		delayTimer = _delay;
	}

	public void SetAttribute(bool pooling, IngameDefs.IngameEffectNo efno, Defs.Attribute atr)
	{
		IsPooling = pooling;
		EffectNo = efno;
		EffectAttribute = atr;
	}

	//アクターに追従（文字通り）
	public void Attach(ActorPlayer _actor)
	{
		IsAttachedActor = true;
		attachedActor = _actor;
	}

	public void Detach()
	{
		IsAttachedActor = false;
		attachedActor = null;
	}

	public void DetachSelf()
	{
		if(IsAttachedActor)
		{
			// The actor is told to drop this effect before the link is cleared. Detach clears only
			// this side.
			attachedActor.DetachEffect(this);
			IsAttachedActor = false;
			attachedActor = null;
		}
	}

	public void SetPause(bool sw)
	{
		if (IsSingleParticle)
		{
			if(sw) Particle.Pause();
			else Particle.Play();
		}
		else
		{
			foreach (var particle in ChildParticles)
			{
				if(sw) particle.Pause();
				else particle.Play();
			}
		}
	}
}
