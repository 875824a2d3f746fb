/*
 * Animates two lanes of cars that loop in opposite directions between a start and an end
 * transform. Initialize rolls one speed per lane, creates random car prefabs from the stage
 * manager's list and gives each car a time offset. InitializeCopy instead takes the speeds, car
 * kinds, offsets and start points from another controller. Start runs Initialize only if neither
 * initializer has run, so a copy must be set up before its Start. Update advances each car's time
 * and places the car at its start point plus time times velocity.
 */
using UnityEngine;

public class StageCarController : MonoBehaviour 
{
	/// <summary>
	/// Sideways offset of each lane's start point from the line between the two transforms.
	/// </summary>
	const float LineInterval = 2.5f;	// 対向車線の間隔

	[SerializeField]
	Transform _startPoint;				// 左車線開始座標
	[SerializeField]
	Transform _endPoint;				// 右車線終了座標

	[SerializeField]
	float _minSpeedLeft;				// 最低速度
	[SerializeField]
	float _maxSpeedLeft;				// 最高速度
	[SerializeField]
	float _intervalLeft;				// 車両間隔
	[SerializeField]
	float _intervalRandLeft;			// 車両間隔ランダム
	[SerializeField]
	int _carNumLeft;					// 車両数

	[SerializeField]
	float _minSpeedRight;				// 最低速度
	[SerializeField]
	float _maxSpeedRight;				// 最高速度
	[SerializeField]
	float _intervalRight;				// 車両間隔
	[SerializeField]
	float _intervalRandRight;			// 車両間隔ランダム
	[SerializeField]
	int _carNumRight;					// 車両数

	/// <summary>
	/// Per-lane velocity: the unit start-to-end direction times the lane speed, negated for the
	/// right lane.
	/// </summary>
	Vector3 moveVecLeft;				// 移動ベクトル
	Vector3 moveVecRight;				// 移動ベクトル
	/// <summary>
	/// Loop period for the lane. Once a car's time reaches this value, the time wraps back by the
	/// same amount.
	/// </summary>
	float arriveTimeLeft;				// 途中から開始した車両が到着するまでの時間
	float arriveTimeRight;				// 途中から開始した車両が到着するまでの時間

	int[] leftCarNumber;				// 車のオブジェクト管理番号
	int[] rightCarNumber;				// 車のオブジェクト管理番号

	Vector3[] leftStartPoint;			// 左車線スタート位置
	Vector3[] rightStartPoint;			// 右車線スタート位置

	Transform[] leftCars;				// 車のオブジェクト
	Transform[] rightCars;				// 車のオブジェクト

	float[] leftCarTime;				// 時間で管理
	float[] rightCarTime;				// 時間で管理

	/// <summary>
	/// Set by either initializer. Update does nothing until it is true, and Start skips Initialize
	/// once it is.
	/// </summary>
	bool initialized = false;			// 初期化済み

