using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A melee hit volume that lives for ColliderLifeTime and is parented to its player.
/// </summary>
public class WrestleBullet : BulletBase
{
	public override BulletManager.BulletType	MyBulletType	{ get { return BulletManager.BulletType.Wrestle; } }

	public override IngameDefs.AttackKind		AttackeType		{ get { return IngameDefs.AttackKind.Wrestle; } }

	public ActionParamWrestleHitParameter HitParam { get; private set; }

	private readonly Dictionary<ActorPlayer, float> hitPlayers = new Dictionary<ActorPlayer, float>();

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

		// While a player's interval runs, hitPlayers blocks a repeat hit on that player. Removing it
		// lets a multi-hit volume hit again.
		if (hitPlayers.Count > 0)
		{
			foreach (ActorPlayer key in new List<ActorPlayer>(hitPlayers.Keys))
			{
				hitPlayers[key] -= Time.deltaTime;
				if (hitPlayers[key] <= 0.0f)
				{
					hitPlayers.Remove(key);
				}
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

		hitPlayers.Clear();
	}

	/// <summary>
	/// Same-team players are never hit. A single-hit volume never fills hitPlayers, so this method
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
			if (hitPlayers.ContainsKey(player))
			{
				return false;
			}

			hitPlayers[player] = HitParam.HitInterval;
		}

		return true;
	}
}
