using NORVIRIX;
using System.Collections.Generic;
using UnityEngine;

public class PlayerMove : PlayerComponentBase
{
	private const float MaxTurnSpeed = 60f;
	private const float PostureTurnSpeed = 60f;
	private const float AccelForce = 4f;
	private const float BrakingForce = 2f;
	private const float AirResistance = 1f;
	public bool IsGoal { get; private set; }
	public float NowSpeed { get; private set; }

	private float moveDirTurnSpeed;
	public float MoveDirTurnSpeed
	{
		get
		{
			return moveDirTurnSpeed;
		}
		set
		{
			if (value > MaxTurnSpeed)
			{
				value = MaxTurnSpeed;
			}
			moveDirTurnSpeed = value;
		}
	}

	private Vector3 moveDir;
	public Vector3 MoveDir
	{
		get
		{
			return this.moveDir;
		}
		private set
		{
			this.moveDir = value;
		}
	}

	private Vector2 movePosture = Vector2.zero;

	private Vector3 moveTargetOffset;
	public Vector3 MoveTargetOffset
	{
		get {
			return moveTargetOffset;
		}
		set {
			moveTargetOffset = value;

			#if UNITY_EDITOR
			if (moveTargetOffset.x < -1.63f || moveTargetOffset.x > 1.38f || moveTargetOffset.y < -0.31f || moveTargetOffset.y > 1.2f)
			{
				var s = string.Format("Over Range MoveTargetOffset.x={0}, y={1}", moveTargetOffset.x, moveTargetOffset.y);
				Debug.LogWarning(s);
			}
			#endif

			moveTargetOffset.x = Mathf.Clamp(moveTargetOffset.x, -1.63f, 1.38f);
			moveTargetOffset.y = Mathf.Clamp(moveTargetOffset.y, -0.31f, 1.2f);
			moveTargetOffset.z = 0f;
		}
	}
	public void SetMove(Vector3 _vec)
	{
		if (Player.Status.Ailments.CheckStatusAilments(IngameDefs.StatusAilments.ForbidMove))
		{
			return;
		}
		MoveTargetOffset += _vec;
	}

	public Vector3 PostureTargetDir { get; set; }

	public Vector3 AverageVector { get; private set; }
	public Vector2 MovePosture { get { return movePosture; } }
	public bool IsMotionCheck { get; set; }
	public int ArrivedPoint { get; private set; }
	public float Progress { get; private set; }
	public float LastProgress { get; private set; }
	public int CurrentBlock { get; private set; }

	private Vector3 playerCtrlVector = Vector3.zero;
	public Vector3 PlayerCtrlVector
	{
		get
		{
			return playerCtrlVector;
		}
		private set
		{
			playerCtrlVector = value;
		}
	}
	public void AddPlayerCtrlVector(float x, float y)
	{
		if (Player.Status.Ailments.CheckStatusAilments(IngameDefs.StatusAilments.ForbidMove))
		{
			return;
		}
		Vector3 v = PlayerCtrlVector;
		v.x += x;
		v.y += y;
		v.x = Mathf.Clamp(v.x, -1f, 1f);
		v.y = Mathf.Clamp(v.y, -1f, 1f);
		PlayerCtrlVector = v;
	}

	private bool IsAccel { get; set; }
	private bool IsBrake { get; set; }

	private Vector3 MoveCtrlPos { get; set; }
	private Vector3 SpeedCtrlPos { get; set; }
	static readonly List<Vector3> ForceMoveDestinationFromEnemyList = new List<Vector3>
	{
		new Vector3(0f, 0f, 2.5f)
	};
	private float CurrentForceMoveInitSeconds = -1f;
	private Vector3 CurrentForceMoveDestinationFromEnemy;
	private Vector3 CurrentForceMoveInitVectorFromEnemy;
	private bool PreviousFrameIsForceMove;

	private Vector3 _addPosVec = Vector3.zero;
	private Vector3 addPosVec
	{
		get
		{
			return _addPosVec;
		}
		set
		{
			_addPosVec = value;
		}
	}

	private RoutePoint[] routeList;

