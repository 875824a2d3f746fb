/*
 * Exposes inspector-set values for one camera position, read-only at runtime: a mode, a target
 * offset, a field of view defaulting to 50 and a mode parameter defaulting to 1.
 */
using UnityEngine;

public class StageCameraPos : MonoBehaviour
{
	[SerializeField]
	private IngameFixedCamera.CameraMode _mode;
	public IngameFixedCamera.CameraMode Mode
	{
		get { return _mode; }
	}


	[SerializeField]
	private Vector3 _targetOffset;
	public Vector3 TargetOffset
	{
		get { return _targetOffset; }
	}

	[SerializeField]
	private float _fov = 50.0f;
	public float FOV
	{
		get { return _fov; }
	}

	[SerializeField]
	private float _modeParam = 1.0f;
	public float ModeParam
	{
		get { return _modeParam; }
	}
}
