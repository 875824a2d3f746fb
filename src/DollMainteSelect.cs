/*
 * One entry of the maintenance doll list. setParam stores the doll data and scales the HP bar, and
 * a click passes this entry's index to the DollMaintenanceMenu on m_RootMenu and switches that
 * menu to page 2.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// ドール選択コントローラ
/// </summary>
public class DollMainteSelect : DollNodeData
{

    public GameObject m_RootMenu;

    public SO_DollBoardParams m_doll;


    void Start()
    {
    }
    void Update()
    {
    }

    public void setParam(SO_DollBoardParams so_param)
    {
        m_doll = so_param;
        Transform tmp_HP = transform.Find("HPBarBase/HP_Now");
        // HP 50 of HpMax 200 gives rate 0.25, so HP_Now is scaled to a quarter of its width.
        float rate = (float)so_param.i_Hp / (float)so_param.i_HpMax;
        tmp_HP.localScale = new Vector3(rate, 1f, 1f);
    }

    public void OnclickButton_SelectMainteDoll()
    {

        int _nodeIndex = getIndex();

        m_RootMenu.GetComponent<DollMaintenanceMenu>().setSelectDollID(_nodeIndex);
        m_RootMenu.GetComponent<DollMaintenanceMenu>().UpdatePage(2);
    }

}