	protected void Awake()
	{
		this.routeList = IngameStageManager.RoutePointList;
		this.MoveDir = this.routeList[0].DirNext;
		this.PostureTargetDir = this.MoveDir;
		MoveDirTurnSpeed = MaxTurnSpeed;
		IsMotionCheck = false;
	}

	private Vector3[] oldVec = new Vector3[8];
	private int oldVecIndex = 0;
	private const int MaxVec = 8;
	private void UpdateAverateVector()
	{
		if (Time.deltaTime < 0.01f)
		{
			return;
		}
		oldVec[oldVecIndex++] = addPosVec * 0.0166666675f / Time.deltaTime;
		if (oldVecIndex >= MaxVec)
		{
			oldVecIndex = 0;
		}
		AverageVector = Vector3.zero;
		for (int i = 0; i < MaxVec; i++)
		{
			AverageVector += oldVec[i];
		}
		AverageVector /= (float)MaxVec;
		AverageVector = Quaternion.Inverse(base.transform.localRotation) * AverageVector;
	}

	protected override void Update()
	{
		if (PauseManager.IsPause || PauseManager.IsGamePause)
		{
			return;
		}
		if (!IsMotionCheck)
		{
			UpdateAverateVector();

			SpeedCtrl();
			if (CheckForceMove())
			{
				UpdateForceMove();
			}
			else
			{
				Move();
			}
			CtrlPosture();
			CtrlYRotation();
		}
		else
		{
			Vector3 p = base.transform.localPosition;
			p += addPosVec;
			base.transform.localPosition = p;
			addPosVec = Vector3.zero;
			UpdateArrivedPointNormal();
		}
		PlayerCtrlVector = Vector3.Lerp(PlayerCtrlVector, Vector3.zero, Time.deltaTime * 8f);
	}
	private void LateUpdate()
	{
		LastProgress = Progress;
	}

	private const float MaxTrd = 15f;
	private const float TrdRate = 400f;

	private bool CheckForceMove()
	{
		if (Player.Status.Ailments.CheckStatusAilments(IngameDefs.StatusAilments.ForceMove))
		{
			return true;
		}
		if (PreviousFrameIsForceMove)
		{
			EndForceMove();
		}
		return false;
	}
	private void UpdateForceMove()
	{
		var forceMove = Player.Status.Ailments.GetForceMoveStatus();
		if (forceMove.LeftTimer > CurrentForceMoveInitSeconds)
		{
			InitForceMove(forceMove);
		}
		var normalizedTime = 1f - forceMove.LeftTimer / CurrentForceMoveInitSeconds;
		var enemy = IngameSingletonBase<ActorManager>.Instance.GetActivePlayer(1 - Player.MyTeam.TeamIndex);
		var enemyRotation = enemy.transform.rotation;
		var relativePosition = Fade.Lerp(
			CurrentForceMoveInitVectorFromEnemy,
			enemyRotation * CurrentForceMoveDestinationFromEnemy,
			normalizedTime,
			Easing.QuadInOut);
		var position = enemy.transform.position + relativePosition;
		var basis = enemyRotation * Vector3.forward;
		var back = -Vector3.Dot(relativePosition, basis) * basis.z;
		if (back < 0)	back = 0;

		base.transform.position = position;
		Progress = enemy.Move.Progress - back / IngameStageManager.RouteLength;
		PreviousFrameIsForceMove = true;
	}
	private void InitForceMove(StatusAilments.Status _force)
	{
		Debug.Log("ForceMove Start");
		CurrentForceMoveInitSeconds = _force.LeftTimer;
		var playerKind = (int)_force.EffectRate;
		if (playerKind >= 0 && ForceMoveDestinationFromEnemyList.Count > playerKind)
		{
			CurrentForceMoveDestinationFromEnemy = ForceMoveDestinationFromEnemyList[playerKind];
		}
		else
		{
			CurrentForceMoveDestinationFromEnemy = ForceMoveDestinationFromEnemyList[0];
		}

		var enemy = IngameSingletonBase<ActorManager>.Instance.GetActivePlayer(1 - Player.MyTeam.TeamIndex);
		CurrentForceMoveInitVectorFromEnemy = Player.transform.position - enemy.transform.position;
	}
	private void EndForceMove()
	{
		Debug.Log("ForceMove End");
		CurrentForceMoveInitSeconds = -1f;

		ActorPlayer enemy = IngameSingletonBase<ActorManager>.Instance.GetActivePlayer(1 - Player.MyTeam.TeamIndex);
		this.MoveDir = enemy.Move.MoveDir;
		this.NowSpeed = enemy.Move.NowSpeed;
		this.MoveDirTurnSpeed = enemy.Move.MoveDirTurnSpeed;
		this.Progress = enemy.Move.Progress;

		IngameSingletonBase<inGameController>.Instance.IngameState = IngameDefs.GameState.Gain;
		IngameSingletonBase<inGameController>.Instance.GameStateTimer = 0f;

		PreviousFrameIsForceMove = false;
	}

