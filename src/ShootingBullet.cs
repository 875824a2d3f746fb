/*
 * A pooled projectile that waits in Attach state, with its collider off and its lifetime frozen,
 * under whatever parent created it. A Launch call reparents it to the ActorManager transform,
 * enables the collider and switches it to Move. In Move it flies straight, homes on the opposing
 * active player, or, as a fannel carrier, follows the launcher. After launch its lifetime runs
 * down, and at zero it spawns an explosion bullet or a death effect and returns to BulletManager.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShootingBullet : BulletBase
{
	private enum State
	{
		Attach,
		PathMove,
		Move,
	}

	public override BulletManager.BulletType	MyBulletType	{ get { return BulletManager.BulletType.Shooting; } }

	public override IngameDefs.AttackKind		AttackeType		{ get { return IngameDefs.AttackKind.Shooting; } }

	public SO_ActionParamShooting AttackParam { get { return this.AttackParamBase as SO_ActionParamShooting; } }
	public ParticleEffect BulletEffect { get; set; }
	/// <summary>
	/// Velocity of the opposing player (or of the launcher if none), added to every step on top of
	/// MoveDir times MoveSpeed.
	/// </summary>
	public Vector3 TargetMoveVec { get; private set; }
	public List<SO_ActionParamBase.EnemyStatusSet> StatusSet { get; set; }

	private State currentState;
	private bool isHoming;
	private float homingSpeed;

	private Vector3 _generatePos;
	public Vector3 GeneratePos
	{
		get { return _generatePos; }
		set { _generatePos = value; }
	}

	private int addType;
	private float velocityX;
	private float velocityY;
	private float velocityZ;
	
	public bool FannleBullet
	{
		get { return _fannelBullet; }
		set { _fannelBullet = value; }
	}
	private bool	_fannelBullet;
	
	public Fannel Fannel
	{
		get { return _fannel; }
		set { _fannel = value; }
	}
	private Fannel	_fannel;
	private RoutePoint[] routeList;
	private float smoothTime = 0.01f;
	private Vector3 velocity = Vector3.zero;

	// ---------------------------------------------------------------

	void Update()
	{
		if (PauseManager.IsPause || PauseManager.IsGamePause)
		{
			return;
		}

		switch (currentState)
		{
			case State.Attach:
				// 何もしない
				break;
			case State.Move:
				UpdateMove();
				break;
		}

		UpdateCommon();
	}

	/// <summary>
	/// Attached bullets return before the countdown, so the lifetime only runs after launch.
	/// </summary>
	private void UpdateCommon()
	{
		// アタッチ中は寿命を減らさない
		if (IsAttached())
		{
			return;
		}

		// ライフタイム
		LifeTime -= Time.deltaTime;
		if (LifeTime <= 0.0f)
		{
			if (AttackParam.IsExplosion)
			{
				// The explosion starts at this bullet's local position in the shared ActorManager
				// space and drifts at the combined velocity: TargetMoveVec (2, 0, 0) plus MoveDir
				// (0, 0, 1) at speed 30 gives (2, 0, 30).
				BulletManager.CreateExplosionBullet(LaunchPlayer, AttackParam, BulletLv, BulletAttribute, transform.localPosition, true, TargetMoveVec + MoveDir * MoveSpeed);
			}
			else if (AttackParam.DeathEffect != IngameDefs.IngameEffectNo.None)
			{
				IngameEffectManager.CreateEffect(AttackParam.DeathEffect, Defs.Attribute.None, transform.parent, transform.localPosition, 0f);
			}

			BulletManager.DestroyBullet(this);
		}
	}

	// パスがないときの通常移動・Homing処理
	private void UpdateMove()
	{
		Vector3 pos = transform.localPosition;
		
		// 射撃が扇ベースだった場合の扇使用時のみの処理
		if(AttackParam.Fannel && !_fannelBullet)
		{
			// 角度を同じにして
			transform.localRotation = LaunchPlayer.transform.localRotation;
			// 座標設定
    		Vector3 localPos = LaunchPlayer.transform.localPosition;
			// A fannel carrier ignores MoveDir and is placed at GeneratePos along the launcher's
			// right, up and forward axes, so (1, 2, 0) is one unit right and two up; it copies the
			// launcher's rotation and returns before LookRotation.
			Vector3 rightVec = LaunchPlayer.transform.right * _generatePos.x;
			Vector3 upVec = LaunchPlayer.transform.up * _generatePos.y;
			Vector3 forwardVec = LaunchPlayer.transform.forward * _generatePos.z;

			transform.localPosition =  localPos + forwardVec + upVec + rightVec;
			return;
		}
		else
		{
			// 射撃の誘導
			if (isHoming)
			{
				// ローカルの場合はActor座標になってしまうのでチームを取得して対象を探すようにする
				ActorPlayer player = IngameSingletonBase<ActorManager>.Instance.GetActivePlayer(1 - LaunchPlayer.MyTeam.TeamIndex);
				// With team indices 0 and 1, 1 - TeamIndex picks the other team.
				if (player != null)
				{
					// 相手の移動ベクトルから未来位置を取得し、未来位置から敵への方向で誘導する
					TargetMoveVec = player.Move.MoveDir * player.Move.NowSpeed;
					pos += TargetMoveVec * Time.deltaTime;

					// 誘導対象への方向
					Vector3 toTargetVec = player.ColliderPos - pos;
					float toTargetDist = toTargetVec.magnitude;
					if (toTargetDist > 0.0f)
					{
						// MoveDir turns at most homingSpeed degrees per second toward the target,
						// so 90 in a 0.02 s frame allows 1.8 degrees; a magnitude delta of 0 keeps
						// MoveDir's length.
						toTargetVec /= toTargetDist;

						// 移動方向を更新
						MoveDir = Vector3.RotateTowards(
							MoveDir,
							toTargetVec,
							Mathf.Deg2Rad * (homingSpeed * Time.deltaTime),
							0.0f);
					}

					// 近距離に達したらホーミングを解除する
					if (toTargetDist <= AttackParam.HomingCancelDist)
					{
						// Homing ends for good once the target is within HomingCancelDist and
						// MoveDir lies within HomingCancelAngle of it; the shot then flies
						// straight.
						float angleToTarget = Vector3.Angle(MoveDir, toTargetVec);

						if (angleToTarget <= AttackParam.HomingCancelAngle)
						{
							isHoming = false;
						}
					}
				}
				else
				{
					// With no target, the last TargetMoveVec keeps being applied.
					pos += TargetMoveVec * Time.deltaTime;
				}

				// まっすぐ飛ぶ
				pos += MoveDir * MoveSpeed * Time.deltaTime;
			}
			else
			{
				// まっすぐ飛ぶ
				pos += TargetMoveVec * Time.deltaTime;
				pos += MoveDir * MoveSpeed * Time.deltaTime;
			}
		}

		transform.localPosition = pos;
		
		Quaternion rot = Quaternion.LookRotation(MoveDir);
		transform.localRotation = rot;
	}
	
	/// <summary>
	/// Returns the unit direction from the bullet's world position to the opposing player's
	/// ColliderPos, or the launcher's forward when there is no opposing player or the distance is
	/// zero.
	/// </summary>
	private Vector3 AimTarget()
	{
		Vector3 dir;
		
		dir = LaunchPlayer.transform.forward;
		// スタンディングセンターを取っておいて、そこに向かって撃つ
		ActorPlayer player = IngameSingletonBase<ActorManager>.Instance.GetActivePlayer(1 - LaunchPlayer.MyTeam.TeamIndex);

		if (player)
		{
			dir = player.ColliderPos - transform.position;

			float dist = dir.magnitude;

			if (dist <= 0.0f)
			{
				return LaunchPlayer.transform.forward;
			}

			dir.Normalize();
		}

		return dir;
	}

	// ---------------------------------------------------------------

	// ロックしているターゲットに向かって発射する
	public void Launch(float _speed)
	{
		Launch(AimTarget(), _speed);
	}

	// 指定方向に発射する
	public void Launch(Vector3 _dir, float _speed)
	{
		// SetParent keeps the world pose, so from here the shot no longer follows its creation
		// parent.
		transform.SetParent(IngameSingletonBase<ActorManager>.Instance.transform);

		MoveDir = _dir;
		MoveSpeed = _speed;
		isHoming = false;
		
		// 移動ベクトルによるズレ防止のために敵が移動しているものとして扱う
		ActorPlayer player = IngameSingletonBase<ActorManager>.Instance.GetActivePlayer(1 - LaunchPlayer.MyTeam.TeamIndex);

		// The shot's velocity takes on the opponent's movement, or the launcher's when no opponent
		// is active.
		if (player)
		{
			TargetMoveVec = player.Move.MoveDir * player.Move.NowSpeed;
		}
		else
		{
			TargetMoveVec = LaunchPlayer.Move.MoveDir * LaunchPlayer.Move.NowSpeed;
		}

		// 当たり判定を有効化する
		SCollider.enabled = true;

		// 状態変化
		currentState = State.Move;
	}

	// ロックしているターゲットに向かって発射する
	public void LaunchHoming(float _speed, float _homingSpeed)
	{
		LaunchHoming(AimTarget(), _speed, _homingSpeed);
	}

	// 指定方向に発射する
	public void LaunchHoming(Vector3 _dir, float _speed, float _homingSpeed)
	{
		transform.SetParent(IngameSingletonBase<ActorManager>.Instance.transform);

		MoveDir = _dir;
		MoveSpeed = _speed;

		// Same setup as Launch, but with homing turned on at _homingSpeed degrees per second.
		isHoming = true;
		homingSpeed = _homingSpeed;

		// 当たり判定を有効化する
		SCollider.enabled = true;

		// 状態変化
		currentState = State.Move;

		// 移動ベクトルによるズレ防止のために敵が移動しているものとして扱う
		ActorPlayer player = IngameSingletonBase<ActorManager>.Instance.GetActivePlayer(1 - LaunchPlayer.MyTeam.TeamIndex);

		if (player)
		{
			TargetMoveVec = player.Move.MoveDir * player.Move.NowSpeed;
		}
		else
		{
			TargetMoveVec = LaunchPlayer.Move.MoveDir * LaunchPlayer.Move.NowSpeed;
		}
	}

	/// <summary>
	/// Launches without touching MoveDir, MoveSpeed or TargetMoveVec, so the bullet flies with
	/// whatever values they already hold.
	/// </summary>
	public void LunchFannle()
	{
		transform.SetParent(IngameSingletonBase<ActorManager>.Instance.transform);
		SCollider.enabled = true;
		currentState = State.Move;
	}

	// 初期化する
	public void Initialize(ActorPlayer _launchPlayer, SO_ActionParamShooting _param, int _partsLv, Defs.Attribute _atr, bool fannelBullet)
	{
		// The lifetime is BulletLifeTime normally, Duration for a fannel attack's carrier, and
		// FannelBulletLifeTime for a fannel attack's fannel bullet.
		float lifeTime = _param.BulletLifeTime;
		_fannelBullet = fannelBullet;
		if(_param.Fannel)	lifeTime = _param.Duration;
		if(_param.Fannel && fannelBullet)	lifeTime = _param.FannelBulletLifeTime;

		AttackParamBase = _param;
		// Damage example: Attack 50, AttackAdd 10 and level 2 give 70.
		base.Initialize(_launchPlayer, _partsLv, lifeTime, _param.Attack + _param.AttackAdd * _partsLv, _atr, _param.ForBarrier);
		this.InitializeSphere(_param.ColliderRadius);

		// 最初は攻撃をしない
		SCollider.enabled = false;

		currentState = State.Attach;
	}

	// アタッチ状態か
	public bool IsAttached()
	{
		return (currentState == State.Attach);
	}

	/// 使用者が変化する必要がある場合
	public void SetHomingOff()
	{
		isHoming = false;
	}

	public override void Warp(Vector3 warpStartPos, Vector3 warpEndPos, Quaternion rot)
	{
		// 付け根にくっついてる場合は何もしない
		if (IsAttached())
		{
			return;
		}

		// 弾の存在をなぞって回転
		Vector3 posDif = transform.localPosition - warpEndPos;
		// Launched shots keep their place relative to the warp, as in ExplosionBullet.Warp, and
		// MoveDir turns along with TargetMoveVec.
		posDif = rot * posDif;
		transform.localPosition = warpStartPos + posDif;
		transform.localRotation = transform.localRotation * rot;

		// 移動ベクトルを回転
		TargetMoveVec = rot * TargetMoveVec;
		MoveDir = rot * MoveDir;
	}
}
