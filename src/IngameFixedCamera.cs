/*
 * Places a camera around a player according to a stage camera setting. Set copies the setting and,
 * for Fix, poses the camera once. Update caches whether either pause flag is set. Each following
 * LateUpdate, unless paused or without a target, repositions the camera for Zoom, Distance or
 * FollowPlayer, aims it at the player, clips stage parts along the view and runs CopyToChild and
 * CopyToDepth.
 */
using UnityEngine;

public class IngameFixedCamera : IngameCameraBase
{
	public enum CameraMode
	{
		Zoom,
		Distance,
		Fix,
		FollowPlayer,
	}

	private bool IsPause
	{
		get; set;
	}

	private ActorPlayer targetPlayer;
	public ActorPlayer TargetPlayer
	{
		get
		{
			return this.targetPlayer;
		}
		set
		{
			this.targetPlayer = value;
		}
	}

	public Vector3 CameraBasePos
	{
		get; private set;
	}

	public Vector3 CameraBasePosLocal
	{
		get; private set;
	}

	public float CameraDist
	{
		get; private set;
	}

	public float ZoomRate
	{
		get; private set;
	}

	public float ZoomRateTarget
	{
		get; private set;
	}

	public Vector3 TargetOffset
	{
		get; private set;
	}

	private CameraMode CurrentCameraMode
	{
		get; set;
	}


	private void Update()
	{
		if (PauseManager.IsPause || PauseManager.IsGamePause)
		{
			IsPause = true;
			return;
		}
		IsPause = false;
	}

	void LateUpdate()
	{
		if (IsPause)
		{
			return;
		}

		if (!targetPlayer)
		{
			return;
		}

		LookAtPlayer();

		IngameSingletonBase<IngameStageManager>.Instance.ClipStageParts(
			transform.localPosition, 
			transform.forward
		);

		CopyToChild();
		CopyToDepth();
  }

  private void LookAtPlayer()
  {
    if (CurrentCameraMode == CameraMode.Zoom
      || CurrentCameraMode == CameraMode.Distance)
    {
      Vector3 normal = CameraBasePos - targetPlayer.transform.localPosition;
      float distTarget = normal.magnitude;
      normal /= distTarget;
      if (CurrentCameraMode == CameraMode.Zoom)
      {
        // Zoom keeps the camera on the line from the player through the base position, at that
        // distance divided by ZoomRate: a base 12 units away and a ZoomRate of 3 put the camera 4
        // units from the player.
        transform.position = targetPlayer.transform.localPosition + normal * (distTarget / ZoomRate);
      }
      else
      {
        transform.position = targetPlayer.transform.localPosition + normal * CameraDist;
      }
      // The look target is the player position plus TargetOffset turned by the player's yaw only.
      var qRot = Quaternion.Euler(0, targetPlayer.transform.localRotation.eulerAngles.y, 0);
      var targetOff = qRot * TargetOffset;
      ThisCamera.transform.LookAt(targetPlayer.transform.localPosition + targetOff);
    }
    else if(CurrentCameraMode == CameraMode.FollowPlayer)
    {
      // Only the player's yaw is used, so the base offset swings around the player on the vertical
      // axis while its height stays as set.
      var qRot = Quaternion.Euler(0, targetPlayer.transform.localRotation.eulerAngles.y, 0);
      // プレイヤーの向きに対しても垂直平面にあるとき以下の計算はまともになる
      transform.position = targetPlayer.transform.localPosition + qRot * CameraBasePosLocal;
      var targetOff = qRot * TargetOffset;
      ThisCamera.transform.LookAt(targetPlayer.transform.localPosition + targetOff);
    }
  }

  public void Set(ActorPlayer player, StageCameraPos setting)
  {
    TargetPlayer = player;
    CameraBasePos = setting.transform.position;
    CameraBasePosLocal = setting.transform.localPosition;
    CurrentCameraMode  = setting.Mode;
    // ModeParam fills both ZoomRate and CameraDist; the mode decides which of them LookAtPlayer
    // reads.
    ZoomRate = setting.ModeParam;
    CameraDist = setting.ModeParam;
    TargetOffset = setting.TargetOffset;
    ThisCamera.fieldOfView = setting.FOV;
    // Fix is posed only here, because LookAtPlayer has no branch for it, so the camera keeps this
    // pose until the next Set.
    if (CurrentCameraMode == CameraMode.Fix)
    {
      ThisCamera.transform.position = setting.transform.position;
      ThisCamera.transform.rotation = setting.transform.rotation;
    }
  }

}