	public Vector3 CalcPositionFromPath()
	{
		return IngameStageManager.CalcPositionFromPath(base.transform.position, ArrivedPoint);
	}
	public Vector3 CalcPointOnPath()
	{
		return IngameStageManager.CalcCrossPointOnPath(base.transform.position, ArrivedPoint);
	}

	private void AccelWork()
	{
		IsAccel = false;
		IsBrake = false;
		var distSpeed = Mathf.Max(10f, NowSpeed * 1f);
		var morfSpeed = Progress + (distSpeed / IngameStageManager.RouteLength);
		int index = 0;
		SpeedCtrlPos = IngameSingletonBase<IngameStageManager>.Instance.PointOnPath(out index, morfSpeed, Player.Move.ArrivedPoint);
		if (!IngameSingletonBase<inGameController>.Instance.IsGamePlaying || IsGoal)
		{
			return;
		}
		Vector3 vec1 = SpeedCtrlPos + (routeList[index].RotNext * MoveTargetOffset);
		Vector3 from2 = MoveDir;
		Vector3 to2 = vec1 - base.transform.localPosition;
		from2.y = 0f;
		to2.y = 0f;
		float angle = Vector3.Angle(to2, from2);
		float ang = angle / MaxTurnSpeed;
		IsAccel = true;
		MoveDirTurnSpeed = ang * MaxTurnSpeed * 2f;
		if (MoveDirTurnSpeed >= MaxTurnSpeed)
		{
			MoveDirTurnSpeed = MaxTurnSpeed;
		}
	}

	private void SpeedCtrl()
	{
		AccelWork();
		if (IsAccel)
		{
			float speed = IngameParam.BaseFlySpeed;
			if (IngameSingletonBase<ActorManager>.Instance.TeamCount >= 2)
			{
				if (IngameSingletonBase<inGameController>.Instance.IngameState == IngameDefs.GameState.Battle)
				{
					if (Player.MyTeam.TeamRank == 1)
					{
						var enemy = IngameSingletonBase<ActorManager>.Instance.GetActivePlayer(1 - Player.MyTeam.TeamIndex);
						var diff = enemy.Move.Progress - Progress;
						diff *= IngameStageManager.RouteLength;

						var per = 1f + (diff / 50f);
						speed *= per;
					}
					NowSpeed = Mathf.Lerp(NowSpeed, speed, AccelForce * Time.deltaTime);
				}
				else if (IngameSingletonBase<inGameController>.Instance.IngameState == IngameDefs.GameState.Gain)
				{
					if (Player.MyTeam.TeamRank == 1)
					{
						var enemy = IngameSingletonBase<ActorManager>.Instance.GetActivePlayer(1 - Player.MyTeam.TeamIndex);
						var diff = enemy.Move.Progress - Progress;
						diff *= IngameStageManager.RouteLength;

						speed += IngameParam.CalculateParam.FrontAndRearViewDistance;
						NowSpeed = speed;
					}
				}
				else
				{
					bool flag = IngameSingletonBase<inGameController>.Instance.IngameState == IngameDefs.GameState.Lose && Player.MyTeam.TeamIndex == 0;
					flag |= IngameSingletonBase<inGameController>.Instance.IngameState == IngameDefs.GameState.Win && Player.MyTeam.TeamIndex == 1;
					if (flag)
					{
						var enemy = IngameSingletonBase<ActorManager>.Instance.GetActivePlayer(1 - Player.MyTeam.TeamIndex);
						var diff = enemy.Move.LastProgress - LastProgress;
						diff *= IngameStageManager.RouteLength;
						
						if (diff < IngameParam.CalculateParam.FrontAndRearViewDistance)
						{
							speed -= IngameParam.CalculateParam.FrontAndRearViewDistance;
						}
						else
						{
							IngameTutorialManager.TutorialStartCheck(IngameDefs.TutorialStartTrig.FrontRearView, 0f, 0);
						}

						NowSpeed = speed;
					}
					else
					{
						NowSpeed = speed;
					}
				}
			}
			else
			{
				NowSpeed = Mathf.Lerp(NowSpeed, speed, AccelForce * Time.deltaTime);
			}
		}
		else if (IsBrake)
		{
			NowSpeed = Mathf.Lerp(NowSpeed, 0f, BrakingForce * Time.deltaTime);
		}
		else
		{
			NowSpeed = Mathf.Lerp(NowSpeed, 0f, AirResistance * Time.deltaTime);
		}
	}

