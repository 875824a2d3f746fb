/*
 * An explosion hit volume that drifts at a fixed vector and counts down its lifetime while the
 * game is not paused, then returns itself to BulletManager when the lifetime runs out; Warp remaps
 * its position, rotation and drift.
 */
using UnityEngine;
using System.Collections.Generic;

public class ExplosionBullet : BulletBase
{
	public override BulletManager.BulletType	MyBulletType	{ get { return BulletManager.BulletType.Explosion; } }

	public override IngameDefs.AttackKind		AttackeType		{ get { return IngameDefs.AttackKind.Shooting; } }

	public SO_ActionParamShooting AttackParam { get { return this.AttackParamBase as SO_ActionParamShooting; } }
	public ParticleEffect BulletEffect { get; set; }
	public List<SO_ActionParamBase.EnemyStatusSet> StatusSet { get; set; }
	private Vector3 targetMoveVec;

	// ---------------------------------------------------------------

	void Update()
	{
		if (PauseManager.IsPause || PauseManager.IsGamePause)
		{
			return;
		}

		UpdateCommon();
	}

	private void UpdateCommon()
	{
		// Drift is frame-rate independent: a moveVec of (0, 0, 10) moves 0.5 units in a 0.05 s
		// frame.
		Vector3 pos = transform.localPosition;
		pos += targetMoveVec * Time.deltaTime;
		transform.localPosition = pos;

		// ライフタイム
		LifeTime -= Time.deltaTime;
		if (LifeTime <= 0.0f)
		{
			BulletManager.DestroyBullet(this);
		}
	}

	// ---------------------------------------------------------------

	// 初期化する
	public void Initialize(ActorPlayer _launchPlayer, SO_ActionParamShooting _param, int _partsLv, Defs.Attribute _atr, bool _collision, Vector3 moveVec)
	{
		AttackParamBase = _param;
		// Damage grows with part level: ExplosionAttack 100, ExplosionAttackAdd 20 and level 3
		// give 160.
		base.Initialize(_launchPlayer, _partsLv, _param.ExplosionLifeTime, _param.ExplosionAttack + _param.ExplosionAttackAdd * _partsLv, _atr, false);
		this.InitializeSphere(_param.ExplosionColliderRadius);
		// With _collision false the collider stays off until SetCollision(true).
		SCollider.enabled = _collision;
		this.targetMoveVec = moveVec;
	}

	public void SetCollision(bool sw)
	{
		SCollider.enabled = sw;
	}

	public override void Warp(Vector3 warpStartPos, Vector3 warpEndPos, Quaternion rot)
	{
		// 弾の存在をなぞって回転
		Vector3 posDif = transform.localPosition - warpEndPos;
		posDif = rot * posDif;
		transform.localPosition = warpStartPos + posDif;
		transform.localRotation = transform.localRotation * rot;

		// 移動ベクトルを回転
		targetMoveVec = rot * targetMoveVec;
	}
}
