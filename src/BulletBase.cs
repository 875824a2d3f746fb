/*
 * Base component for a fired projectile. Initialize records the launcher, level, attack,
 * attribute, lifetime and counter flag, and a shape helper then enables one matching collider.
 * IsHit rejects targets on the launcher's team, and the virtual type properties and Warp are
 * default hooks for derived bullets.
 */
using System;

using UnityEngine;
					
public class BulletBase : MonoBehaviour
{
	public SO_ActionParamBase AttackParamBase { get; set; }
	public virtual BulletManager.BulletType MyBulletType{get{return BulletManager.BulletType.None;}}
	public virtual IngameDefs.AttackKind AttackeType{get{return IngameDefs.AttackKind.None;}}
	public bool IsCounter{get; protected set;}
	
	[SerializeField] protected SphereCollider _scollider;
	public SphereCollider SCollider{get{return _scollider;}}
	
	[SerializeField] protected CapsuleCollider _ccollider;
	public CapsuleCollider CCollider{get{return _ccollider;}}
	
	[SerializeField] protected BoxCollider _bcollider;
	public BoxCollider BCollider{get{return _bcollider;}}
	
	protected float LifeTime{get; set;}
	
	public ActorPlayer LaunchPlayer{get; protected set;}
	public float BulletAttack{get; protected set;}
	public int BulletLv{get; protected set;}
	public Defs.Attribute BulletAttribute{get; protected set;}
	public Vector3 MoveDir{get; protected set;}
	public float MoveSpeed{get; protected set;}
	
	/// <summary>
	/// Must run before IsHit, since IsHit reads LaunchPlayer's team and has no null check.
	/// </summary>
	public virtual void Initialize(ActorPlayer player, int level, float lifeTime, float attack, Defs.Attribute atr, bool isCounter)
	{
		LaunchPlayer    = player;
		LifeTime        = lifeTime;
		BulletAttack    = attack;
		BulletLv        = level;
		BulletAttribute = atr;
		IsCounter       = isCounter;
	}
	
	/// <summary>
	/// Each shape helper enables only its own collider and disables the other two, so all three
	/// serialized collider references must be assigned or the disabling lines fail.
	/// </summary>
	protected void InitializeSphere(float radius)
	{
		SCollider.radius  = radius;
		SCollider.enabled = true;
		CCollider.enabled = false;
		BCollider.enabled = false;
	}
	
	protected void InitializeCapsule(float radius,float height)
	{
		CCollider.radius  = radius;
		CCollider.height  = height;
		SCollider.enabled = false;
		CCollider.enabled = true;
		BCollider.enabled = false;
	}
	
	protected void InitializeBox(Vector3 size)
	{
		BCollider.size    = size;
		SCollider.enabled = false;
		CCollider.enabled = false;
		BCollider.enabled = true;
	}
	
	/// <summary>
	/// Team is the only test here: any target on another team counts as a hit, whatever its state.
	/// </summary>
	public virtual bool IsHit(ActorPlayer player)
	{
		if(LaunchPlayer.MyTeam.TeamIndex == player.MyTeam.TeamIndex)
		{
			return false;
		}
		return true;
	}
	
	public virtual void Warp(Vector3 warpStartPos,Vector3 warpEndPos,Quaternion rot)
	{
		
	}
}
