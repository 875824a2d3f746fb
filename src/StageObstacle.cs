/*
 * Moves a spawned obstacle along its own forward axis on each unpaused frame and destroys it when
 * its lifetime runs out. Its spawn weight, damage values, hit sound, escape flags and escape point
 * are read-only inspector values, while speed and lifetime are set by the generator after
 * spawning.
 */
using UnityEngine;

public class StageObstacle : MonoBehaviour 
{
	[SerializeField]
	int provability;				// 妨害オブジェクトが発生する確率
	public int Provability
	{
		get { return provability; }
	}

	[SerializeField]
	int damage;						// ダメージ量
	public int Damage
	{
		get { return damage; }
	}

	[SerializeField]
	int randomDamage;				// ランダムダメージ量
	public int RandomDamage
	{
		get { return randomDamage; }
	}

	[SerializeField]
	SeNo hitSE;						// ヒット音
	public SeNo HitSE
	{
		get { return hitSE; }
	}

	[SerializeField]
	float lifeTime = -1.0f;			// いなくなるまで時間。-1ならいつまでも。

	[SerializeField]
	bool escapeUp;					// 上に回避。その場合回避位置を逆にする
	[SerializeField]
	bool escapeDown;				// 下に回避。その場合回避位置を逆にする
	[SerializeField]
	bool escapeLeft;				// 左に回避。その場合回避位置を逆にする
	[SerializeField]
	bool escapeRight;				// 右に回避。その場合回避位置を逆にする

	public bool EscapeUp
	{
		get { return escapeUp; }
	}
	public bool EscapeDown
	{
		get { return escapeDown; }
	}
	public bool EscapeLeft
	{
		get { return escapeLeft; }
	}
	public bool EscapeRight
	{
		get { return escapeRight; }
	}

	[SerializeField]
	Vector3 escapePoint;			// 回避ポイント（遅れをとったほうの勝ち）
	public Vector3 EscapePoint
	{
		get { return escapePoint; }
	}

	[SerializeField]
	float moveSpeed;				// 進行スピード

	// Update is called once per frame
	void Update () 
	{
		if(PauseManager.IsPause || PauseManager.IsGamePause)
		{
			return;
		}

		// A negative lifetime means the obstacle never expires. A lifetime of exactly 0 still
		// counts down once, and the obstacle is destroyed on that frame.
		if(lifeTime >= 0f)
		{
			lifeTime -= Time.deltaTime;

			if(lifeTime <= 0f)
			{
				Destroy(gameObject);
				return;
			}
		}

		Vector3 position = transform.position;
		position += transform.forward * moveSpeed * Time.deltaTime;

		transform.position = position;
	}

	public void SetSpeed(float _speed)
	{
		moveSpeed = _speed;
	}

	public void SetLifeTime(float _lifeTime)
	{
		lifeTime = _lifeTime;
	}

	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.red;
		// Marks the escape point rotated into the obstacle's orientation, without applying its
		// scale.
		Gizmos.DrawSphere(transform.position + transform.rotation * escapePoint, 0.5f);
	}
}
