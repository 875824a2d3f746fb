/*
 * Holds inspector references to the root menu and the object laid out in the temporary placement
 * area; it has no behavior.
 */
using UnityEngine;

public class pzPlateTempControl : MonoBehaviour
{
	[SerializeField]
	[Tooltip("ルートメニュー")]
	public GameObject pzMenu;
	[SerializeField]
	[Tooltip("仮置き場に並べるGameObject")]
	public GameObject m_typeIconObject;
}