	private void UpdateArrivedPointNormal()
	{
		if (!IsGoal && Progress > routeList[ArrivedPoint + 1].Progress)
		{
			int prevPartsIndex = this.routeList[ArrivedPoint].PartsIndex;
			ArrivedPoint++;
			if (ArrivedPoint >= routeList.Length-1)
			{
				IsGoal = true;
				return;
			}
			int nextPartsIndex = this.routeList[ArrivedPoint].PartsIndex;
			CurrentBlock = nextPartsIndex - IngameSingletonBase<IngameStageManager>.Instance.StartIndex;
			if (prevPartsIndex < nextPartsIndex)
			{
				Player.Ability.CheckPassBlock(IngameStageManager.PartsListAll[prevPartsIndex].IsCurve, IngameStageManager.PartsListAll[nextPartsIndex].IsCurve);
			}
		}
	}
	private void UpdateArrivedPointLoop()
	{
		if (Progress > routeList[ArrivedPoint + 1].Progress)
		{
			int prevPartsIndex = this.routeList[ArrivedPoint].PartsIndex;

			ArrivedPoint++;
			if (ArrivedPoint >= routeList.Length-1)
			{
				ArrivedPoint = 0;
				return;
			}

			int nextPartsIndex = this.routeList[ArrivedPoint].PartsIndex;
			CurrentBlock = nextPartsIndex - IngameSingletonBase<IngameStageManager>.Instance.StartIndex;
			if (prevPartsIndex < nextPartsIndex)
			{
				Player.Ability.CheckPassBlock(IngameStageManager.PartsListAll[prevPartsIndex].IsCurve, IngameStageManager.PartsListAll[nextPartsIndex].IsCurve);
			}
			
			if (nextPartsIndex == IngameSingletonBase<IngameStageManager>.Instance.LoopEndIndex)
			{
				IngameSingletonBase<IngameStageManager>.Instance.LoopWarpReq();
			}
		}
	}

	private void Move()
	{
		switch (IngameSingletonBase<inGameController>.Instance.Settings.ruleSettings.CourseType)
		{
		case IngameDefs.CourseType.Normal:
			{
				MoveNormal();
				break;
			}
		case IngameDefs.CourseType.Loop:
			{
				MoveLoop();
				break;
			}
		}
		Player.UpdateColliderPos();
	}

