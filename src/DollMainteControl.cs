/*
 * A UIBase screen component that exposes one serialized integer, m_TankID; its Start and Update
 * are empty.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ドール整備管理.
/// </summary>
public class DollMainteControl : UIBase
{
    //タイプチェック用タンクID
    [SerializeField]
    public int m_TankID;

	protected override void Start()
    {
	}

    protected override void Update()
    {

    }
}
