/*
 * Each render, turns toward the rendering camera, then rotates by a fixed Euler offset.
 */
using UnityEngine;

public class SimpleBillBoard : MonoBehaviour {
	[SerializeField]
	private Vector3 Offset = new Vector3(90, 0, 0);
	void OnWillRenderObject()
	{
		transform.LookAt(Camera.current.transform.position);
		transform.localRotation = transform.localRotation * Quaternion.Euler(Offset);
	}
}
