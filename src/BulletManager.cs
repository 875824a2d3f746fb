/*
 * Keeps reusable pools of wrestle, shooting and explosion bullets. Each kind has an unused list of
 * idle, inactive instances and a used list of instances handed out. Start runs PrepareObjectPool,
 * which builds a "Bullet" root under the manager, creates a fixed count of each prefab there
 * inactive, and sets Initialized. The static Create methods take an instance from a Get method,
 * set it up and activate it, and the DestroyBullet overloads hand it back through a Return method
 * and deactivate it. The lists are assigned only in PrepareObjectPool, so the other members need
 * it to have run first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BulletManager : IngameSingletonBase<BulletManager>
{
	/// <summary>
	/// Each bullet class reports its kind through MyBulletType; None is -1, so the three real kinds
	/// take 0 to 2.
	/// </summary>
	public enum BulletType
	{
		None = -1,
		Wrestle = 0,
		Shooting = 1,
		Explosion = 2,
	}

	/// <summary>
	/// These are starting pool sizes, not limits: when a kind's unused list is empty, its Get
	/// method instantiates another copy, which joins the unused list once it is returned.
	/// </summary>
	private const int WrestleBulletPoolNum = 5;
	private const int ShootingBulletPoolNum = 30;
	private const int ExplosionBulletPoolNum = 16;

	[SerializeField] private GameObject _wrestleBullet;
	[SerializeField] private GameObject _shootingBullet;
	[SerializeField] private GameObject _explosionBullet;

	/// <summary>
	/// Parent of every idle bullet; the Return methods move bullets back here from the launcher, a
	/// given parent or the ActorManager transform.
	/// </summary>
	private Transform bulletRoot { get; set; }
	/// <summary>
	/// StartPrepareObjectPool sets this false and PrepareObjectPool sets it true at its end; that
	/// coroutine reaches no yield before finishing, so StartCoroutine runs it to completion and
	/// this is already true when StartPrepareObjectPool returns.
	/// </summary>
	public bool Initialized { get; private set; }

	/// <summary>
	/// Get moves an instance from an unused list to its used list and Return moves it back, so a
	/// pooled bullet sits in one list of the pair at a time.
	/// </summary>
	private List<WrestleBullet> usedWrestleBulletList;
	private List<WrestleBullet> unusedWrestleBulletList;
	private List<ShootingBullet> usedShootingBulletList;
	private List<ShootingBullet> unusedShootingBulletList;
	private List<ExplosionBullet> usedExplosionBulletList;
	private List<ExplosionBullet> unusedExplosionBulletList;

	private IEnumerator PrepareObjectPool()
	{
		GameObject obj = new GameObject();
		obj.name = "Bullet";
		obj.transform.SetParent(transform);
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localRotation = Quaternion.identity;
		obj.transform.localScale = Vector3.one;
		bulletRoot = obj.transform;

		usedWrestleBulletList = new List<WrestleBullet>(WrestleBulletPoolNum);
		unusedWrestleBulletList = new List<WrestleBullet>(WrestleBulletPoolNum);
		for(int i = 0; i < WrestleBulletPoolNum; i++)
		{
			// Each copy is made unparented, attached to the root, listed as unused and
			// deactivated; the prefab must carry a WrestleBullet component for GetComponent to
			// find the bullet.
			GameObject cp = GameObject.Instantiate(_wrestleBullet);
			WrestleBullet bullet = cp.GetComponent<WrestleBullet>();
			bullet.transform.SetParent(bulletRoot);

			unusedWrestleBulletList.Add(bullet);
			
			bullet.gameObject.SetActive(false); // 無効状態で待機
		}
		
		usedShootingBulletList = new List<ShootingBullet>(ShootingBulletPoolNum);
		unusedShootingBulletList = new List<ShootingBullet>(ShootingBulletPoolNum);
		for(int i = 0; i < ShootingBulletPoolNum; i++)
		{
			GameObject cp = GameObject.Instantiate(_shootingBullet);
			ShootingBullet bullet = cp.GetComponent<ShootingBullet>();
			bullet.transform.SetParent(bulletRoot);
			
			unusedShootingBulletList.Add(bullet);
			
			bullet.gameObject.SetActive(false); // 無効状態で待機
		}

		usedExplosionBulletList = new List<ExplosionBullet>(ExplosionBulletPoolNum);
		unusedExplosionBulletList = new List<ExplosionBullet>(ExplosionBulletPoolNum);
		for(int i = 0; i < ExplosionBulletPoolNum; i++)
		{
			GameObject cp = GameObject.Instantiate(_explosionBullet);
			ExplosionBullet bullet = cp.GetComponent<ExplosionBullet>();
			bullet.transform.SetParent(bulletRoot);
			
			unusedExplosionBulletList.Add(bullet);
			
			bullet.gameObject.SetActive(false); // 無効状態で待機
		}
		
		Initialized = true;
		
		// The whole pool is built within one frame, and the Coroutine that StartPrepareObjectPool
		// returns can still be yielded on.
		yield break;
	}

	public Coroutine StartPrepareObjectPool()
	{
		Initialized = false;
		return StartCoroutine(PrepareObjectPool());
	}

	// ---------------------------------------------------------------

	void Start()
	{
		StartPrepareObjectPool();
	}

	// ---------------------------------------------------------------

	private WrestleBullet GetWrestleBulletInstance()
	{
		// Takes the front of the unused list, or instantiates a new unparented copy when the list
		// is empty; with all 5 wrestle bullets out, a sixth is created, and once returned it grows
		// the pool to 6.
		if(unusedWrestleBulletList.Count > 0)
		{
			WrestleBullet blowBullet = unusedWrestleBulletList[0];
			unusedWrestleBulletList.RemoveAt(0);
			usedWrestleBulletList.Add(blowBullet);
			return blowBullet;
		}

		GameObject obj = GameObject.Instantiate(_wrestleBullet);
		WrestleBullet instance = obj.GetComponent<WrestleBullet>();
		usedWrestleBulletList.Add(instance);
		return instance;
	}

	private ShootingBullet GetShootingBulletInstance()
	{
		if(unusedShootingBulletList.Count > 0)
		{
			ShootingBullet shootingBullet = unusedShootingBulletList[0];
			unusedShootingBulletList.RemoveAt(0);
			usedShootingBulletList.Add(shootingBullet);
			return shootingBullet;
		}

		GameObject obj = GameObject.Instantiate(_shootingBullet);
		ShootingBullet instance = obj.GetComponent<ShootingBullet>();
		usedShootingBulletList.Add(instance);
		return instance;
	}

	private ExplosionBullet GetExplosionBulletInstance()
	{
		if(unusedExplosionBulletList.Count > 0)
		{
			ExplosionBullet explosiontBullet = unusedExplosionBulletList[0];
			unusedExplosionBulletList.RemoveAt(0);
			usedExplosionBulletList.Add(explosiontBullet);
			return explosiontBullet;
		}
		
		GameObject obj = GameObject.Instantiate(_explosionBullet);
		ExplosionBullet instance = obj.GetComponent<ExplosionBullet>();
		usedExplosionBulletList.Add(instance);
		return instance;
	}

	/// <summary>
	/// Reparents the bullet to the root, drops it from the used list and adds it to the unused list
	/// only if it is absent, so returning the same bullet twice leaves a single entry;
	/// DestroyBullet handles deactivation.
	/// </summary>
	private void ReturnBlowBulletInstance(WrestleBullet bullet)
	{
		bullet.transform.SetParent(bulletRoot);
		usedWrestleBulletList.Remove(bullet);
		if(unusedWrestleBulletList.Contains(bullet) == false)
		{
			unusedWrestleBulletList.Add(bullet);
		}
	}

	private void ReturnShootingBulletInstance(ShootingBullet bullet)
	{
		bullet.transform.SetParent(bulletRoot);
		usedShootingBulletList.Remove(bullet);
		if(unusedShootingBulletList.Contains(bullet) == false)
		{
			unusedShootingBulletList.Add(bullet);
		}
	}

	private void ReturnExplosionBulletInstance(ExplosionBullet bullet)
	{
		bullet.transform.SetParent(bulletRoot);
		usedExplosionBulletList.Remove(bullet);
		if(unusedExplosionBulletList.Contains(bullet) == false)
		{
			unusedExplosionBulletList.Add(bullet);
		}
	}

	// ---------------------------------------------------------------

	public static List<WrestleBullet> CreateWrestleBullets(ActorPlayer _launchPlayer, Transform _parent, SO_ActionParamWrestle _blowAttack, int _partsLv, Defs.Attribute _atr)
	{
		List<WrestleBullet> bulletList = new List<WrestleBullet>();

		// Makes one bullet per HitParameters entry, each given its own index i so Initialize reads
		// that entry's collider and attack settings; an empty HitParameters gives an empty list.
		for(int i = 0; i < _blowAttack.HitParameters.Count; i++)
		{
			WrestleBullet wrestleBullet = IngameSingletonBase<BulletManager>.Instance.GetWrestleBulletInstance();
			wrestleBullet.Initialize(_launchPlayer, _blowAttack, _partsLv, _atr, i);
			// Wrestle bullets ride on the launching player, with the entry's ColliderPos and
			// ColliderRotation (Euler degrees) as their local offset.
			wrestleBullet.transform.SetParent(_launchPlayer.transform);
			Vector3 pos = _blowAttack.HitParameters[i].ColliderPos;
			wrestleBullet.transform.localPosition = pos;
			wrestleBullet.transform.localScale = Vector3.one;
			wrestleBullet.transform.localRotation = Quaternion.Euler(_blowAttack.HitParameters[i].ColliderRotation);
			wrestleBullet.gameObject.SetActive(true); // 実際に使用する場合に有効化
			bulletList.Add(wrestleBullet);
		}

		return bulletList;
	}

	public static WrestleBullet CreateWrestleBullet(ActorPlayer _launchPlayer, Transform _parent, SO_ActionParamWrestle _blowAttack, int _partsLv, Defs.Attribute _atr, int _bulletIndex)
	{
		// Single-entry form of CreateWrestleBullets; _bulletIndex must be a valid index into
		// HitParameters.
		WrestleBullet wrestleBullet = IngameSingletonBase<BulletManager>.Instance.GetWrestleBulletInstance();
		wrestleBullet.Initialize(_launchPlayer, _blowAttack, _partsLv, _atr, _bulletIndex);
		wrestleBullet.transform.SetParent(_launchPlayer.transform);
		Vector3 pos = _blowAttack.HitParameters[_bulletIndex].ColliderPos;
		wrestleBullet.transform.localPosition = pos;
		wrestleBullet.transform.localScale = Vector3.one;
		wrestleBullet.transform.localRotation = Quaternion.Euler(_blowAttack.HitParameters[_bulletIndex].ColliderRotation);
		wrestleBullet.gameObject.SetActive(true); // 実際に使用する場合に有効化

		return wrestleBullet;
	}

	public static ShootingBullet CreateShootingBullet(ActorPlayer _launchPlayer, Transform _parent, SO_ActionParamShooting _shootingAttack, int _partsLv, Defs.Attribute _atr, Vector3 _pos, bool fannelBullet = false)
	{
		ShootingBullet shootingBullet = IngameSingletonBase<BulletManager>.Instance.GetShootingBulletInstance();
		shootingBullet.Initialize(_launchPlayer, _shootingAttack, _partsLv, _atr, fannelBullet);
		// The bullet is placed at _pos local to _parent, and GeneratePos keeps that value, which
		// UpdateMove reuses as a fannel carrier's offset along the launcher's axes.
		shootingBullet.transform.SetParent(_parent);
		shootingBullet.transform.localPosition = _pos;
		shootingBullet.transform.localScale = Vector3.one;
		shootingBullet.GeneratePos = _pos;

		// エフェクトの生成
		IngameDefs.IngameEffectNo effect = _shootingAttack.BulletEffect;
		// The fannel bullet effect replaces BulletEffect only for a fannel bullet of a fannel
		// attack.
		if(fannelBullet && _shootingAttack.Fannel)
		{
			effect = _shootingAttack.FannelBulletEffect;
		}

		ParticleEffect bulletEffect = IngameEffectManager.CreateEffect(effect, _atr, shootingBullet.transform, 0f);
		
		// In a fannel attack, the bullet that is not a fannel bullet carries the fannel: its
		// effect gets SetParam(false, true, 0f), and when FannelDoll is set and a Fannel component
		// is found, that Fannel is set up and stored on the bullet.
		if(_shootingAttack.Fannel && !fannelBullet)
		{
			bulletEffect.SetParam(false, true, 0f);
			Fannel fannel = bulletEffect.GetComponent<Fannel>();
			if(_shootingAttack.FannelDoll && fannel != null)
			{
				fannel.SetUp(_shootingAttack, _launchPlayer,  fannel);
				shootingBullet.Fannel = fannel;
			}
		}
		
		shootingBullet.BulletEffect = bulletEffect;
		shootingBullet.gameObject.SetActive(true); // 実際に使用する場合に有効化

		// Assigns the parameter's own list reference, not a copy.
		shootingBullet.StatusSet = _shootingAttack.StatusSet;

		return shootingBullet;
	}

	public static ExplosionBullet CreateExplosionBullet(ActorPlayer _launchPlayer, SO_ActionParamShooting _shootingAttack, int _partsLv, Defs.Attribute _atr, Vector3 _pos, bool _collision, Vector3 moveVec)
	{
		ExplosionBullet explosionBullet = IngameSingletonBase<BulletManager>.Instance.GetExplosionBulletInstance();
		explosionBullet.Initialize(_launchPlayer, _shootingAttack, _partsLv, _atr, _collision, moveVec);
		// Parented to the ActorManager transform, so _pos is read in that space; launched shooting
		// bullets live under the same transform, so their localPosition can be passed straight in.
		explosionBullet.transform.SetParent(IngameSingletonBase<ActorManager>.Instance.transform);
		explosionBullet.transform.localPosition = _pos;
		explosionBullet.transform.localScale = Vector3.one;

		// エフェクトの生成
		ParticleEffect bulletEffect = IngameEffectManager.CreateEffect(_shootingAttack.ExplosionEffect, _atr, explosionBullet.transform, 0f);
		explosionBullet.BulletEffect = bulletEffect;
		explosionBullet.StatusSet = _shootingAttack.StatusSet;
		explosionBullet.gameObject.SetActive(true); // 実際に使用する場合に有効化

		return explosionBullet;
	}

	public static void DestroyBullet(WrestleBullet bullet)
	{
		// The bullet is returned first and then deactivated; the shooting and explosion overloads
		// also destroy the attached effect before returning it.
		IngameSingletonBase<BulletManager>.Instance.ReturnBlowBulletInstance(bullet);
		bullet.gameObject.SetActive(false);
	}

	public static void DestroyBullet(ShootingBullet bullet)
	{
		IngameEffectManager.DestroyEffect(bullet.BulletEffect);
		IngameSingletonBase<BulletManager>.Instance.ReturnShootingBulletInstance(bullet);
		bullet.gameObject.SetActive(false);
	}

	public static void DestroyBullet(ExplosionBullet bullet)
	{
		IngameEffectManager.DestroyEffect(bullet.BulletEffect);
		IngameSingletonBase<BulletManager>.Instance.ReturnExplosionBulletInstance(bullet);
		bullet.gameObject.SetActive(false);
	}

	public void WarpInternal(Vector3 warpStartPos, Vector3 warpEndPos, Quaternion rot)
	{
		// Only the used shooting and explosion lists are walked; wrestle bullets are left on the
		// launching player's transform.
		for(int i = 0; i < usedShootingBulletList.Count; i++)
		{
			usedShootingBulletList[i].Warp(warpStartPos, warpEndPos, rot);
		}

		for(int i = 0; i < usedExplosionBulletList.Count; i++)
		{
			usedExplosionBulletList[i].Warp(warpStartPos, warpEndPos, rot);
		}
	}

	public static void Warp(Vector3 warpStartPos, Vector3 warpEndPos, Quaternion rot)
	{
		Instance.WarpInternal(warpStartPos, warpEndPos, rot);
	}
}