	/// <summary>
	/// ひな形となるインスタンスからコピー
	/// </summary>
	/// <param name="baseController"></param>
	public void InitializeCopy(StageCarController baseController)
	{
		Vector3 baseVec = _endPoint.localPosition - _startPoint.localPosition;
		float distance = baseVec.magnitude;
		baseVec /= distance;

		// 左車線初期化
		moveVecLeft = baseController.moveVecLeft;
		// The array sizes come from this instance's car counts, but the values are read from the
		// base controller at the same index, so the base must have at least as many cars in each
		// lane.
		leftCarNumber = new int[_carNumLeft];
		leftCars = new Transform[_carNumLeft];
		leftCarTime = new float[_carNumLeft];
		leftStartPoint = new Vector3[_carNumLeft];

		// 左車線車両
		for(int i = 0; i < leftCars.Length; i++)
		{
			// 車両の種類
			int carNum = baseController.leftCarNumber[i];
			leftCarNumber[i] = carNum;

			// 車両を作成
			GameObject obj = GameObject.Instantiate(IngameSingletonBase<IngameStageManager>.Instance.CarObjects[carNum]);
			obj.transform.SetParent(transform);
			obj.transform.localScale = Vector3.one;

			obj.transform.localRotation = Quaternion.FromToRotation(Vector3.forward, moveVecLeft);

			leftCars[i] = obj.transform;

			// 移動時間を求める
			leftCarTime[i] = baseController.leftCarTime[i];

			// スタート地点を決める
			leftStartPoint[i] = baseController.leftStartPoint[i];
		}

		arriveTimeLeft = baseController.arriveTimeLeft;

		// 右車線初期化
		moveVecRight = baseController.moveVecRight;
		rightCarNumber = new int[_carNumRight];
		rightCars = new Transform[_carNumRight];
		rightCarTime = new float[_carNumRight];
		rightStartPoint = new Vector3[_carNumRight];

		// 右車線
		for(int i = 0; i < rightCars.Length; i++)
		{
			// 車両の種類
			int carNum = baseController.rightCarNumber[i];
			rightCarNumber[i] = carNum;

			// 車両を作成
			GameObject obj = GameObject.Instantiate(IngameSingletonBase<IngameStageManager>.Instance.CarObjects[carNum]);
			obj.transform.SetParent(transform);
			obj.transform.localScale = Vector3.one;

			// 車両を移動する向きに向かせる
			obj.transform.localRotation = Quaternion.FromToRotation(Vector3.forward, moveVecRight);

			rightCars[i] = obj.transform;

			// 移動時間を求める
			rightCarTime[i] = baseController.rightCarTime[i];

			// スタート地点を決める
			rightStartPoint[i] = baseController.rightStartPoint[i];
		}

		arriveTimeRight = baseController.arriveTimeRight;

		initialized = true;
	}

	/// <summary>
	/// Rolls a random speed, car kinds and time offsets for each lane. A lane with a car count of 0
	/// gets no cars and a loop period of 0.
	/// </summary>
	public void Initialize()
	{
		// Unit direction from start to end in local space. The two transforms must not coincide,
		// because the length is used as a divisor.
		Vector3 baseVec = _endPoint.localPosition - _startPoint.localPosition;
		float distance = baseVec.magnitude;
		baseVec /= distance;

		// 左車線初期化
		float speedLeft = Random.Range(_minSpeedLeft, _maxSpeedLeft);
		moveVecLeft = baseVec * speedLeft;
		leftCarNumber = new int[_carNumLeft];
		leftCars = new Transform[_carNumLeft];
		leftCarTime = new float[_carNumLeft];
		leftStartPoint = new Vector3[_carNumLeft];

		// 左車線車両
		for(int i = 0; i < leftCars.Length; i++)
		{
			// 車両の種類
			int carNum = Random.Range(0, IngameSingletonBase<IngameStageManager>.Instance.CarObjects.Length);
			leftCarNumber[i] = carNum;

			// 車両を作成
			GameObject obj = GameObject.Instantiate(IngameSingletonBase<IngameStageManager>.Instance.CarObjects[carNum]);
			obj.transform.SetParent(transform);
			obj.transform.localScale = Vector3.one;

			// 車両を移動する向きに向かせる
			obj.transform.localRotation = Quaternion.FromToRotation(Vector3.forward, moveVecLeft);

			// Each car's starting time is its index times the spacing plus a random extra, divided
			// by the speed. With spacing 10, no random part and speed 5, the cars start at times
			// 0, 2 and 4, and the period becomes 4 + 10/5 = 6.
			leftCars[i] = obj.transform;

			// 移動時間を求める
			leftCarTime[i] = (i * _intervalLeft + Random.Range(0f, _intervalRandLeft)) / speedLeft;

			// スタート地点を決める
			leftStartPoint[i] = _startPoint.localPosition + Quaternion.Euler(0f, -90f, 0f) * baseVec * LineInterval;
			// The height is jittered by up to half a unit either way. All cars in a lane share the
			// same sideways offset.
			leftStartPoint[i].y += Random.value - 0.5f;
		}

		// 到着しなかった車は新たに登場し、再度到着する時まで待つ
		arriveTimeLeft = leftCars.Length > 0 ? leftCarTime[leftCars.Length - 1] + _intervalLeft / speedLeft : 0f;


		// 右車線初期化
		float speedRight = Random.Range(_minSpeedRight, _maxSpeedRight);
		// The right lane runs the other way, from a point beside the end transform, offset to the
		// side opposite the left lane.
		moveVecRight = -baseVec * speedRight;
		rightCarNumber = new int[_carNumRight];
		rightCars = new Transform[_carNumRight];
		rightCarTime = new float[_carNumRight];
		rightStartPoint = new Vector3[_carNumRight];

		// 右車線
		for(int i = 0; i < rightCars.Length; i++)
		{
			// 車両の種類
			int carNum = Random.Range(0, IngameSingletonBase<IngameStageManager>.Instance.CarObjects.Length);
			rightCarNumber[i] = carNum;

			// 車両を作成
			GameObject obj = GameObject.Instantiate(IngameSingletonBase<IngameStageManager>.Instance.CarObjects[carNum]);
			obj.transform.SetParent(transform);
			obj.transform.localScale = Vector3.one;

			// 車両を移動する向きに向かせる
			obj.transform.localRotation = Quaternion.FromToRotation(Vector3.forward, moveVecRight);

			rightCars[i] = obj.transform;

			// 移動時間を求める
			rightCarTime[i] = (i * _intervalRight + Random.Range(0f, _intervalRandRight)) / speedRight;

			// スタート地点を決める
			rightStartPoint[i] = _endPoint.localPosition + Quaternion.Euler(0f, 90f, 0f) * baseVec * LineInterval;
			rightStartPoint[i].y += Random.value - 0.5f;
		}

		// 到着しなかった車は新たに登場し、再度到着する時まで待つ
		arriveTimeRight = rightCars.Length > 0 ? rightCarTime[rightCars.Length - 1] + _intervalRight / speedRight : 0f;

		initialized = true;
	}


