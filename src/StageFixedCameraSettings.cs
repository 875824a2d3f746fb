/*
 * Exposes an inspector-set array of camera positions, read-only at runtime.
 */
using UnityEngine;

public class StageFixedCameraSettings : MonoBehaviour 
{
	[SerializeField]
	StageCameraPos[] _cameraPosSettings;
	public StageCameraPos[] CameraSettings
	{
		get { return _cameraPosSettings; }
	}
}