	private void MoveNormal()
	{
		var distanceMove = Mathf.Max(0.01f, NowSpeed * Time.deltaTime);
		var morf = Progress;
		morf += distanceMove / IngameStageManager.RouteLength;
		int index = 0;
		MoveCtrlPos = IngameSingletonBase<IngameStageManager>.Instance.PointOnPath(morf, Player.Move.ArrivedPoint);
		float addDist = NowSpeed * Time.deltaTime;
		var position = base.transform.localPosition;
		position += addPosVec;
		base.transform.localPosition = position;
		addPosVec = Vector3.zero;
		position = base.transform.localPosition;

		var distSpeed = Mathf.Max(5f, NowSpeed * 0.25f);
		var morfSpeed = Progress + (distSpeed / IngameStageManager.RouteLength);
		if (ArrivedPoint < routeList.Length-1)
		{
			Vector3 posA = IngameSingletonBase<IngameStageManager>.Instance.PointOnPath(out index, morfSpeed, ArrivedPoint);
			Vector3 ax2 = routeList[index].RotNext * MoveTargetOffset;
			posA = posA + ax2;
			Vector3 vecB = Vector3.Normalize(posA - position);

			var curRot = MathUtil.LookRotationOnYAxis(moveDir) * MathUtil.LookRotationOnXAxis(moveDir);
			var nextRot = MathUtil.LookRotationOnYAxis(vecB) * MathUtil.LookRotationOnXAxis(vecB);
			var newRot = Quaternion.RotateTowards(curRot, nextRot, Time.deltaTime * PostureTurnSpeed * 2);
			moveDir = newRot * Vector3.forward;
			position += (moveDir * addDist);
		}
		else
		{
			moveDir = routeList[ArrivedPoint].DirNext;
			position += (moveDir * addDist);
			addDist = 0f;
		}
		base.transform.localPosition = position;
		Progress = IngameSingletonBase<IngameStageManager>.Instance.GetProgress(base.transform.localPosition, ArrivedPoint);
		UpdateArrivedPointNormal();
	}

	private void MoveLoop()
	{
		var distanceMove = Mathf.Max(0.01f, NowSpeed * Time.deltaTime);
		var morf = Progress;
		morf += distanceMove / IngameStageManager.RouteLength;
		int index = 0;
		MoveCtrlPos = IngameSingletonBase<IngameStageManager>.Instance.PointOnPath(morf, Player.Move.ArrivedPoint);
		float addDist = NowSpeed * Time.deltaTime;
		var position = base.transform.localPosition;
		position += addPosVec;
		base.transform.localPosition = position;
		addPosVec = Vector3.zero;
		position = base.transform.localPosition;

		var distSpeed = Mathf.Max(5f, NowSpeed * 0.25f);
		var morfSpeed = Progress + (distSpeed / IngameStageManager.RouteLength);

		if (ArrivedPoint < routeList.Length-1)
		{
			Vector3 posA = IngameSingletonBase<IngameStageManager>.Instance.PointOnPath(out index, morfSpeed, ArrivedPoint);
			Vector3 ax2 = routeList[index].RotNext * MoveTargetOffset;
			posA = posA + ax2;
			Vector3 vecB = Vector3.Normalize(posA - position);

			var curRot = MathUtil.LookRotationOnYAxis(moveDir) * MathUtil.LookRotationOnXAxis(moveDir);
			var nextRot = MathUtil.LookRotationOnYAxis(vecB) * MathUtil.LookRotationOnXAxis(vecB);
			var newRot = Quaternion.RotateTowards(curRot, nextRot, Time.deltaTime * PostureTurnSpeed * 2);
			moveDir = newRot * Vector3.forward;
			position += (moveDir * addDist);
		}
		else
		{
			moveDir = routeList[ArrivedPoint].DirNext;
			position += (moveDir * addDist);
			addDist = 0f;
		}
		base.transform.localPosition = position;
		Progress = IngameSingletonBase<IngameStageManager>.Instance.GetProgress(base.transform.localPosition, ArrivedPoint);
		UpdateArrivedPointLoop();
	}

	private void CtrlYRotation()
	{
		Quaternion to = Quaternion.identity;
		Vector3 v = Vector3.zero;
		v = PostureTargetDir;
		v.y = 0f;
		if (v.sqrMagnitude <= 0.0001f)
		{
			return;
		}
		v.Normalize();
		to = Quaternion.LookRotation(v);

		var speed = MoveDirTurnSpeed;
		if (speed < 10f)
		{
			speed = 10f;
		}
		base.transform.localRotation = Quaternion.RotateTowards(base.transform.localRotation, to, speed * Time.deltaTime);
	}