	// Use this for initialization
	void Start () 
	{
		// With no stage data the controller stays uninitialized, so Update leaves it idle.
		if(IngameSingletonBase<IngameStageManager>.Instance.StageData == null)
		{
			// エディタなどで使用するのはシーンが違うせいでNULLになる。
			return;
		}

		// A call to InitializeCopy before Start has already set the flag, so no random cars are
		// added on top of the copied ones.
		if(!initialized)
		{
			Initialize();
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		// 初期化できていない場合はスルー
		if(!initialized)
		{
			return;
		}
		if(PauseManager.IsPause || PauseManager.IsGamePause)
		{
			return;
		}

		float deltaTime = Time.deltaTime;

		// 左車線
		for(int i = 0; i < leftCars.Length; i++)
		{
			leftCarTime[i] += deltaTime;

			// 到着したらリセット
			if(leftCarTime[i] >= arriveTimeLeft)
			{
				// Subtracting the period instead of zeroing keeps the overshoot. With times 0, 2
				// and 4 and a period of 6, the cars stay two seconds apart around the loop.
				leftCarTime[i] -= arriveTimeLeft;
			}

			// 移動
			leftCars[i].localPosition = leftStartPoint[i] + leftCarTime[i] * moveVecLeft;
		}

		// 右車線
		for(int i = 0; i < rightCars.Length; i++)
		{
			rightCarTime[i] += deltaTime;

			// 到着したらリセット
			if(rightCarTime[i] >= arriveTimeRight)
			{
				rightCarTime[i] -= arriveTimeRight;
			}

			// 移動
			rightCars[i].localPosition = rightStartPoint[i] + rightCarTime[i] * moveVecRight;
		}
	}

	/// <summary>
	/// Resyncs car timers and positions to another controller's current times. Both controllers
	/// must already be initialized. Car kinds, start points and velocities are left as they are, so
	/// the traffic matches only after an InitializeCopy from the same base.
	/// </summary>
	public void Copy(StageCarController baseController)
	{
		// 左車線
		for(int i = 0; i < leftCars.Length; i++)
		{
			leftCarTime[i] = baseController.leftCarTime[i];

			// 移動
			leftCars[i].localPosition = leftStartPoint[i] + leftCarTime[i] * moveVecLeft;
		}

		// 右車線
		for(int i = 0; i < rightCars.Length; i++)
		{
			rightCarTime[i] = baseController.rightCarTime[i];

			// 移動
			rightCars[i].localPosition = rightStartPoint[i] + rightCarTime[i] * moveVecRight;
		}
	}
}
