/*
 * Spawns a weighted random obstacle prefab when something enters this trigger, subject to a chance
 * and a cooldown. Awake builds cumulative weights from each prefab's StageObstacle component.
 * OnTriggerEnter picks one, places it as a sibling of this object and restarts the cooldown, and
 * Update counts the cooldown down.
 */
using UnityEngine;

public class StageObstacleGenerator : MonoBehaviour 
{
	[SerializeField]
	GameObject[] _obstacleObject;	// 障害物

	[SerializeField]
	Vector3 _position;				// 発生位置

	[SerializeField]
	float _rotY;					// 発生方向

	[SerializeField]
	float _lifeTime = 5.0f;			// 持続時間

	[SerializeField]
	float _speed;					// 進行速度

	[SerializeField]
	float _rate = 0.5f;				// 発生確率

	[SerializeField]
	float _interval = 10.0f;		// インターバル

	float intervalTimer;			// インターバル計算用

	int[] provabilityTable;			// 出現確率テーブル


	void Awake () 
	{
		// Each entry is a running total of the prefab weights, with weights of 0 or less raised to
		// 1. For example, weights 3, 0 and 2 give 3, 4 and 6.
		provabilityTable = new int[_obstacleObject.Length];
		for(int i = 0; i < _obstacleObject.Length; i++)
		{
			int provability = _obstacleObject[i].GetComponent<StageObstacle>().Provability;
			if(provability <= 0) provability = 1;

			if(i == 0)
			{
				provabilityTable[i] = provability;
			}
			else
			{
				provabilityTable[i] = provability + provabilityTable[i - 1];
			}
		}
	}

	// Update is called once per frame
	void Update () 
	{
		if(intervalTimer > 0f)
		{
			intervalTimer -= Time.deltaTime;
		}
	}

	void OnTriggerEnter()
	{
		// インターバル中は反応しない
		if(intervalTimer > 0f) return;

		// 発生率判定
		if(Random.value > _rate) return;

		// 障害物の種類を決める
		int roll = Random.Range(0, provabilityTable[provabilityTable.Length - 1]);
		// The roll is an integer below the last total. With totals 3, 4 and 6, rolls 0 to 2 pick
		// the first prefab, 3 picks the second and 4 to 5 pick the third.
		int num = 0;
		for(int i = 0; i < provabilityTable.Length; i++)
		{
			if(roll < provabilityTable[i])
			{
				num = i;
				break;
			}
		}

		// 発生
		GameObject newObject = (GameObject)GameObject.Instantiate(_obstacleObject[num]);
		newObject.transform.SetParent(transform.parent);
		newObject.transform.localPosition = _position;
		newObject.transform.localScale = Vector3.one;
		newObject.transform.localRotation = Quaternion.Euler(0f, _rotY, 0f);

		StageObstacle stgObstacle = newObject.GetComponent<StageObstacle>();
		stgObstacle.SetSpeed(_speed);
		stgObstacle.SetLifeTime(_lifeTime);

		intervalTimer = _interval;


        float flySpeed = 150f / IngameParam.BaseFlySpeed;
        IngameSingletonBase<IngameStageManager>.Instance.PlayTrainSE(flySpeed);
    }
}