	private float oldTurnMax = 0f;
	private void CtrlPosture()
	{
		Vector3 vA = SpeedCtrlPos - MoveCtrlPos;
		vA.y = 0f;
		vA.Normalize();
		PostureTargetDir = vA;

		Vector3 vB = base.transform.forward;

		Vector3 vD = PostureTargetDir;
		Vector3 v3 = routeList[ArrivedPoint].RotNext * PlayerCtrlVector * 0.15f;
		vD = vD + v3;

		vB.y = vD.y = 0f;
		vB.Normalize();
		vD.Normalize();

		Vector3 vC = Vector3.Cross(vB, vD);
		float ang = Vector3.Angle(vB, vD);
		var turnSpeed = ang * 0.04f;

		if (vC.y < 0f)
		{
			turnSpeed = -turnSpeed;
		}
		if (Mathf.Abs(turnSpeed) < Mathf.Abs(oldTurnMax))
		{
			turnSpeed = Mathf.Lerp(oldTurnMax, turnSpeed, Time.deltaTime * 30);
		}
		else
		{
			turnSpeed = Mathf.Lerp(oldTurnMax, turnSpeed, Time.deltaTime * MaxTrd);
		}
		
		turnSpeed = Mathf.Min(Mathf.Max(turnSpeed, -1f), 1f);
		if (Mathf.Abs(turnSpeed) < Mathf.Abs(movePosture.x))
		{
			movePosture.x = Mathf.Lerp(movePosture.x, turnSpeed, Time.deltaTime * MaxTrd);
		}
		else
		{
			movePosture.x = Mathf.Lerp(movePosture.x, turnSpeed, Time.deltaTime * 5f);
		}
		Vector3 axsi1 = MoveDir;
		axsi1 += v3;

		float animSpeed = 2f;
		if (axsi1.y > 0.1f)
		{
			movePosture.y += animSpeed * Time.deltaTime;
		}
		else if (axsi1.y < -0.1f)
		{
			movePosture.y -= animSpeed * Time.deltaTime;
		}
		else
		{
			movePosture.y = Mathf.Lerp(movePosture.y, 0f, Time.deltaTime * 8f);
		}
			
		movePosture.y = Mathf.Min(Mathf.Max(movePosture.y, -0.4f), 0.4f);
		Player.Anim.SetDirection(movePosture);
		oldTurnMax = turnSpeed;

		float damgerZ = -AverageVector.x * TrdRate;
		if (damgerZ > MaxTrd)
		{
			damgerZ = MaxTrd;
		}
		else if (damgerZ < -MaxTrd)
		{
			damgerZ = -MaxTrd;
		}
		damgerZ = Mathf.Lerp(Player.Damager.RotationAngleZ, damgerZ, Time.deltaTime * 10f);
		Player.Damager.RotationAngleZ = damgerZ;
	}

	public void MemberChange(PlayerMove move)
	{
		moveDir = move.moveDir;
		ArrivedPoint = move.ArrivedPoint;
		MoveTargetOffset = move.MoveTargetOffset;
		Progress = move.Progress;
		NowSpeed = move.NowSpeed;
		IsGoal = move.IsGoal;
	}

	public void AddPos(Vector3 vec)
	{
		if (Player.Status.Ailments.CheckStatusAilments(IngameDefs.StatusAilments.ForbidMove))
		{
			addPosVec = Vector3.zero;
			return;
		}

		addPosVec += vec;
	}

	public void ResetPosture()
	{
		movePosture = Vector2.zero;
		oldTurnMax = 0f;
	}

	public void ResetMove()
	{
		IsGoal = false;
		ArrivedPoint = 0;
	}

	public void Warp(Vector3 warpStartPos, Vector3 warpEndPos, Quaternion rot)
	{
		Vector3 v = base.transform.localPosition - warpEndPos;
		v = rot * v;
		base.transform.localPosition = warpStartPos + v;

		base.transform.localRotation = base.transform.localRotation * rot;
		this.moveDir = rot * this.moveDir;
		PostureTargetDir = rot * PostureTargetDir;

		ArrivedPoint = 0;
		Progress = IngameSingletonBase<IngameStageManager>.Instance.GetProgress(base.transform.localPosition, 0);
		UpdateArrivedPointLoop();
	}

}
