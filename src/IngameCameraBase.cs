/*
 * Base for in-game cameras: a main camera with optional depth and child cameras that copy its
 * field of view, and the depth camera copies its pose too. Shake stores the current local pose in
 * OrgPos and OrgRotation before jittering it, BackupOrgPosRot writes that stored pose back, and
 * Warp carries the stored pose through a warp.
 */
using UnityEngine;

public class IngameCameraBase : MonoBehaviour
{
	// ---------------------------------------------------------------

	[SerializeField] private Camera	_thisCamera;
	[SerializeField] private Camera _depthCamera;
	[SerializeField] private Camera	_childCamera;

	public Camera ThisCamera { get { return _thisCamera; } }
	public Camera DepthCamera { get { return _depthCamera; } }
	public Camera ChildCamera { get { return _childCamera; } }
	public void SetCameraDisp(bool sw)
	{
		ThisCamera.enabled = sw;
	}
	
	// ---------------------------------------------------------------
	// カメラの揺れ関係
	
	protected float	ShakeIntencity { get; set; }
	protected Vector3 OrgPos { get; set; }
	protected Quaternion OrgRotation { get; set; }
	
	protected void CopyToDepth()
	{
		// Unity's object-to-bool test skips a camera that is unassigned or destroyed.
		if(DepthCamera)
		{
			DepthCamera.transform.position = ThisCamera.transform.position;
			DepthCamera.transform.rotation = ThisCamera.transform.rotation;
			DepthCamera.fieldOfView = ThisCamera.fieldOfView;
		}
	}

	protected void CopyToChild()
	{
		if(ChildCamera)
		{
			ChildCamera.fieldOfView = ThisCamera.fieldOfView;
		}
	}

	public void SetShake(IngameDefs.CameraShakeType type)
	{
		switch (type)
		{
			// Any type not listed here leaves the intensity unchanged.
			case IngameDefs.CameraShakeType.SS: ShakeIntencity = 0.05f; break;
			case IngameDefs.CameraShakeType.S:  ShakeIntencity = 0.1f;  break;
			case IngameDefs.CameraShakeType.M:  ShakeIntencity = 0.18f; break;
			case IngameDefs.CameraShakeType.L:  ShakeIntencity = 0.3f;  break;
			case IngameDefs.CameraShakeType.None: ShakeIntencity = 0f; break;
		}
	}
	
	protected void BackupOrgPosRot()
	{
		transform.localPosition = OrgPos;
		transform.localRotation = OrgRotation;
	}
	
	protected void Shake()
	{
		OrgPos = transform.localPosition;
		OrgRotation = transform.localRotation;
		
		// Intensity fades by 0.5 per second, so type S (0.1) lasts about 0.2 s; each rotation
		// component moves by up to 0.2 times the intensity.
		if (ShakeIntencity > 0.0f)
		{
			transform.localPosition = OrgPos + Random.insideUnitSphere * ShakeIntencity;
			transform.localRotation = new Quaternion(
				   OrgRotation.x + Random.Range(-ShakeIntencity, ShakeIntencity) * 0.2f,
				   OrgRotation.y + Random.Range(-ShakeIntencity, ShakeIntencity) * 0.2f,
				   OrgRotation.z + Random.Range(-ShakeIntencity, ShakeIntencity) * 0.2f,
				   OrgRotation.w + Random.Range(-ShakeIntencity, ShakeIntencity) * 0.2f);
			ShakeIntencity -= 0.5f * Time.deltaTime;
		}
	}

	// ワープ開始
	public virtual void Warp(Vector3 warpStartPos, Vector3 warpEndPos, Quaternion rot)
	{
		// Yの回転とXZの回転を分離する
		Quaternion yRot = Quaternion.Euler(0f, OrgRotation.eulerAngles.y, 0f);
		// Only the yaw takes the warp rotation; the pitch and roll of the stored rotation are
		// kept, so the camera does not tilt.
		Quaternion xzRot = Quaternion.Euler(OrgRotation.eulerAngles.x, 0f, OrgRotation.eulerAngles.z);

		// ワープの回転はYのみ反映する
		yRot = yRot * rot;

		// カメラの存在をなぞって回転
		Vector3 posDif = OrgPos - warpEndPos;
		// Position comes from the stored OrgPos, not the shaken pose, and the result becomes the
		// new stored pose.
		posDif = rot * posDif;
		transform.localPosition = warpStartPos + posDif;
		transform.localRotation = yRot * xzRot;
		OrgPos = transform.localPosition;
		OrgRotation = transform.localRotation;
	}
}
