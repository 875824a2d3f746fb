/*
 * Each LateUpdate sets the field of view from _target's local Z scale, clips stage parts to the
 * camera's view, then syncs the child and depth cameras.
 */
using UnityEngine;

public class IngameAnimationCamera : IngameCameraBase
{
	// ---------------------------------------------------------------

	[SerializeField] private Transform _target; 

	// ---------------------------------------------------------------

	void LateUpdate()
	{
		ThisCamera.fieldOfView = _target.localScale.z;

		// パーツの制限をかける
		IngameSingletonBase<IngameStageManager>.Instance.ClipStageParts(this.transform.position, this.transform.forward);

		// 位置同期
		CopyToChild();
		CopyToDepth();
	}
}
