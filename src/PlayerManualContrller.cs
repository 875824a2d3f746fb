/*
 * Turns averaged input into player movement each frame, unless the game is paused, not playing, or
 * a tutorial forbids moving. The input is scaled by move speed and frame time, then sent to
 * PlayerMove three ways: as a target offset, as a clamped control vector, and as a position step.
 * A flick starts a dodge when avoidance is allowed and the player isn't attacking.
 */
using UnityEngine;

public class PlayerManualContrller :  PlayerComponentBase
{
	private PlayerMove Move;
	private PlayerStatus Status;

	private PlayerAttacker PlayerAttack;

	protected override void Start()
	{
		Move = Player.Move;
		Status = Player.Status;
	}

	protected override void Update()
	{
		if (PauseManager.IsPause || PauseManager.IsGamePause)
		{
			return;
		}
		if (!IngameSingletonBase<inGameController>.Instance.IsGamePlaying)
		{
			return;
		}
		if (IngameTutorialManager.IsForbid(Player.MyTeam.TeamIndex, IngameDefs.TutorialActionFlag.ForbidMove))
		{
			return;
		}
		UpdateControl();
	}

	private void UpdateControl()
	{
		Vector3 v = IngameSingletonBase<IngameInputManager>.Instance.AverageVector * Status.CurrentMoveSpeed * Time.deltaTime;
		Move.SetMove(v);
		Move.AddPlayerCtrlVector(v.x, v.y);
		// Rotates the step into the frame of the current route point, so screen input follows the
		// course.
		Vector3 vec2 = IngameStageManager.RoutePointList[Move.ArrivedPoint].RotNext * v;
		Move.AddPos(vec2);
		if (IngameSingletonBase<IngameInputManager>.Instance.IsFlick)
			{
			if (Status.AvoidanceFlag && !Player.IsAttackingFlag)
				{
				FlickMoveAction();
			}
		}
	}

	private void FlickMoveAction()
	{
		float AngleUnit = 22.5f;
		Vector2 v = IngameSingletonBase<IngameInputManager>.Instance.FlickVector;
		float angle = Mathf.Atan2(v.x, v.y) * Mathf.Rad2Deg;
		if (angle < 0)
		{
			angle += 360f;
		}
		// Rounds to the nearest 22.5° sector, e.g. flick (1,1): 45 + 11.25 = 56.25, /22.5 = 2.5,
		// truncated to 2, giving 45°.
		angle += AngleUnit * 0.5f;
		angle /= AngleUnit;
		angle = AngleUnit * (int)angle;
		// Atan2(x, y) measures clockwise from up, so the angle is negated for Euler's
		// counter-clockwise Z rotation.
		Vector3 v3 = Quaternion.Euler(0f, 0f, -angle) * Vector2.up;

		var request = new PlayerAttacker.RequestInfo();
		request.actionParam = IngameParam.GetDefaultManualDodge();
		request.currentLv = 1;
		request.dirVector = v3;	// フリックした方向に向かって回避する
		Player.Attacker.StartAction(request, false);

		// Clears the flick so it starts only one dodge.
		IngameSingletonBase<IngameInputManager>.Instance.IsFlick = false;
	}
}
