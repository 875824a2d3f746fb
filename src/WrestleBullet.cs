using UnityEngine;

/// <summary>
/// A melee hit volume that lives for ColliderLifeTime and is parented to its player.
/// </summary>
public class WrestleBullet : BulletBase
{
	public override BulletManager.BulletType	MyBulletType	{ get { return BulletManager.BulletType.Wrestle; } }

	public override IngameDefs.AttackKind		AttackeType		{ get { return IngameDefs.AttackKind.Wrestle; } }

	public ActionParamWrestleHitParameter HitParam { get; private set; }

	private ActorPlayer hitPlayer;
	private float hitInterval;

	// ---------------------------------------------------------------

	void Update()
	{
		if (PauseManager.IsPause || PauseManager.IsGamePause)
		{
			return;
		}

		LifeTime -= Time.deltaTime;
		if (LifeTime <= 0.0f)
		{
			BulletManager.DestroyBullet(this);
			return;
		}

		// While the interval runs, hitPlayer blocks a repeat hit on the same player. Clearing it
		// lets a multi-hit volume hit again.
		if (hitPlayer != null)
		{
			hitInterval -= Time.deltaTime;
			if (hitInterval <= 0.0f)
			{
				hitPlayer = null;
			}
		}
	}

	// ---------------------------------------------------------------

	// 初期化する
	public void Initialize(ActorPlayer _launchPlayer, SO_ActionParamWrestle _param, int _partsLv, Defs.Attribute _atr, int _colliderPramIndex)
	{
		AttackParamBase = _param;
		this.HitParam = _param.HitParameters[_colliderPramIndex];

		base.Initialize(_launchPlayer, _partsLv, HitParam.ColliderLifeTime, HitParam.Attack + HitParam.AttackAdd * _partsLv, _atr, _param.ForCounter);
		switch (HitParam.ColliderShape)
		{
			case IngameDefs.ColliderShape.Sphere:
				this.InitializeSphere(HitParam.ColliderRadius);
				break;
			case IngameDefs.ColliderShape.Capsule:
				this.InitializeCapsule(HitParam.ColliderRadius, HitParam.ColliderCapsuleLength);
				break;
			case IngameDefs.ColliderShape.Box:
				this.InitializeBox(HitParam.ColliderBoxSize);
				break;
		}

		hitPlayer = null;
		hitInterval = 0.0f;
	}

	/// <summary>
	/// Same-team players are never hit. A single-hit volume never records hitPlayer, so this method
	/// alone does not stop it hitting a player again.
	/// </summary>
	public override bool IsHit(ActorPlayer player)
	{
		if (LaunchPlayer.MyTeam.TeamIndex == player.MyTeam.TeamIndex)
		{
			return false;
		}

		// 多段ヒットの場合はインターバルに応じて再ヒットを許す
		if (HitParam.MultipleHit)
		{
			if (hitPlayer == player)
			{
				return false;
			}

			hitPlayer = player;
			hitInterval = HitParam.HitInterval;
		}

		return true;
	}
}
